/*
 * Extends the WPF TextBox with an EmptyText string property and a read-only ContainsSearchText
 * flag that styles and triggers can bind to. The static constructor registers both properties and
 * attaches a callback to the inherited Text property, so each text change recomputes the flag.
 * Gaining keyboard focus or releasing the mouse selects the whole text, so typing replaces the
 * previous query.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welridex.SearchEngine.Controls
{
    public class se_SearchTextBox : TextBox
    {
        public static readonly DependencyProperty EmptyTextProperty;
        /// <summary>
        /// The key stays private, so only this class can set ContainsSearchText; outside code sees
        /// the read-only property exposed by the key.
        /// </summary>
        private static readonly DependencyPropertyKey ContainsSearchTextPropertyKey;
        public static readonly DependencyProperty ContainsSearchTextProperty;

        static se_SearchTextBox()
        {
            EmptyTextProperty = DependencyProperty.Register("EmptyText", typeof(string), typeof(se_SearchTextBox), new PropertyMetadata(String.Empty));
            ContainsSearchTextPropertyKey = DependencyProperty.RegisterReadOnly("ContainsSearchText", typeof(bool), typeof(se_SearchTextBox), new FrameworkPropertyMetadata(false));
            ContainsSearchTextProperty = ContainsSearchTextPropertyKey.DependencyProperty;

            // override / choose new metadata for these known dependency properties
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(se_SearchTextBox), new FrameworkPropertyMetadata(typeof(se_SearchTextBox)));
            // Without this callback ContainsSearchText would never change, because it is read-only
            // and is set nowhere else.
            TextBox.TextProperty.OverrideMetadata(typeof(se_SearchTextBox), new FrameworkPropertyMetadata(TextPropertyChanged));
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
            bool bContainsSearchText = box.Text.Length > 0;
            // Writes only when the flag flips: false to true when the first character is typed,
            // and back to false when the last one is deleted.
            if (bContainsSearchText != box.ContainsSearchText)
            {
                box.SetValue(ContainsSearchTextPropertyKey, bContainsSearchText);
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            this.SelectAll();
        }

        /// <summary>
        /// Repeats the select-all on mouse-up, so a click inside the box also selects the whole
        /// text, not just a focus change.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            this.SelectAll();
        }
    }
}
