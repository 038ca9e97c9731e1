using System.Windows;

namespace PAShell.Feature.Batch
{
    /// <summary>The designers' text replacement over templates.</summary>
    public class TextReplacer : Window
    {
        public TextReplacer() { Title = "Text Replacer"; Width = 480; Height = 240; }
    }

    public static class BatchResaveCalendars
    {
        /// <summary>Resaving the calendars is the rendering engine's work, which its stand-in does not do.</summary>
        public static void Proceed()
        {
        }
    }
}

namespace PAShell.Windows
{
    public static class BatchResaver
    {
        /// <summary>Resaving the templates is the rendering engine's work, which its stand-in does not do.</summary>
        public static void Proceed()
        {
        }
    }
}
