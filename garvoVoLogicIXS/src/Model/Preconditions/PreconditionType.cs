#region

using System;

#endregion

namespace garvoVo.Logic.IXS.Model.Preconditions
{
    /// <summary>
    /// Represents the possible Precondition Types
    /// </summary>
    [Serializable]
    public enum PreconditionType
    {
        /// <summary>
        /// Checks that must hold before an action is allowed: the price can be paid, the tile can
        /// be placed, or the wanderer is on an object.
        /// </summary>
        CanAffordPrice,
        CanPlaceTile,
        WandererOnObject
    }
}
