/*
 * Converts between WPF device-independent units, fixed at 96 per inch, and real screen pixels
 * using the display's horizontal DPI. That DPI is read once through GDI and then reused for every
 * later conversion.
 */
using System;
using System.Runtime.InteropServices;

namespace PAShell.Helper
{
    public class DPIHelper
    {
        #region Windows API
        /// <summary>
        /// Index passed to GetDeviceCaps to ask for pixels per logical inch along the screen's
        /// width.
        /// </summary>
        private const int LOGPIXELSX = 88;

        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateDC(string lpszDriver, string lpszDeviceName, string lpszOutput, IntPtr devMode);
        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool DeleteDC(IntPtr hdc);
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern int GetDeviceCaps(IntPtr hdc, int capindex);
        #endregion

        #region WPF default DPI
        public static int WPFDPI
        {
            get
            {
                return 96;
            }
        }
        #endregion

        #region Get device DPI
        /// <summary>
        /// A value of -1 means the DPI has not been read yet; any other value is returned directly
        /// from then on.
        /// </summary>
        private static int _dpi = -1;
        public static int DPI
        {
            get
            {
                if (_dpi != -1)
                    return _dpi;

                // The default is stored first so that 96 remains the result if CreateDC fails,
                // returns a null handle, throws, or if GetDeviceCaps reports 0.
                _dpi = WPFDPI; //Default to 96
                IntPtr hdc = IntPtr.Zero;
                try
                {
                    hdc = CreateDC("DISPLAY", null, null, IntPtr.Zero);
                    if (hdc != IntPtr.Zero)
                    {
                        _dpi = GetDeviceCaps(hdc, LOGPIXELSX);
                        if (_dpi == 0)
                            _dpi = WPFDPI;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The device context handle is released whether or not the query succeeded.
                    if (hdc != IntPtr.Zero)
                        DeleteDC(hdc);
                }

                return _dpi;
            }
        }
        #endregion

        #region DPI convertion
        /// <summary>
        /// Convert device pixel value to WPF pixel value
        /// </summary>
        /// <param name="devicePixel"></param>
        /// <returns></returns>
        public static double D2WPF(int devicePixel)
        {
            // Scales by 96/DPI; at 144 DPI, 150 device pixels become 150 / 144 * 96 = 100 WPF
            // units.
            return (double)devicePixel / DPI * WPFDPI;
        }
        /// <summary>
        /// Convert wpf pixel value to device pixel value
        /// </summary>
        /// <param name="wpfPixel"></param>
        /// <returns></returns>
        public static int WPF2D(double wpfPixel)
        {
            // The result is truncated toward zero, not rounded; at 120 DPI, 100.7 WPF units give
            // 125.875, which becomes 125 device pixels.
            return (int)(wpfPixel / WPFDPI * DPI);
        }
        /// <summary>
        /// Convert a rect with WPF pixel value to Device pixel value
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static System.Drawing.Rectangle WPF2D(double left, double top, double width, double height)
        {
            // Each value is converted on its own with the same horizontal DPI, so truncation
            // applies to the width and height separately from the left and top edges.
            return new System.Drawing.Rectangle(WPF2D(left), WPF2D(top), WPF2D(width), WPF2D(height));
        }
        #endregion
    }
}
