/*
 * Holds one special paper record: number, name, project type, locale, paper code, width and
 * height, related envelope paper numbers, and two flags stored as integers rather than bool.
 */
namespace MonetData.Struct
{
    public class SpecialPaperData
    {
        public int Paper_Number { get; set; }

        public string Paper_Name { get; set; }

        public string Project_Type { get; set; }

        public int Locale_ID { get; set; }

        public int Is_Melrevel_Paper { get; set; }

        public int DMPaperCode { get; set; }

        public double Paper_Width { get; set; }

        public double Paper_Height { get; set; }

        public int Half_Fold_Envelope_Paper_Number { get; set; }

        public int Quarter_Fold_Envelope_Paper_Number { get; set; }

        public int Is_Resizable { get; set; }
    }
}
