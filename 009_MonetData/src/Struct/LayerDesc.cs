/*
 * Describes one layer by index and name, with current, visible, printable and locked flags.
 */
namespace MonetData.Struct
{
    public class LayerDesc
    {
        public int LayerIndex { get; set; }

        public bool IsCurrentLayer { get; set; }

        public string LayerName { get; set; }

        public bool Visible { get; set; }

        public bool Printable { get; set; }

        public bool Locked { get; set; }
    }
}
