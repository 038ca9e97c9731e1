namespace MonetData.Struct
{
    /// <summary>
    /// Where a library image stands: its library file, its index there and its name.
    /// </summary>
    public class AEXLAXLocation
    {
        public string Path { get; set; }

        public int Index { get; set; }

        public string Name { get; set; }
    }
}
