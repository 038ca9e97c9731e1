/*
 * Nested data for a body text link event: the event type and current body text ID, a list of
 * pages, and for each page its size and body text boxes with link flags, owner and a WPF Rect
 * location. No list is created here, so Pages and BodyTextes start null.
 */
using System;
using System.Collections.Generic;
using MonetData.Enum;
using System.Windows;

namespace MonetData.Struct
{
    public class BodyTextLinkInfo
    {
        public BodyTextLinkEventType Type { get; set; }

        public string CurrentBodyTextID { get; set; }

        public List<BodyTextLinkInfoPage> Pages { get; set; }
    }

    public class BodyTextLinkInfoPage
    {
        public string Name { get; set; }

        public int Width { get; set; }

        public int Heigh { get; set; }

        public List<BodyTextLinkDesc> BodyTextes { get; set; }
    }

    public class BodyTextLinkDesc
    {
        public string Name { get; set; }

        public string ID { get; set; }

        public bool CanBeDestin { get; set; }

        public int OwnerID { get; set; }

        public bool HasPrevLink { get; set; }

        public bool HasNextLink { get; set; }

        public Rect Location { get; set; }
    }
}
