/*
 * Groups an e-card's background music name, movie timing speed, AVI file name and list of face
 * data; the face list is created when the object is.
 */
using System.Collections.Generic;

namespace MonetData.Struct
{
    public class EcardData
    {
        public enum MovieTimingEnum
        {
            Slow = 0,
            Normal = 1,
            Fast = 2
        }

        public string EcardBackgoundMusicName { get; set; }

        public MovieTimingEnum MovieTiming { get; set; }

        public string AVIFileName { get; set; }

        public List<EcardFaceData> EcardFaceDataList = new List<EcardFaceData>();
    }
}
