/*
 * Carries a continue flag, printer name, animation scene type, custom guide string, and the front
 * and back images for a duplex animation.
 */
using System;

using System.Windows.Media;
using MonetData.Enum.PrintingConfig;

namespace MonetData.Struct
{
    public class DuplexAnimationInfo
    {
        public Boolean bReturnContinue { get; set; }

        public string PrinterName { set; get; }

        public AnimationSceneType SceneType { set; get; }

        public string CustomGuide { set; get; }

        public System.Windows.Media.ImageSource FrontImage { set; get; }

        public System.Windows.Media.ImageSource BackImage { set; get; }
    }
}
