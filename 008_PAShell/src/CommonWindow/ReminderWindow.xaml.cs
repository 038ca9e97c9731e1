/*
 * Modal reminder dialog that shows Message, offers a checkbox and reports OK or Cancel through
 * DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace PAShell.CommonWindow
{
    /// <summary>
    /// Interaction logic for ReminderWindow.xaml
    /// </summary>
    public partial class ReminderWindow : Window
    {
        public ReminderWindow()
        {
            InitializeComponent();
            // The window is its own DataContext, so the label's {Binding Message} reads the
            // Message property below, a dependency property that updates it when set later.
            DataContext = this;
            buttonOk.Focus();
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(ReminderWindow));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public bool ShowReminder
        {
            get 
            {
                // True while the checkbox is unchecked.
                return !_chk.IsChecked.Value;
            }
            set 
            {
                _chk.IsChecked = !value;
            }
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // In a window opened with ShowDialog, setting DialogResult closes it and becomes the
            // value ShowDialog returns.
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
