/*
 * Holds postcard printing options: merge flag, layout source, repeat list and repeat count.
 */
using MonetData;
using MonetData.Struct;
using MonetData.Enum;

namespace MonetData.Struct
{
    public class PostCardPrintSetting
    {
        public bool IsMerged { get; set; }

        public string LayoutSource { get; set; }

        public int RepeatList { get; set; }

        public int RepeatCount { get; set; }
    }
}
