/*
 * Holds label printing options: merge flag, denominator, vertical and horizontal nudges, repeat
 * count and list, starting row and column, and row, column and repeat limits, all starting at zero
 * or false.
 */
namespace MonetData.Struct
{
    public class LabelPrintSetting
    {
        public bool IsMerged { get; set; }

        public int Denominator { get; set; }

        public int NudgeVertical { get; set; }

        public int NudgeHorzontal { get; set; }

        public int RepeatCount { get; set; }

        public int RepeatList { get; set; }

        public int StartingRow { get; set; }

        public int StartingColumn { get; set; }

        public int MaxRows { get; set; }

        public int MaxColummns { get; set; }

        public int MaxRepeatCount { get; set; }

    }
}
