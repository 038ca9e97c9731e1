/*
 * Builds two text dialogs. The special-character window lists characters and raises
 * InsertButtonClicked only when one is selected, and its listeners then read SelectedChar. The
 * link window lists the body texts, across all pages, that may be link targets, leaving out the
 * current one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MonetData.Struct;

namespace PAShell.Feature.Text
{
    /// <summary>
    /// Shows the characters of a font; Insert raises InsertButtonClicked with SelectedChar set.
    /// </summary>
    public class SpecialCharsWindow : Window
    {
        private readonly ListBox _chars = new ListBox();

        public event EventHandler InsertButtonClicked;

        public SpecialCharsWindow()
        {
            Title = "Special Characters";
            Width = 420;
            Height = 320;
            // The loop covers 0xA1 through 0x17F, 223 characters in all, and adds each as a
            // one-character string.
            for (char c = (char)0xA1; c < 0x180; c++)
                _chars.Items.Add(c.ToString());
            Button insert = new Button { Content = "Insert" };
            // A click with nothing selected does nothing, so listeners can rely on SelectedChar
            // being non-null.
            insert.Click += (s, e) => { if (SelectedChar != null && InsertButtonClicked != null) InsertButtonClicked(this, EventArgs.Empty); };
            DockPanel.SetDock(insert, Dock.Bottom);
            // The button docks at the bottom, and the list is the last child, so it fills the
            // remaining space because LastChildFill defaults to true.
            Content = new DockPanel { Children = { insert, _chars } };
        }

        public FontFamily CharsFont
        {
            get { return _chars.FontFamily; }
            set { _chars.FontFamily = value; }
        }

        public string SelectedChar
        {
            get { return _chars.SelectedItem as string; }
        }
    }

    /// <summary>The body texts of a design's pages that the current body text may link to.</summary>
    public class TextLinkWindow : Window
    {
        public TextLinkWindow(BodyTextLinkInfo linkInfo)
        {
            Title = "Link Body Text";
            Width = 360;
            Height = 300;
            // DisplayMemberPath shows each entry's Name, while the items themselves stay
            // BodyTextLinkDesc objects.
            ListBox targets = new ListBox { DisplayMemberPath = "Name" };
            // A null link information, page list or body text list adds nothing, which leaves the
            // window with an empty list.
            if (linkInfo != null && linkInfo.Pages != null)
                foreach (BodyTextLinkInfoPage page in linkInfo.Pages)
                    if (page.BodyTextes != null)
                        foreach (BodyTextLinkDesc desc in page.BodyTextes)
                            if (desc.CanBeDestin && desc.ID != linkInfo.CurrentBodyTextID)
                                targets.Items.Add(desc);
            Content = targets;
        }
    }
}
