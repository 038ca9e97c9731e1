/*
 * Turns search text into terms. ExtractPhraseTerms finds each double-quoted phrase and passes its
 * inside to ExtractTerms. ExtractTerms keeps each single-quoted run as one whole term and
 * otherwise pulls out words of two or more word characters. The resulting phrase arrays feed the
 * ordered-position check in se_SearchResult.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Welridex.SearchEngine
{
    public class se_SearchStringParser
    {
        public static string[] ExtractTerms(string strText)
        {
            List<string> arrayTerms = new List<string>();

            // We have to do a bit of a hack here because the Split([delim]) did not work right for 'term'.
            // This will essentially render all terms into separate words, which need to be recombined back again.
            string[] arrayPossibleTerms = Regex.Split(strText, @"' '");
            // Splitting on the three-character sequence quote-space-quote strips the quotes on
            // either side of each split point, and this loop puts them back. Example: 'red car'
            // 'blue' splits into 'red car and blue', which become 'red car' and 'blue'.
            if( arrayPossibleTerms.Length > 1 )
            {
                for( int i=0; i<arrayPossibleTerms.Length; i++ )
                {
                    if( i == 0 )
                        arrayPossibleTerms[i] = arrayPossibleTerms[i] + "'";
                    else if( i == arrayPossibleTerms.Length-1 )
                        arrayPossibleTerms[i] = "'" + arrayPossibleTerms[i];
                    else
                        arrayPossibleTerms[i] = "'" + arrayPossibleTerms[i] + "'";
                }
            }
                
            foreach( string strPossibleTerm in arrayPossibleTerms)
            {
                if( String.IsNullOrEmpty(strPossibleTerm) )
                    continue;

                // Check if the current text is bounded by quotes
                if (strPossibleTerm.StartsWith("'") && strPossibleTerm.EndsWith("'"))
                {
                    string strTest = strPossibleTerm.TrimStart('\'');
                    strTest = strPossibleTerm.TrimEnd('\'');
                    if (String.IsNullOrEmpty(strTest))
                        continue;

                    // Removes only the outer quotes, so a quoted run such as red car stays one
                    // term, space included.
                    arrayTerms.Add(strPossibleTerm.Substring(1, strPossibleTerm.Length - 2));
                }
                else
                {
                    // This is a bit hackish, but it gets the items out.
                    Regex wordSearch = new Regex(@"\w{2,}");
                    MatchCollection wordMatches = wordSearch.Matches(strPossibleTerm);
                    for (int i = 0; i < wordMatches.Count; ++i)
                    {
                        arrayTerms.Add(wordMatches[i].Value);
                    }
                }
            }

            return arrayTerms.ToArray();
        }

        public static LinkedList<string[]> ExtractPhraseTerms(string strSearch)
        {
            LinkedList<string[]> linkedPhraseTerms = new LinkedList<string[]>();

            Regex phraseSearch = new Regex( "\"[^\"]+\"" );
            MatchCollection phraseMatches = phraseSearch.Matches(strSearch);
            foreach( Match match in phraseMatches)
            {
                string strMatch = match.Value;
                if (strMatch.Length <= 2)
                    continue;

                string[] arrayTerms = ExtractTerms(strMatch.Substring(1, strMatch.Length - 2));
                // Phrases that produce no terms are left out, so TrimToPhrase never receives an
                // empty array from here.
                if( arrayTerms.Length > 0 )
                {
                    linkedPhraseTerms.AddLast( arrayTerms );
                }
            }

            return linkedPhraseTerms;
        }

    }
}
