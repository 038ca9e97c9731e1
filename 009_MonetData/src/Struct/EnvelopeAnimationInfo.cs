/*
 * Carries only a continue flag and a printer name.
 */
using System;

namespace MonetData.Struct
{
    public class EnvelopeAnimationInfo
    {
        public Boolean bReturnContinue { get; set; }

        public string PrinterName { set; get; }
    }
}
