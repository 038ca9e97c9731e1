/*
 * Holds a sticker print denominator and vertical and horizontal nudge values.
 */
using System.Windows;
using MonetData;
using MonetData.Struct;

namespace MonetData.Struct
{
    public class StickerPrintSetting
    {
        public int Denominator { get; set; }

        public int NudgeVertical { get; set; }

        public int NudgeHorzontal { get; set; }
    }
}
