// Stand-in for the Monet rendering engine's special-effect controller, part of the renderer that
// is not rebuilt: it lists each effect variable's choices (as many as the panels show), keeps the
// choices applied to a preview and hands them back for an effect.
using System.Collections.Generic;
using MonetData.ObjectProperty.PropertyStruct;
using MonetData.Struct;

namespace MonetEngine.Resource
{
}

namespace MonetEngine.Controller
{
    public class CustomizeSpecialEffectController
    {
        /// <summary>The choices last applied, by variable.</summary>
        public CustomSpecialEffectVarDesc[] Applied { get; private set; }

        static void Fill(ref List<CustomSpecialEffectVarDesc> list, int count)
        {
            list = new List<CustomSpecialEffectVarDesc>();
            for (int i = 0; i < count; i++)
                list.Add(new CustomSpecialEffectVarDesc { IdentifyID = i });
        }

        public static void GetCustomSpecialEffectZoomTypes(ref List<CustomSpecialEffectVarDesc> list) { Fill(ref list, 4); }
        public static void GetCustomSpecialEffectZoomSegments(ref List<CustomSpecialEffectVarDesc> list) { Fill(ref list, 4); }
        public static void GetCustomSpecialEffectZoomDirections(ref List<CustomSpecialEffectVarDesc> list) { Fill(ref list, 8); }
        public static void GetCustomSpecialEffectZoomDepths(ref List<CustomSpecialEffectVarDesc> list) { Fill(ref list, 4); }
        public static void GetCustomSpecialEffectStrataTypes(ref List<CustomSpecialEffectVarDesc> list) { Fill(ref list, 3); }
        public static void GetCustomSpecialEffectStratas(ref List<CustomSpecialEffectVarDesc> list) { Fill(ref list, 4); }
        public static void GetCustomSpecialEffectStrataLetterStyles(ref List<CustomSpecialEffectVarDesc> list) { Fill(ref list, 2); }
        public static void GetCustomSpecialEffectStrataDirectionStyles(ref List<CustomSpecialEffectVarDesc> list) { Fill(ref list, 2); }

        public void ApplyCustomSpecialEffectZoom(CustomSpecialEffectVarDesc type, CustomSpecialEffectVarDesc segment,
                                                 CustomSpecialEffectVarDesc direction, CustomSpecialEffectVarDesc depth)
        {
            Applied = new[] { type, segment, direction, depth };
        }

        public void ApplyCustomSpecialEffectStrata(CustomSpecialEffectVarDesc type, CustomSpecialEffectVarDesc strata,
                                                   CustomSpecialEffectVarDesc letterStyle, CustomSpecialEffectVarDesc directionStyle)
        {
            Applied = new[] { type, strata, letterStyle, directionStyle };
        }

        /// <summary>The stand-in stores no effect variables: every choice comes back as the first.</summary>
        public static void TransferToZoomDesc(CustomSpecialEffect effect, ref CustomSpecialEffectVarDesc type, ref CustomSpecialEffectVarDesc segment,
                                              ref CustomSpecialEffectVarDesc direction, ref CustomSpecialEffectVarDesc depth)
        {
        }

        public static void TransferToStrataDesc(CustomSpecialEffect effect, ref CustomSpecialEffectVarDesc type, ref CustomSpecialEffectVarDesc strata,
                                                ref CustomSpecialEffectVarDesc letterStyle, ref CustomSpecialEffectVarDesc directionStyle)
        {
        }
    }
}
