/*
 * Stores a canvas size and its four margins as doubles, with a member-by-member copy and an
 * equality check.
 */
namespace MonetData.Struct
{
    public class CanvasDimensions
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public double LeftMargin { get; set; }

        public double RightMargin { get; set; }

        public double TopMargin { get; set; }

        public double BottomMargin { get; set; }

        /// <summary>
        /// All six members are doubles, so the copy is fully independent; changing either object
        /// later leaves the other unchanged.
        /// </summary>
        public CanvasDimensions Clone()
        {
            CanvasDimensions copy = new CanvasDimensions();
            copy.Width = Width;
            copy.Height = Height;
            copy.LeftMargin = LeftMargin;
            copy.RightMargin = RightMargin;
            copy.TopMargin = TopMargin;
            copy.BottomMargin = BottomMargin;
            return copy;
        }

        /// <summary>
        /// Compares all six values with exact double equality, so 8.5 and 8.5000001 count as
        /// different; a null argument throws NullReferenceException on the first access.
        /// </summary>
        public bool SameTo(CanvasDimensions dimensions)
        {
            bool bReturn = true;
            bReturn = bReturn && (dimensions.Width == this.Width);
            bReturn = bReturn && (dimensions.Height == this.Height);
            bReturn = bReturn && (dimensions.LeftMargin == this.LeftMargin);
            bReturn = bReturn && (dimensions.RightMargin == this.RightMargin);
            bReturn = bReturn && (dimensions.TopMargin == this.TopMargin);
            bReturn = bReturn && (dimensions.BottomMargin == this.BottomMargin);
            return bReturn;
        }
    }
}
