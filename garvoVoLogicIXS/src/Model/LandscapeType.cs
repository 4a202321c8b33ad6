#region

using System;

#endregion

namespace garvoVo.Logic.IXS.Model
{
    /// <summary>
    ///   Represents the different types of Landscapes
    /// </summary>
    [Serializable]
    public enum LandscapeType
    {
        /// <summary>
        /// None is kept last and used when no type applies.
        /// </summary>
        Mountain,
        Water,
        Pasture,
        None
    }
}
