using System.Collections.Generic;
using System.Windows;
using MonetFramework;

namespace PAShell
{
    /// <summary>
    /// The designer's start: it reads the string table, starts the image library processor, sets
    /// the context menus and opens the shell.
    /// </summary>
    public partial class App : Application
    {
        public static Shell Shell { get; private set; }

        /// <summary>The UI strings of StringTable.xaml by key.</summary>
        public static Dictionary<string, string> StrDict { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            StrDict = new Dictionary<string, string>();
            foreach (ResourceDictionary dictionary in Resources.MergedDictionaries)
                foreach (object key in dictionary.Keys)
                    if (dictionary[key] is string)
                        StrDict[(string)key] = (string)dictionary[key];
            new ESDImageProcessor.ESDImgProcessor().Start();
            MonetApplication.Me.ContextMenuManager = new Feature.Menu.PAContextMenuManager(Shell.ESDVersion);
            Shell = new Shell();
            Shell.Show();
        }
    }
}
