/*
 * Opens a small window that shows the uploaded video's address in a read-only text box, so the
 * address can be selected and copied but not edited.
 */
using System.Windows;
using System.Windows.Controls;

namespace PAShell.Feature.Share
{
    /// <summary>Shows the address of an uploaded video.</summary>
    public class YouTubeUploadResultsWindow : Window
    {
        public YouTubeUploadResultsWindow(string videoUrl)
        {
            Title = "YouTube";
            Width = 420;
            Height = 140;
            Content = new TextBox { Text = videoUrl, IsReadOnly = true, Margin = new Thickness(12) };
        }
    }
}
