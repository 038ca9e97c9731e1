using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PAShell.Control.ColorUI
{
    /// <summary>
    /// Which colour of the selected object the colour window edits.
    /// </summary>
    public enum ColorPanelType
    {
    }

    /// <summary>
    /// Shows and holds the colour being picked.
    /// </summary>
    public class ColorPicker : UserControl
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(ColorPicker),
                new PropertyMetadata(Colors.Black, (d, e) => ((ColorPicker)d)._swatch.Fill = new SolidColorBrush((Color)e.NewValue)));

        private readonly Rectangle _swatch = new Rectangle { Height = 24, Fill = Brushes.Black };

        public ColorPicker()
        {
            Content = _swatch;
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
