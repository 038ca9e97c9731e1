/*
 * Template item whose Name setter also derives DigitPrefix: the first three characters when all
 * three are digits, for example "042Card" gives "042"; otherwise the text "Invalid Prefix Format".
 */
using Telranix.ContentBrowser.Extension.ItemInterfaces;
using ContentBroswer.Core;

namespace Telranix.ContentBrowser.Extension.TemplateItems
{
    public class TemplateImageItem : DiskContentItem
    {
        public string DigitPrefix
        {
            get;
            private set;
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                // Set before the check so a name that is null, shorter than three characters or
                // not digit-led keeps this text.
                DigitPrefix = "Invalid Prefix Format";
                if (value != null && value.Length >= 3 && char.IsDigit(value[0]) && char.IsDigit(value[1]) && char.IsDigit(value[2]))
                {
                    DigitPrefix = value.Substring(0, 3);
                }
            }
        }
    }
}
