/*
 * A popup toolbar for body text that passes the user's edits to the active view's text and insert
 * controllers. The constructor hides or disables the parts of the embedded child toolbars that do
 * not apply to body text. Choosing an alignment calls the text controller and clears the Align
 * toggle. Each of the four margin text boxes is paired with a slider: typed digits are copied into
 * the slider when they are in range, and the mouse wheel steps the slider. When the alignment
 * popup opens, the toolbar data is refreshed with the selection handlers detached.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PAShell.Toolbar
{
    public partial class BodyTextPopupControl
    {
        public BodyTextPopupControl()
        {
            // The child controls are assigned during InitializeComponent, so the adjustments below
            // must come after it.
            InitializeComponent();
            _objectControl.Btn_ObjectProperties.Visibility = Visibility.Collapsed;
            _colorEditToolbar.Btn_LineColor.IsEnabled = false;
            _colorProfileToolbar.CB_OutlinePoint.Visibility = Visibility.Collapsed;
            _colorProfileToolbar.Grid_Effects.Visibility = Visibility.Collapsed;
        }

        public void PerformFontSizeChange()
        {
            cbFontSize.PerformFontSizeChange();
        }

        /// <summary>
        /// The two alignment lists share this handler, and the sender picks which controller call
        /// is made.
        /// </summary>
        private void OnAlignmentChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == List_VertAlign)
            {
                PAShell.Helper.VerticalAlignmentUIElement vertical = List_VertAlign.SelectedItem as PAShell.Helper.VerticalAlignmentUIElement;
                if (vertical != null)
                {
                    MonetFramework.MonetApplication.Me.ActiveView.TextController.DoSetVerticalAlignment(vertical.Align);
                    Btn_Align.IsChecked = false;
                }
            }
            else if (sender == List_HoriAlign)
            {
                PAShell.Helper.HorizontalAlignmentUIElement horizontal = List_HoriAlign.SelectedItem as PAShell.Helper.HorizontalAlignmentUIElement;
                if (horizontal != null)
                {
                    MonetFramework.MonetApplication.Me.ActiveView.TextController.DoSetHorizontalAlignment(horizontal.Align);
                    Btn_Align.IsChecked = false;
                }
            }
            // SelectionChanged is a bubbling routed event, so marking it handled stops parent
            // selectors from reacting to it.
            e.Handled = true;
        }

        private void OnInsertCharClicked(object sender, RoutedEventArgs e)
        {
            // ShowDialog is modal, so the insert handler is attached only while the dialog is
            // open. Detaching it afterwards keeps repeated clicks from stacking handlers; the -=
            // works because delegates that share a target and method compare equal.
            PAShell.Feature.Text.SpecialCharsWindow charsWindow = new PAShell.Feature.Text.SpecialCharsWindow();
            charsWindow.Owner = MonetFramework.MonetApplication.Me.MainWindow;
            charsWindow.CharsFont = new FontFamily("Arial");
            charsWindow.InsertButtonClicked += new EventHandler(OnInsertSpecialChars);
            charsWindow.ShowDialog();
            charsWindow.InsertButtonClicked -= new EventHandler(OnInsertSpecialChars);
        }

        private void OnInsertSpecialChars(object sender, EventArgs e)
        {
            // The cast holds because this handler is only subscribed to SpecialCharsWindow
            // instances.
            string selectedChar = ((PAShell.Feature.Text.SpecialCharsWindow)sender).SelectedChar;
            MonetFramework.MonetApplication.Me.ActiveView.InsertController.DoInsertSpecialChar(selectedChar, null);
        }

        private void OnLinkTextClicked(object sender, RoutedEventArgs e)
        {
            MonetData.Struct.BodyTextLinkInfo linkInfo = MonetFramework.MonetApplication.Me.ActiveView.TextController.GetBodyTextLinkInfo();
            App.Shell.ShowTextLinkDialog(MonetFramework.MonetApplication.Me.ActiveView, linkInfo);
        }

        private void OnToolbarLoaded(object sender, RoutedEventArgs e)
        {
            // The item sources are assigned inside an AutoPauseCommand scope, which is disposed at
            // the end of the block even if an assignment throws; the horizontal list gets the
            // body-text-specific set and the vertical list gets all values.
            using (new PAShell.Commands.AutoPauseCommand())
            {
                List_HoriAlign.ItemsSource = PAShell.Helper.HorizontalAlignmentUIElementCollection.BodyTextAlignments;
                List_VertAlign.ItemsSource = PAShell.Helper.VerticalAlignmentUIElementCollection.All;
            }
        }

        public override void ClearControls()
        {
            cbFontSize.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// Each margin box is mapped to its own slider, and unknown senders are ignored.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            if (textBox == tbxLeft)
            {
                OnTextBoxTextChanged(textBox, spinLeft);
                return;
            }
            if (textBox == tbxRight)
            {
                OnTextBoxTextChanged(textBox, spinRight);
                return;
            }
            if (textBox == tbxTop)
            {
                OnTextBoxTextChanged(textBox, spinTop);
                return;
            }
            if (textBox == tbxBottom)
            {
                OnTextBoxTextChanged(textBox, spinBottom);
            }
        }

        /// <summary>
        /// The slider changes only when the text parses as an int within [Minimum, Maximum], both
        /// truncated to int. For example, with a range of 0 to 100, "42" sets 42, while "150" or
        /// empty text leaves the slider unchanged. The initial assignment is overwritten by
        /// TryParse.
        /// </summary>
        private void OnTextBoxTextChanged(TextBox tbx, Slider slider)
        {
            int value = (int)slider.Minimum;
            if (!string.IsNullOrEmpty(tbx.Text) && int.TryParse(tbx.Text, out value) && (int)slider.Minimum <= value && (int)slider.Maximum >= value)
            {
                slider.Value = value;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                // Top-row and numpad digit keys pass through; every other key that reaches this
                // handler is marked handled.
                bool isDigit = (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);
                if (!isDigit)
                {
                    e.Handled = true;
                }
            }
        }

        private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            Slider slider = null;
            if (textBox == tbxLeft)
            {
                slider = spinLeft;
            }
            else if (textBox == tbxRight)
            {
                slider = spinRight;
            }
            else if (textBox == tbxTop)
            {
                slider = spinTop;
            }
            else if (textBox == tbxBottom)
            {
                slider = spinBottom;
            }

            if (slider != null)
            {
                // A positive delta runs IncreaseLarge and a negative one runs DecreaseLarge, each
                // targeting the paired slider; a zero delta does nothing.
                if (e.Delta > 0)
                {
                    Slider.IncreaseLarge.Execute(null, slider);
                    return;
                }
                if (e.Delta < 0)
                {
                    Slider.DecreaseLarge.Execute(null, slider);
                }
            }
        }

        private void alignPopup_Opened(object sender, EventArgs e)
        {
            // The handlers are detached while UpdateToolbarDataContext runs, so that selection
            // changes caused by the refresh do not send alignment commands to the text controller;
            // they are reattached afterwards.
            List_HoriAlign.SelectionChanged -= new SelectionChangedEventHandler(OnAlignmentChanged);
            List_VertAlign.SelectionChanged -= new SelectionChangedEventHandler(OnAlignmentChanged);
            App.Shell.UpdateToolbarDataContext();
            List_HoriAlign.SelectionChanged += new SelectionChangedEventHandler(OnAlignmentChanged);
            List_VertAlign.SelectionChanged += new SelectionChangedEventHandler(OnAlignmentChanged);
        }
    }
}
