namespace ESDImageProcessor.Properties {

    /// <summary>
    /// Where the image libraries stand, the product they belong to and the content web service's
    /// addresses. An empty AppFolder is the program's folder; an empty UserFolder is the content
    /// folder under the user's local application data; an empty GraphicFolder is UserFolder's
    /// Graphics folder.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AppFolder {
            get {
                return ((string)(this["AppFolder"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserFolder {
            get {
                return ((string)(this["UserFolder"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string GraphicFolder {
            get {
                return ((string)(this["GraphicFolder"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProductID {
            get {
                return ((int)(this["ProductID"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProductLine {
            get {
                return ((string)(this["ProductLine"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".xml")]
        public string TemplateExtension {
            get {
                return ((string)(this["TemplateExtension"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("png,jpg,gif,bmp,wmf,emf")]
        public string FileTypes {
            get {
                return ((string)(this["FileTypes"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8089/ESDWebService.asmx")]
        public string PrimaryWebServiceURL {
            get {
                return ((string)(this["PrimaryWebServiceURL"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8090/ESDWebService.asmx")]
        public string SecondaryWebServiceURL {
            get {
                return ((string)(this["SecondaryWebServiceURL"]));
            }
        }
    }
}
