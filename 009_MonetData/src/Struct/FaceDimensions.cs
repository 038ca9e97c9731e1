/*
 * Describes how faces are laid out on a canvas: the canvas size and margins, item size and
 * spacing, counts across and down, the count per canvas, and two flags. Clone and SameTo walk the
 * same ten members, handing the canvas part to CanvasDimensions, so a member added here must be
 * added to both for a copy to compare equal to its source.
 */
using System;

namespace MonetData.Struct
{
    public class FaceDimensions
    {
        public FaceDimensions()
        {
            canvasProps = new CanvasDimensions();
        }

        public FaceDimensions Clone()
        {
            FaceDimensions copy = new FaceDimensions();
            // Clones the canvas instead of sharing it, so editing the copy's margins leaves the
            // original untouched.
            copy.canvasProps = canvasProps.Clone();
            copy.ItemWidth = ItemWidth;
            copy.ItemHeight = ItemHeight;
            copy.HorizontalSpacing = HorizontalSpacing;
            copy.VerticalSpacing = VerticalSpacing;
            copy.ItemsAcross = ItemsAcross;
            copy.ItemsDown = ItemsDown;
            copy.DocumentWasEditable = DocumentWasEditable;
            copy.RegularFaces = RegularFaces;
            copy.NumPerCanvas = NumPerCanvas;

            return copy;
        }

        public bool SameTo(FaceDimensions dimensions)
        {
            bool bReturn = true;
            // The canvas is compared first; if either object's canvasProps is null this throws,
            // because the setter is public and only the constructor supplies one.
            bReturn = bReturn && dimensions.canvasProps.SameTo(this.canvasProps);
            bReturn = bReturn && (dimensions.ItemWidth == this.ItemWidth);
            bReturn = bReturn && (dimensions.ItemHeight == this.ItemHeight);
            bReturn = bReturn && (dimensions.HorizontalSpacing == this.HorizontalSpacing);
            bReturn = bReturn && (dimensions.VerticalSpacing == this.VerticalSpacing);
            bReturn = bReturn && (dimensions.ItemsAcross == this.ItemsAcross);
            bReturn = bReturn && (dimensions.ItemsDown == this.ItemsDown);
            bReturn = bReturn && (dimensions.DocumentWasEditable == this.DocumentWasEditable);
            bReturn = bReturn && (dimensions.RegularFaces == this.RegularFaces);
            bReturn = bReturn && (dimensions.NumPerCanvas == this.NumPerCanvas);
            return bReturn;
        }

        public CanvasDimensions canvasProps { get; set; }

        public Double ItemWidth { get; set; }

        public Double ItemHeight { get; set; }

        public Double HorizontalSpacing { get; set; }

        public Double VerticalSpacing { get; set; }

        public int ItemsAcross { get; set; }

        public int ItemsDown { get; set; }

        public bool DocumentWasEditable { get; set; }

        public bool RegularFaces { get; set; }

        public int NumPerCanvas { get; set; }
    }
}
