using System.Reflection;

namespace PAShell.PASystem
{
    /// <summary>
    /// The build's configuration name and product name, from the designer's assembly attributes.
    /// </summary>
    public static class ConfigReader
    {
        public static string AssemblyConfiguration
        {
            get
            {
                object[] attributes = typeof(ConfigReader).Assembly.GetCustomAttributes(typeof(AssemblyConfigurationAttribute), false);
                return attributes.Length == 0 ? "" : ((AssemblyConfigurationAttribute)attributes[0]).Configuration;
            }
        }

        public static string ProductName
        {
            get
            {
                object[] attributes = typeof(ConfigReader).Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                return attributes.Length == 0 ? "" : ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }
    }

    /// <summary>
    /// The user's preferences that the shell reads.
    /// </summary>
    public static class UserPreferenceController
    {
        /// <summary>Designer mode adds the template designers' items to the context menus.</summary>
        public static bool ApplicationDesignerMode { get; set; }
    }
}
