/*
 * Extends a WPF text box with a bindable placeholder string and a read-only flag that says whether
 * any text has been entered, which a style can use to show or hide the placeholder. The static
 * constructor registers both properties, points the default style lookup at this type and hooks
 * Text changes, and the change callback keeps the flag in step with the text. Gaining focus and
 * releasing a mouse button both select the whole text.
 */
using System.Windows.Controls;
using System.Windows;

namespace Welridex.SearchEngine.Controls
{
    public class se_SearchTextBox : TextBox
    {
        public static readonly DependencyProperty EmptyTextProperty;
        /// <summary>
        /// The key stays private, so only this class can write ContainsSearchText; everyone else
        /// gets the read-only property taken from it.
        /// </summary>
        private static readonly DependencyPropertyKey ContainsSearchTextPropertyKey;
        public static readonly DependencyProperty ContainsSearchTextProperty;

        static se_SearchTextBox()
        {
            EmptyTextProperty = DependencyProperty.Register("EmptyText",
                                                            typeof(string),
                                                            typeof(se_SearchTextBox),
                                                            new PropertyMetadata(string.Empty));

            ContainsSearchTextPropertyKey = DependencyProperty.RegisterReadOnly("ContainsSearchText",
                                                                                typeof(bool),
                                                                                typeof(se_SearchTextBox),
                                                                                new FrameworkPropertyMetadata(false));
            ContainsSearchTextProperty = ContainsSearchTextPropertyKey.DependencyProperty;

            // Without this override the control would take the plain TextBox style; with it WPF
            // looks for a style keyed by this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(se_SearchTextBox),
                                                                      new FrameworkPropertyMetadata(typeof(se_SearchTextBox)));

            // Overriding the Text metadata routes every text change on this type through
            // TextPropertyChanged.
            TextProperty.OverrideMetadata(typeof(se_SearchTextBox),
                                          new FrameworkPropertyMetadata(new PropertyChangedCallback(TextPropertyChanged)));
        }

        public string EmptyText
        {
            get { return (string)GetValue(EmptyTextProperty); }
            set { SetValue(EmptyTextProperty, value); }
        }

        public bool ContainsSearchText
        {
            get { return (bool)GetValue(ContainsSearchTextProperty); }
        }

        private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            se_SearchTextBox box = (se_SearchTextBox)sender;
            bool bContainsText = box.Text.Length > 0;

            // Writing only when the value actually changes avoids a property change on each
            // keystroke; for example, typing a second character leaves the flag true and skips the
            // write.
            if (bContainsText != box.ContainsSearchText)
            {
                box.SetValue(ContainsSearchTextPropertyKey, bContainsText);
            }
        }

        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            this.SelectAll();
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // Re-selecting on every mouse release means a click inside the box selects everything
            // again instead of just placing the caret.
            this.SelectAll();
        }

    }
}
