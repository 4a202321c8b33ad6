#region

using System;

#endregion

namespace garvoVo.Logic.IXS.Model
{
    /// <summary>
    /// Represents the possible positions a Landscape Object can have on the Landscape Tile
    /// </summary>
    [Serializable]
    public enum Position
    {
        /// <summary>
        /// Center is the only position not on an edge.
        /// </summary>
        Top,
        Left,
        Bottom,
        Right,
        Center
    }
}
