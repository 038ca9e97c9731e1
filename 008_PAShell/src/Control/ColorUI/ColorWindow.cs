namespace PAShell.Control.ColorUI
{
    /// <summary>
    /// The colour window beside the workspace: a tabbed colour picker for the colour that
    /// ColorPanelType names.
    /// </summary>
    public class ColorWindow : Helper.ConfinedWindow
    {
        public ColorWindow()
        {
            Title = "Color";
            Width = 300;
            Height = 360;
            Picker = new TabbedCombinedColorPicker();
            Content = Picker;
        }

        public ColorPanelType ColorPanelType { get; set; }

        public TabbedCombinedColorPicker Picker { get; private set; }

        /// <summary>
        /// The close box hides the window, so the shell can show it again.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            e.Cancel = true;
            Hide();
        }
    }
}
