/*
 * Print dialog choices; the constructor turns print-to-file off and sets both page bounds to -1.
 */
namespace MonetData.Struct
{
    public class PrintDialogSetting
    {
        public PrintDialogSetting()
        {
            PrintToFile = false;
            FromPage = -1;
            ToPage = -1;
        }

        public bool PrintToFile { get; set; }

        public int FromPage { get; set; }

        public int ToPage { get; set; }
    }
}
