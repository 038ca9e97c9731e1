/*
 * Shows a message with its caption in the standard message box and returns the chosen button.
 */
using System.Windows;

namespace PAShell.CommonWindow
{
    /// <summary>The designer's message box.</summary>
    public static class StyleMessageBox
    {
        public static MessageBoxResult Show(string message, string caption)
        {
            return MessageBox.Show(message, caption);
        }
    }
}
