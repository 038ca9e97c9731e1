/*
 * Hosts a WinForms WebBrowser in this WPF window through WindowsFormsHost and navigates it to the
 * registration URI. Success is a fixed HTML comment marker found in the loaded document text. The
 * check runs on every completed document and again when the window closes. At closing, the flag
 * becomes DialogResult, which the Register methods read from ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace LorriTro
{
    public partial class RegisterWindow : System.Windows.Window
    {

        private WebBrowser _wb = new WebBrowser();
        /// <summary>
        /// Once set to true, this flag is never reset.
        /// </summary>
        public bool _registrationSucceeded = false;
        private int _wndWidth = 800;
        private int _wndHeight = 700;


        public int WindowWidth 
        {
            get { return _wndWidth; }
            set { _wndWidth = value; }
        }

        public int WindowHeight
        {
            get { return _wndHeight; }
            set { _wndHeight = value; }
        }

        public RegisterWindow(string strUriReg, int productID, int width, int height)
        {
            InitializeComponent();

            // hosting WebBrowser control 
            System.Windows.Forms.Integration.WindowsFormsHost webPanelHost = new WindowsFormsHost();

            // set child of WinForms host to WebBrowser control 
            webPanelHost.Child = this._wb;

            // add the WebBrowser control host to WPF grid 
            _container.Children.Add(webPanelHost);
            _wb.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(_wb_DocumentCompleted);

            // The size is kept both in the backing fields and on the actual window.
            _wndWidth = width; this.Width = width;
            _wndHeight = height; this.Height = height;

            // use it to navigate to the site 
            _wb.Navigate(strUriReg);
        }

        /// <summary>
        /// The event can fire once per loaded document. The marker on any of them sets the flag.
        /// </summary>
        void _wb_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            string strText = _wb.DocumentText;
            if (strText != null && strText.Contains("<!-- myswregcomp -->"))
            {
                _registrationSucceeded = true;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The check is repeated here so that the page showing at close still counts.
            string strText = _wb.DocumentText;
            if (strText != null && strText.Contains("<!-- myswregcomp -->"))
            {
                _registrationSucceeded = true;
            }
            this.DialogResult = _registrationSucceeded;
        }
    }
}
