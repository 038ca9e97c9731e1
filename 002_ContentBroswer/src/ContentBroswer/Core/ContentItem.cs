using System;
using System.Windows.Media.Imaging;
using System.IO;
using System.ComponentModel;

namespace ContentBroswer.Core
{
    /// <summary>
    /// Base for browsable entries. Derived classes announce changes through RaisePropertyChanged.
    /// </summary>
    public abstract class ContentItem : INotifyPropertyChanged
    {
        #region Public Properities

        /// <summary>
        /// Category Item that contains(parent) this content.
        /// </summary>
        public CategoryItem Parent { get;  set; }

        /// <summary>
        /// Name/path of the current object, this name/path is based on current OS settings.
        /// </summary>
        public String Name { get;  set; }

        /// <summary>
        /// Content object carried by the current item.
        /// </summary>
        public object Content { get;  set; }

        /// <summary>
        /// Positions the current object in its hierarchy with respect to the root of the hierarchy.
        /// </summary>
        public bool IsRootLevel { get; set; }


        /// <summary>
        /// A protected field lets derived classes test and invoke the handlers. A field-like event
        /// could only be invoked inside ContentItem.
        /// </summary>
        protected event PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                propertyChanged += value;
            }
            remove
            {
                propertyChanged -= value;
            }
        }


        /// <summary>
        /// Raises the PropertyChanged event for the given property; exceptions thrown by handlers are ignored.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
            {
                try
                {
                    // A handler that throws stops the handlers after it in the invocation list.
                    // The exception never reaches the property setter.
                    propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion


        #region Internal Utility Functionalities

        /// <summary>
        /// Never returns null. For null, empty or undecodable data the result is an empty
        /// BitmapImage that was never initialised.
        /// </summary>
        protected static BitmapImage GetBitmapFromBytes(byte[] imageData)
        {
            BitmapImage bitmapImage = new BitmapImage();
            if (imageData != null && imageData.Length > 0)
            {
                try
                {
                    System.IO.Stream stream = new MemoryStream(imageData);
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    // Freezing lets the image be used from threads other than the one that decoded
                    // it, for example when it is built on the worker thread and shown on the UI
                    // thread.
                    bitmapImage.Freeze();
                }
                catch (Exception)
                {
                }
            }
            return bitmapImage;
        }

        #endregion

    }

    public class ContentTextData
    {
        public string fileName;
        public int size;
        public string type;
        public string lable;
        public string path;
    }

    public class BrowsableObjectTextItem
    {
        public String FileName { get; set; }
        public int Size { get; set; }
        public String Type { get; set; }
        public String Lable { get; set; }
        public String Path { get; set; }

        /// <summary>
        /// textItemData must not be null. Its fields are copied into properties one by one.
        /// </summary>
        public BrowsableObjectTextItem(ContentTextData textItemData)
        {
            this.FileName = textItemData.fileName;
            this.Size = textItemData.size;
            this.Type = textItemData.type;
            this.Lable = textItemData.lable;
            this.Path = textItemData.path;
        }

    }

}
