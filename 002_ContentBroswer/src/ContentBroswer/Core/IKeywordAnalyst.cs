/*
 * Contract for components that report the keywords they support.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace ContentBroswer.Core
{
    public interface IKeywordAnalyst
    {
        List<string> GetSupportedKeywords();
    }
}
