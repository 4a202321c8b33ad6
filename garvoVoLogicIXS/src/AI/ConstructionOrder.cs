namespace garvoVo.Logic.IXS.AI
{
    /// <summary>
    /// Where a tile goes: board cell and orientation; a negative XPos discards the tile.
    /// </summary>
    public class ConstructionOrder
    {
        public int TileId { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
        public int Orientation { get; set; }
    }
}
