namespace GameMap
{
    /// <summary>
    /// data_map_res.dir of a table. LEFT (1) sets the seats beside the table along x; any other
    /// value along y.
    /// </summary>
    public enum TABLEDIR
    {
        LEFT = 1
    }
}
