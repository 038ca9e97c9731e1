// Stand-in for the Monet framework's predefined colours, part of the renderer that is not
// rebuilt: the named colours of WPF, split by lightness into the colour picker's lists.
using System.Linq;
using System.Windows.Media;

namespace MonetFramework
{
    public static class PredefinedColors
    {
        public class BrushDesc
        {
            public string Name { get; set; }
            public SolidColorBrush Brush { get; set; }
        }

        static readonly BrushDesc[] All = typeof(Colors).GetProperties()
            .Select(p => new BrushDesc { Name = p.Name, Brush = new SolidColorBrush((Color)p.GetValue(null, null)) }).ToArray();

        static int Lightness(BrushDesc d) { return d.Brush.Color.R + d.Brush.Color.G + d.Brush.Color.B; }

        static bool IsGray(BrushDesc d) { return d.Brush.Color.R == d.Brush.Color.G && d.Brush.Color.G == d.Brush.Color.B; }

        public static readonly BrushDesc[] Standard = All.Where(d => !IsGray(d)).ToArray();
        public static readonly BrushDesc[] Light = Standard.Where(d => Lightness(d) >= 384).ToArray();
        public static readonly BrushDesc[] Dark = Standard.Where(d => Lightness(d) < 384).ToArray();
        public static readonly BrushDesc[] Gray = All.Where(IsGray).ToArray();
    }
}
