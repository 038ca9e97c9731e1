/*
 * Describes a paper stock product: part, size, description, vendor and thumbnail path; print
 * document size; faces across, down and per canvas; face size and spacing with adjustment values;
 * canvas size and margins; and face locations as WPF points. The integer measurements carry no
 * unit here, and none is computed from another.
 */
using System;
using System.Windows;

namespace MonetData.Struct
{
    public class PaperStockInfo
    {
        public string Part { get; set; }

        public string Size { get; set; }       

        public string Description { get; set; }

        public string Vendor { get; set; }

        public string Thumbmail_path { get; set; }

        public int lDocument_printWidth { get; set; }

        public int lDocument_printHeight { get; set; }

        public short numfaceacross { get; set; }

        public short numfacedown { get; set; }

        public short numpercanvas { get; set; }

        public int lFace_Height { get; set; }

        public int lFace_Width { get; set; }

        public int lFace_Horizontalspace { get; set; }

        public int lFace_Verticalspace { get; set; }

        public int lFace_Horizontalspace_adj { get; set; }

        public int lFace_Verticalspace_adj { get; set; }

        public Int16 lFace_Horizontalspace_adjEvery { get; set; }

        public Int16 lFace_Verticalspace_adjEvery { get; set; }

        public int lCanvas_Height { get; set; }

        public int lCanvas_Width { get; set; }

        public int lCanvas_Topmargin { get; set; }

        public int lCanvas_Bottommargin { get; set; }

        public int lCanvas_Leftmargin { get; set; }

        public int lCanvas_Rightmargin { get; set; }

        /// <summary>
        /// Starts null; nothing here ties its length to the face counts.
        /// </summary>
        public Point[] FaceLocations
        {
            get;
            set;
        }
    }
}
