/*
 * Exposes three read-only application-scoped settings, the company name, the product name and the
 * database file name, through one shared instance; each getter reads its value from the base
 * class's store by key.
 */
namespace Telranix.AddressBook.Properties
{
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so reads from several threads go through a locked
        /// wrapper; the static initializer builds it once per application domain.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("Telranix")]
        public string CompanyName { get { return (string)this["CompanyName"]; } }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("AddressBook")]
        public string ProductName { get { return (string)this["ProductName"]; } }

        /// <summary>
        /// Each indexer key must equal its property's name, because the base class registers each
        /// setting under the name of the property that declares it.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("AddressBook.sdf")]
        public string DatabaseFileName { get { return (string)this["DatabaseFileName"]; } }
    }
}
