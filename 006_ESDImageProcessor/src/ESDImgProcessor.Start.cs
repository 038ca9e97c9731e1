using System;
using System.IO;
using ESDImageProcessor.Properties;

namespace ESDImageProcessor
{
    public partial class ESDImgProcessor
    {
        /// <summary>
        /// Starts the library processor: sets its folders, product and service addresses from the
        /// settings and starts the thread that tells the items of downloaded thumbnails.
        /// </summary>
        public void Start()
        {
            Settings settings = Settings.Default;
            appFolder = settings.AppFolder.Length > 0 ? settings.AppFolder
                        : AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + "\\";
            userFolder = settings.UserFolder.Length > 0 ? settings.UserFolder
                         : localUserFolder + "\\Telranix\\Content\\";
            graphicFolder = settings.GraphicFolder.Length > 0 ? settings.GraphicFolder : userFolder + "Graphics\\";
            productID = settings.ProductID;
            productLine = settings.ProductLine;
            templateExtension = settings.TemplateExtension;
            fileTypes = settings.FileTypes.Split(',');
            pWebserviceURL = settings.PrimaryWebServiceURL;
            sWebserviceURL = settings.SecondaryWebServiceURL;
            StartUpdateThumbnailThread();
        }
    }
}
