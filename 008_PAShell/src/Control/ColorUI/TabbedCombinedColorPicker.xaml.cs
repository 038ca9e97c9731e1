/*
 * Wraps a ColorPicker with lists of preset swatches; choosing a swatch copies its brush colour
 * into the picker, and Color reads and writes the picker's colour directly.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace PAShell.Control.ColorUI
{
    public partial class TabbedCombinedColorPicker
    {
        public TabbedCombinedColorPicker()
        {
            InitializeComponent();
        }

        public Color Color
        {
            get { return picker.Color; }
            set { picker.Color = value; }
        }

        public ColorPicker Picker
        {
            get { return picker; }
        }

        /// <summary>
        /// Nothing changes when the selection is cleared (AddedItems is empty) or when the new item
        /// is not a BrushDesc.
        /// </summary>
        private void StandardColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                MonetFramework.PredefinedColors.BrushDesc brushDesc = e.AddedItems[0] as MonetFramework.PredefinedColors.BrushDesc;
                if (brushDesc != null)
                {
                    picker.Color = brushDesc.Brush.Color;
                }
            }
        }
    }
}
