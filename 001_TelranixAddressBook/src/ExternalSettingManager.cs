using Microsoft.Win32;

namespace Telranix.AddressBook
{
    public enum ExternalSettingType
    {
        Undefined,
        String,
        Integer
    }

    /// <summary>
    /// Settings that a calling program stores for the address book under a key of its own, at
    /// HKEY_CURRENT_USER\Software\CompanyName\ProductName\ExternalSettings\key.
    /// </summary>
    public static class ExternalSettingManager
    {
        public const string StartupCultureKey = "StartupCulture";

        public static string RegistryPath
        {
            get
            {
                return "Software\\" + Properties.Settings.Default.CompanyName + "\\" +
                    Properties.Settings.Default.ProductName + "\\ExternalSettings";
            }
        }

        /// <summary>
        /// False when the key or the setting is missing; otherwise the stored value and its type.
        /// </summary>
        public static bool Get(string key, string settingName, out ExternalSettingType type, out object value)
        {
            type = ExternalSettingType.Undefined;
            value = null;
            using (RegistryKey settings = Registry.CurrentUser.OpenSubKey(RegistryPath + "\\" + key, false))
            {
                if (settings == null)
                    return false;
                value = settings.GetValue(settingName);
                if (value == null)
                    return false;
                RegistryValueKind kind = settings.GetValueKind(settingName);
                if (kind == RegistryValueKind.String || kind == RegistryValueKind.ExpandString)
                    type = ExternalSettingType.String;
                else if (kind == RegistryValueKind.DWord)
                    type = ExternalSettingType.Integer;
                return true;
            }
        }
    }
}
