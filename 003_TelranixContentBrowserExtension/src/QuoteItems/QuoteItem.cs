/*
 * Holds one quote whose text is stored in Content and splits it into display sections.
 */
namespace Telranix.ContentBrowser.Extension.QuoteItems
{
    using System;
    using System.Collections.Generic;

    using ContentBroswer.Core;
    using ContentBroswer.Core.Utils;
    using System.Text.RegularExpressions;

    using Welridex.SearchEngine;
    
    public class QuoteItem : ContentItem
    {
        public List<string> Sections
        {
            get
            {
                List<string> sections = new List<string>();
                // Content that is not a string, is null or is empty yields an empty list.
                string strContent = this.Content as string;
                if (!String.IsNullOrEmpty(strContent))
                {
                    // Replaces the literal text \010 (a backslash and three digits) with a newline
                    // before splitting, e.g. "a\011b\010c" gives "a" and "b" newline "c".
                    strContent = strContent.Replace("\\010", "\n");

                    // Removes one trailing NUL so it does not end up in the last section.
                    if (strContent.EndsWith("\0", StringComparison.Ordinal))
                    {
                        strContent = strContent.Substring(0, strContent.Length - 1);
                    }
                    // Splits on the literal text \011.
                    String[] arrSections = Regex.Split(strContent, @"\\011");

                    sections.AddRange(arrSections);
                }
                return sections;
            }
        }
    }
}
