/*
 * Wraps vertical and horizontal alignment values as list entries whose text is the enum member's
 * name. It also offers fixed shared lists of these entries: three vertical alignments, and four
 * horizontal ones for body text.
 */
using System.Collections.Generic;
using MonetData.Enum;

namespace PAShell.Helper
{
    /// <summary>A vertical alignment as an alignment list shows it.</summary>
    public class VerticalAlignmentUIElement
    {
        public VertAlignment Align { get; set; }

        /// <summary>
        /// A list shows an item without a template by calling ToString, so VertAlignment.Top
        /// appears as "Top".
        /// </summary>
        public override string ToString() { return Align.ToString(); }
    }

    /// <summary>A horizontal alignment as an alignment list shows it.</summary>
    public class HorizontalAlignmentUIElement
    {
        public HorzAlignment Align { get; set; }

        public override string ToString() { return Align.ToString(); }
    }

    public static class VerticalAlignmentUIElementCollection
    {
        /// <summary>
        /// These lists are static and shared, so every control bound to them shows the same entry
        /// objects; readonly only stops the field from being reassigned, not the list's contents
        /// from changing.
        /// </summary>
        public static readonly List<VerticalAlignmentUIElement> All = new List<VerticalAlignmentUIElement>
        {
            new VerticalAlignmentUIElement { Align = VertAlignment.Top },
            new VerticalAlignmentUIElement { Align = VertAlignment.Middle },
            new VerticalAlignmentUIElement { Align = VertAlignment.Bottom }
        };
    }

    public static class HorizontalAlignmentUIElementCollection
    {
        /// <summary>Body text also justifies.</summary>
        public static readonly List<HorizontalAlignmentUIElement> BodyTextAlignments = new List<HorizontalAlignmentUIElement>
        {
            new HorizontalAlignmentUIElement { Align = HorzAlignment.Left },
            new HorizontalAlignmentUIElement { Align = HorzAlignment.Center },
            new HorizontalAlignmentUIElement { Align = HorzAlignment.Right },
            new HorizontalAlignmentUIElement { Align = HorzAlignment.Justify }
        };
    }
}
