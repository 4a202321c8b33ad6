#region

using System;

#endregion

namespace garvoVo.Logic.IXS.Model
{
    /// <summary>
    ///   Represents the different types of Landscape Objects
    /// </summary>
    [Serializable]
    public enum LandscapeObjectType
    {
        /// <summary>
        /// Sheep Value
        /// </summary>
        Sheep = 0,
        
        /// <summary>
        /// Whisky Value 
        /// </summary>
        Whisky = 1,

        /// <summary>
        /// Ship Value
        /// </summary>
        Ship = 2,

        /// <summary>
        /// Cattle Value
        /// </summary>
        Cattle = 3,

        /// <summary>
        /// Broch Value
        /// </summary>
        Broch = 4,

        /// <summary>
        /// Farm Value
        /// </summary>
        Farm = 5,

        /// <summary>
        /// Lighthouse Value
        /// </summary>
        Lighthouse = 6,

        /// <summary>
        /// Wanderer Value
        /// </summary>
        Wanderer = 7,

        /// <summary>
        /// Count Value
        /// </summary>
        COUNT,
    }
}
