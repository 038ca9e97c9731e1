/*
 * One e-card face: its name, sound name, seconds held as text, and frame start time.
 */
namespace MonetData.Struct
{
    public class EcardFaceData
    {
        public string FaceName { get; set; }

        public string SoundName { get; set; }

        public string Seconds { get; set; }

        public long FrameStartTime { get; set; }
    }
}
