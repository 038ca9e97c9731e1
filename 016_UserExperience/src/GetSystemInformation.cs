/*
 * Gathers OS, hardware, display and performance-rating facts as strings through ref parameters.
 * The values come from Environment, WMI queries, drive and network interface data, and Windows
 * Forms screen data. Failures of the disk, network and display reads are caught, so the parameter
 * keeps its incoming value instead of throwing. WmiValue serves every WMI read: it returns the
 * first row's property as text, or null when the query fails or finds nothing. The OS read and the
 * processor environment variable are not wrapped.
 */
using System;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace UserExperience
{
    /// <summary>
    /// Reads the OS, hardware, display and rating facts that the processor records at sign-in.
    /// A value that cannot be read stays empty.
    /// </summary>
    static class GetSystemInformation
    {
        public static void GetOSVersionInfo(ref string name, ref string servicePack,
                                            ref string version, ref string build)
        {
            OperatingSystem os = Environment.OSVersion;
            // Platform gives the enum name, such as Win32NT, not a marketing name. For version
            // 6.1.7601, version becomes "6.1" and build becomes "7601".
            name = os.Platform.ToString();
            servicePack = os.ServicePack;
            version = os.Version.Major + "." + os.Version.Minor;
            build = os.Version.Build.ToString();
        }

        public static void GetHardwareInfo(ref string cpu, ref string memory, ref string disk,
                                           ref string video, ref string cpuCount,
                                           ref string connDesc, ref string connName)
        {
            // Null when the variable is not set.
            cpu = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            cpuCount = Environment.ProcessorCount.ToString();
            // Total memory in bytes as text; for video, only the first controller WMI returns is
            // kept.
            memory = WmiValue("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem", "TotalPhysicalMemory");
            video = WmiValue("SELECT Name FROM Win32_VideoController", "Name");
            try
            {
                // Total size of the drive that holds the system directory; for example,
                // C:\Windows\System32 gives root C:\.
                disk = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory)).TotalSize.ToString();
            }
            catch (Exception) { }
            try
            {
                // The first interface that is up and not loopback wins. When none qualifies,
                // connDesc and connName keep their incoming values.
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus == OperationalStatus.Up
                        && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        connDesc = ni.Description;
                        connName = ni.Name;
                        break;
                    }
                }
            }
            catch (Exception) { }
        }

        public static void GetDisplayInfo(ref string count, ref string orientation,
                                          ref string resolution, ref string bitsPerPixel,
                                          ref string dpi)
        {
            try
            {
                // A failure partway through leaves the earlier fields set and the later ones
                // unchanged.
                Screen screen = Screen.PrimaryScreen;
                count = Screen.AllScreens.Length.ToString();
                orientation = SystemInformation.ScreenOrientation.ToString();
                resolution = screen.Bounds.Width + "x" + screen.Bounds.Height;
                bitsPerPixel = screen.BitsPerPixel.ToString();
                // A Graphics object for the desktop (window handle zero); only the horizontal DPI
                // is recorded.
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    dpi = g.DpiX.ToString();
            }
            catch (Exception) { }
        }

        public static void GetSystemRating(ref string score, ref string info)
        {
            // Where the WinSAT class has no rows or cannot be queried, both values come back null.
            score = WmiValue("SELECT WinSPRLevel FROM Win32_WinSAT", "WinSPRLevel");
            info = WmiValue("SELECT CPUScore FROM Win32_WinSAT", "CPUScore");
        }

        static string WmiValue(string query, string property)
        {
            try
            {
                // Returning inside the loop keeps only the first object, and the using disposes
                // the searcher on that return. A null property value becomes an empty string
                // through Convert.ToString.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                    foreach (ManagementObject mo in searcher.Get())
                        return Convert.ToString(mo[property]);
            }
            catch (Exception) { }
            // Reached both when the query returns no rows and when it throws.
            return null;
        }
    }
}
