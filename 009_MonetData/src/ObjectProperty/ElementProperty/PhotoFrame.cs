/*
 * Holds a photo frame's placeholder state, placeholder path and frame path link; nothing is
 * initialized, so both paths start null.
 */
using MonetData.ObjectProperty.Base;
using MonetData.ObjectProperty.PropertyStruct;

namespace MonetData.ObjectProperty.ElementProperty
{
    public class PhotoFrame : ObjectPropertyBase
    {
        public enum State
        {
            None = 0,

            HasPlaceHolder = 1,
        }

        public State HolderState { get; set; }

        public string PlaceHolderPath { get; set; }

        public string FramePathLink { get; set; }
    }
}
