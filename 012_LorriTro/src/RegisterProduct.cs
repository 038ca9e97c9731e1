/*
 * Records that a product is registered by writing a marker file at
 * LorriTro\<productID>\<productID>.xml under the user's local application data folder, and asks
 * the user to register through RegisterWindow when that file is missing. Each Register overload
 * first calls IsRegistered and returns true early. Otherwise it shows the dialog modally, owned by
 * either a WPF Window or a native window handle. Only a true dialog result leads to
 * SetIsRegistered, which creates the file. IsVerbose is shared by all methods and switches on
 * message boxes for diagnostics.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace LorriTro
{
    public static class RegisterProduct
    {
        /// <summary>
        /// When true, message boxes report progress and caught exceptions. It is off by default.
        /// </summary>
        public static bool IsVerbose = false;

        /// <summary>
        /// Checks only that the file exists and never reads its contents. Example: productID 42
        /// checks %LocalAppData%\LorriTro\42\42.xml.
        /// </summary>
        public static bool IsRegistered(int productID)
        {
            string strProduct = System.IO.Path.Combine("LorriTro", productID.ToString());
            string strDir = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), strProduct);

            if (!Directory.Exists(strDir))
            {
                return false;
            }

            string strFile = Path.Combine(strDir, productID.ToString() + ".xml");
            if (!File.Exists(strFile))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when this call creates the file. If the file already exists it is left
        /// untouched and the method returns false. Any exception from directory or file creation is
        /// caught and also yields false.
        /// </summary>
        public static bool SetIsRegistered(int productID, string strUriReg)
        {
            bool bRet = false;
            string strProduct = System.IO.Path.Combine("LorriTro", productID.ToString());
            string strDir = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), strProduct);

            try
            {
                if (!Directory.Exists(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }

                string strFile = Path.Combine(strDir, productID.ToString() + ".xml");
                // When the file already exists, bRet keeps its initial false.
                if (!File.Exists(strFile))
                {
                    using (FileStream fs = File.Create(strFile))
                    {
                        // GetBytes returns only the encoded text without a byte-order mark, so the
                        // file holds just the registration URI. A null strUriReg throws here and
                        // ends in the catch block.
                        byte[] info = new System.Text.UTF8Encoding(true).GetBytes(strUriReg);
                        fs.Write(info, 0, info.Length);
                    }
                    bRet = true;
                    if (IsVerbose) 
                    {
                        MessageBox.Show("Product registered.");
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (IsVerbose)
                {
                    MessageBox.Show(ex.Message);
                }
                bRet = false;
            }

            return bRet;
        }


        /// <summary>
        /// Uses a native window handle as owner and a default dialog size of 800 by 700.
        /// </summary>
        public static bool Register(string strUriReg, int productID, IntPtr pParentWnd)
        {
            if (IsRegistered(productID))
                return true;

            RegisterWindow dlg = new RegisterWindow(strUriReg, productID, 800, 700);
            // WindowInteropHelper lets a Win32 handle own the WPF dialog, so the dialog stays
            // above that window.
            WindowInteropHelper wih = new WindowInteropHelper(dlg);
            wih.Owner = pParentWnd;
            bool? bRet = dlg.ShowDialog();

            // ShowDialog gives null or false when the dialog closes without success, and neither
            // case writes the file.
            if (bRet.HasValue && bRet == true)
            {
                // A successful dialog can still return false here if the file cannot be written.
                if (SetIsRegistered(productID, strUriReg))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same as the handle overload, but the owner is a WPF Window.
        /// </summary>
        public static bool Register(string strUriReg, int productID, Window hwndParent)
        {
            if (IsRegistered(productID))
            {
                return true;
            }

            RegisterWindow dlg = new RegisterWindow(strUriReg, productID, 800, 700);
            dlg.Owner = hwndParent;
            bool? bRet = dlg.ShowDialog();

            if (bRet.HasValue && bRet == true)
            {
                if (SetIsRegistered(productID, strUriReg))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Passes a caller-chosen width and height to the dialog.
        /// </summary>
        public static bool Register(string strUriReg, int productID, IntPtr pParentWnd, int width, int height)
        {
            if (IsRegistered(productID))
                return true;

            RegisterWindow dlg = new RegisterWindow(strUriReg, productID, width, height);
            WindowInteropHelper wih = new WindowInteropHelper(dlg);
            wih.Owner = pParentWnd;
            bool? bRet = dlg.ShowDialog();

            if (bRet.HasValue && bRet == true)
            {
                if (SetIsRegistered(productID, strUriReg))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This is the only overload that reports its steps through IsVerbose.
        /// </summary>
        public static bool Register(string strUriReg, int productID, Window hwndParent, int width, int height)
        {
            if (IsRegistered(productID))
            {
                if (IsVerbose)
                {
                    MessageBox.Show("Product Already registered.");
                }
                return true;
            }

            if (IsVerbose)
            {
                MessageBox.Show("Creating registration window");
            }

            RegisterWindow dlg = new RegisterWindow(strUriReg, productID, width, height);
            dlg.Owner = hwndParent;
            bool? bRet = dlg.ShowDialog();

            if (bRet.HasValue && bRet == true)
            {
                if (SetIsRegistered(productID, strUriReg))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
