// Stand-in for the Monet rendering engine's views, part of the renderer that is not rebuilt.
using MonetEngine.Controller;

namespace MonetEngine
{
    /// <summary>A small view that previews an effect.</summary>
    public class MonetPreviewView
    {
        public MonetPreviewView()
        {
            CustomizeSpecialEffectController = new CustomizeSpecialEffectController();
        }

        public CustomizeSpecialEffectController CustomizeSpecialEffectController { get; private set; }
    }
}
