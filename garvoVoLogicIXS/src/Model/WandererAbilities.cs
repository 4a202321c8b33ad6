#region

using System;

#endregion

namespace garvoVo.Logic.IXS.Model
{
    /// <summary>
    /// Represents the possible Wanderer Abilities
    /// </summary>
    [Serializable]
    public enum WandererAbilities
    {
        /// <summary>
        /// Options for what the wanderer does about a payment.
        /// </summary>
        NoAxe,
        BankPays,
        DoublePay
    }
}
