/*
 * Turns search text into terms. ExtractTerms splits on the quote-space-quote sequence and restores
 * the quotes the split removed. Each single-quoted part then comes back whole, and any other text
 * breaks into word runs. ExtractPhraseTerms runs the inside of each double-quoted section through
 * ExtractTerms and keeps one word array per phrase, in the order found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welridex.SearchEngine
{
    public class se_SearchStringParser
    {
        public static String[] ExtractTerms(String strText)
        {
            List<string> results = new List<string>();
            // Splitting on the quote-space-quote sequence separates adjacent quoted parts, so "'a
            // b' 'c'" yields "'a b" and "c'".
            String[] strSplitted = Regex.Split(strText, "' '");
            if (strSplitted.Length > 1)
            {
                // The first piece regains its closing quote, the last its opening one and middle
                // pieces both, so the example becomes "'a b'" and "'c'".
                for (int i = 0; i < strSplitted.Length; i++)
                {
                    if (i == 0)
                    {
                        strSplitted[i] = strSplitted[i] + "'";
                    }
                    else if (i == strSplitted.Length - 1)
                    {
                        strSplitted[i] = "'" + strSplitted[i];
                    }
                    else
                    {
                        strSplitted[i] = "'" + strSplitted[i] + "'";
                    }
                }
            }
            foreach (String s in strSplitted)
            {
                if (!String.IsNullOrEmpty(s))
                {
                    if (s.StartsWith("'") && s.EndsWith("'"))
                    {
                        String strCheck = s.TrimStart('\'');
                        strCheck = s.TrimEnd('\'');
                        if (!String.IsNullOrEmpty(strCheck))
                        {
                            // Drops the outer quotes so the inside stays one term, spaces
                            // included.
                            results.Add(s.Substring(1, s.Length - 2));
                        }
                    }
                    else
                    {
                        // Unquoted text keeps only runs of two or more letters, digits or
                        // underscores, so "a to-do" gives to and do.
                        Regex searchTerm = new Regex(@"\w{2,}");
                        MatchCollection matches = searchTerm.Matches(s);
                        for (int i = 0; i < matches.Count; i++)
                        {
                            results.Add(matches[i].Value);
                        }
                    }
                }
            }
            return results.ToArray();
        }

        //words separated by blanks inside quotes treated as a phrase in sequence
        public static LinkedList<String[]> ExtractPhraseTerms(String strSearch)
        {
            LinkedList<String[]> result = new LinkedList<string[]>();
            // Each match is a double-quoted run with at least one non-quote character inside.
            Regex r = new Regex("\"[^\"]+\"");
            MatchCollection mCol = r.Matches(strSearch);
            foreach (Match m in mCol)
            {
                String strValue = m.Value;
                if (strValue.Length > 2)
                {
                    String[] strExtracted = ExtractTerms(strValue.Substring(1, strValue.Length - 2));
                    // Phrases that yield no terms, such as "a", are not added.
                    if (strExtracted.Length > 0)
                    {
                        result.AddLast(strExtracted);
                    }
                }
            }
            return result;
        }
    }

}
