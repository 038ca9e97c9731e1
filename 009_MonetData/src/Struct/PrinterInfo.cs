/*
 * Holds printer status, type, location, port name, comment, copy count and collate flag as plain
 * properties.
 */
using System;

namespace MonetData.Struct
{
    public class PrinterInfo
    {
        public string Status { set; get; }

        public string Type { set; get; }

        public string Where { set; get; }

        public string PortName { set; get; }

        public string Comment { set; get; }

        public Int32 Copies { set; get; }

        public Boolean Collate { set; get; }
    }
}
