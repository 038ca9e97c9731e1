/*
 * Holds a fixed lookup table that pairs numeric product ID strings with product names.
 */
namespace UserExperience {
    public class ProductID {
        /// <summary>
        /// Each of the five rows has the ID text in column 0 and the name in column 1; readonly
        /// fixes only the array reference, so its cells can still be changed.
        /// </summary>
        public static readonly string[,] productTable = new string[5, 2] {
                 { "1" , "Scrapbook Factory Deluxe"},
                 { "2" , "Print Artist Gold" },
                 { "3" , "ApplicationTest" },
                 { "4" , "UserExperienceTest" },
                 { "5" , "UserExperienceTestMFC" }
         };
    }
}
