namespace GameMap
{
    /// <summary>
    /// Seat index at a table, the index MapTables passes to MapSeat.InitInfo (child "sprSeat" + index).
    /// </summary>
    public enum SEATPOS
    {
        POS0 = 0,
        POS1,
        POS2,
        POS3
    }
}
