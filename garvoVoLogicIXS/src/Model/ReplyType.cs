#region


#endregion

namespace garvoVo.Logic.IXS.Model
{
    /// <summary>
    /// What kind of reply is expected
    /// </summary>
    public enum ReplyType
    {
        /// <summary>
        /// Selects whether an integer or a yes/no answer is expected.
        /// </summary>
        Integer,
        Bool
    }
}
