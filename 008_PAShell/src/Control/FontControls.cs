using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace PAShell.Control
{
    /// <summary>The font names of this machine, bound to the selection's font name.</summary>
    public class FontNameCommandControl : ComboBox
    {
        public FontNameCommandControl()
        {
            ItemsSource = Fonts.SystemFontFamilies.Select(f => f.Source).OrderBy(n => n).ToList();
        }
    }

    /// <summary>Font sizes; a typed size takes effect when PerformFontSizeChange is called.</summary>
    public class FontSizeControl : ComboBox
    {
        public FontSizeControl()
        {
            IsEditable = true;
            ItemsSource = new[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 36, 48, 72 };
        }

        public void PerformFontSizeChange()
        {
            int size;
            if (int.TryParse(Text, out size))
                SelectedValue = size;
        }
    }
}
