/*
 * Describes a selectable paper size: an ID, a Windows DEVMODE paper code, a name, height and
 * width, and extra data for special paper. DMPAPER_LETTER and DMPAPER_USER are the standard letter
 * and user-defined paper codes.
 */
using System;

namespace MonetData.Struct
{
    public class PrintPaperSizeDesc
    {
        public const Int32 DMPAPER_USER = 256;

        public const Int32 DMPAPER_LETTER = 1; 

        #region Constructor/Finalizer

        //构造/析构
        public PrintPaperSizeDesc(Int32 id, Int16 paperSize, String name, Double height, Double width, Boolean isSpecialPaper, object specialData)
        {
            IdentifyID = id;
            PaperSize = paperSize;
            Name = name;
            Height = height;
            Width = width;
            IsSpecialPaper = isSpecialPaper;
            // SpecialData is kept only for special paper; for any other paper the argument is
            // dropped and the property is set to null.
            if (IsSpecialPaper)
            {
                SpecialData = specialData;
            }
            else
            {
                SpecialData = null;
            }
        }

        #endregion Constructor/Finalizer

        #region Properties

        //属性
        public Int32 IdentifyID { get; set; }

        public Int16 PaperSize { get; set; }

        public String Name { get; set; }

        public Double Height { get; set; }

        public Double Width { get; set; }

        public Boolean IsSpecialPaper { get; set; }

        public object SpecialData { get; set; }
        #endregion Properties
    }
}
