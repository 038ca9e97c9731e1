/*
 * Checks se_SearchIndex, which maps keywords to items with int or string ids, through each of its
 * query styles. A search string needs every word to match by prefix and each quoted phrase to
 * appear in order; a search expression lets OR join neighbouring terms. Other tests cover term
 * lists, numeric substring matching, removing and clearing items, and ranking keywords by item
 * count. The rest cover saving and reloading, the parser that splits search strings, and combining
 * and trimming se_SearchResult sets. Most tests share the three-item index from NewIndex.
 */
using System;
using System.IO;
using System.Linq;
using Welridex.SearchEngine;
using Xunit;

namespace ReminderApp.Tests
{
    public class SearchEngineTests
    {
        /// <summary>
        /// Dog and red appear in both orders, next to each other in item 1 and split by dog in item
        /// 3, so phrase and order checks can tell items apart.
        /// </summary>
        static se_SearchIndex<se_SearchItemIntId> NewIndex()
        {
            var index = new se_SearchIndex<se_SearchItemIntId>();
            index.Add(new se_SearchItemIntId(1), "the big red dog".Split(' '));
            index.Add(new se_SearchItemIntId(2), "red car and blue cart".Split(' '));
            index.Add(new se_SearchItemIntId(3), "blue dog red".Split(' '));
            return index;
        }

        /// <summary>
        /// Sorted, so assertions do not depend on the order results come back in.
        /// </summary>
        static int[] Ids(se_SearchResult<se_SearchItemIntId> result)
        {
            return result.Select(id => id.Id).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void SearchStringMatchesAllWordsByPrefixAndQuotedPhrasesInOrder()
        {
            var index = NewIndex();
            // Every word must be present, in any order: items 1 and 3. CAR finds car in item 2
            // whatever the case, and the quoted phrase needs red directly before dog, which only
            // item 1 has.
            Assert.Equal(new[] { 1, 3 }, Ids(index.QueryItemsMatchingSearchString("dog red")));
            Assert.Equal(new[] { 2 }, Ids(index.QueryItemsMatchingSearchString("CAR")));
            Assert.Equal(new[] { 1 }, Ids(index.QueryItemsMatchingSearchString("\"red dog\"")));
            Assert.Empty(index.QueryItemsMatchingSearchString("cat"));
        }

        [Fact]
        public void SearchExpressionOrBindsNeighbouringTerms()
        {
            var index = NewIndex();
            // A lowercase or also acts as OR: big gives item 1 and blue gives items 2 and 3.
            Assert.Equal(new[] { 1, 2, 3 }, Ids(index.QueryItemsBySearchExpression("big or blue")));
            // red AND (dog OR car): items 1, 2 and 3
            Assert.Equal(new[] { 1, 2, 3 }, Ids(index.QueryItemsBySearchExpression("red dog OR car")));
            // big AND (red OR blue) AND dog: item 1 only
            Assert.Equal(new[] { 1 }, Ids(index.QueryItemsBySearchExpression("big red OR blue dog")));
            // Either phrase may match: "red dog" gives item 1 and "dog blue" gives none, because
            // item 3 has blue before dog.
            Assert.Equal(new[] { 1 }, Ids(index.QueryItemsBySearchExpression("\"red dog\" OR \"dog blue\"")));
            // Whitespace alone gives null, not an empty result.
            Assert.Null(index.QueryItemsBySearchExpression("   "));
            // Inside quotes, or is a phrase word rather than an operator, and no item holds that
            // phrase.
            Assert.Empty(index.QueryItemsBySearchExpression("\"dog or car\""));
        }

        /// <summary>
        /// Derives from the index so that FindKeywords can be called from inside the type.
        /// </summary>
        class KeywordProbe : se_SearchIndex<se_SearchItemIntId>
        {
            public int KeywordCount(params string[] terms) { return FindKeywords(terms).Count; }
        }

        [Fact]
        public void TermsSharingAKeywordFindItOnce()
        {
            KeywordProbe index = new KeywordProbe();
            index.Add(new se_SearchItemIntId(1), new[] { "cart" });
            // Car matches cart by prefix and cart matches itself, yet the one keyword is counted
            // once.
            Assert.Equal(1, index.KeywordCount("car", "cart"));
        }

        [Fact]
        public void TermsAreIntersectedAndEmptyTermsSkipped()
        {
            var index = NewIndex();
            // The empty term is skipped rather than matching nothing, so the result is the items
            // that hold both blue and red.
            Assert.Equal(new[] { 2, 3 }, Ids(index.QueryItemsContainingTerms(new[] { "", "blue", "red" })));
            // Big is only in item 1 and cart only in item 2, so the intersection is empty, as it
            // is with no terms at all.
            Assert.Empty(index.QueryItemsContainingTerms(new[] { "big", "cart" }));
            Assert.Empty(index.QueryItemsContainingTerms(new string[0]));
        }

        [Fact]
        public void NumericTermAlsoMatchesInsideKeywords()
        {
            var index = new se_SearchIndex<se_SearchItemIntId>();
            index.Add(new se_SearchItemIntId(1), new[] { "120" });
            index.Add(new se_SearchItemIntId(2), new[] { "3120" });
            index.Add(new se_SearchItemIntId(3), new[] { "abc" });
            // 12 matches 120 at its start and 3120 inside it, but not abc.
            Assert.Equal(new[] { 1, 2 }, Ids(index.QueryItemsContainingTerm("12")));
        }

        [Fact]
        public void RemoveAndClearDropItemsAndEmptyKeywords()
        {
            var index = new se_SearchIndex<se_SearchItemStringId>();
            index.Add(new se_SearchItemStringId("Doc"), new[] { "alpha", "beta" });
            index.Add(new se_SearchItemStringId("other"), new[] { "beta" });
            // Ids compare without regard to case, so removing DOC removes Doc, and alpha, held by
            // no other item, is dropped as a keyword.
            index.Remove(new se_SearchItemStringId("DOC"));
            Assert.Empty(index.QueryItemsMatchingSearchString("alpha"));
            Assert.Equal(new[] { "beta" }, index.Select(k => k.Keyword));
            index.Clear();
            Assert.Empty(index);
        }

        [Fact]
        public void MostCommonKeywordsComeByItemCount()
        {
            var index = NewIndex();
            // Red, in all three items, leads. Asking for 50 returns only the 8 distinct keywords,
            // and a count of 0 is out of range.
            Assert.Equal(new[] { "red", "blue" }, index.GetMostCommonKeywords(2));
            Assert.Equal(8, index.GetMostCommonKeywords(50).Length);
            Assert.Throws<ArgumentOutOfRangeException>(() => index.GetMostCommonKeywords(0));
        }

        [Fact]
        public void SavedIndexLoadsFromFileAndBytesWithSameResults()
        {
            string file = Path.GetTempFileName();
            NewIndex().Save(file);
            var fromFile = new se_SearchIndex<se_SearchItemIntId>();
            fromFile.Load(file);
            var fromBytes = new se_SearchIndex<se_SearchItemIntId>();
            fromBytes.LoadBinary(File.ReadAllBytes(file));
            foreach (var index in new[] { fromFile, fromBytes })
            {
                Assert.Equal(new[] { 1 }, Ids(index.QueryItemsMatchingSearchString("\"red dog\"")));
                Assert.Equal(new[] { 2, 3 }, Ids(index.QueryItemsMatchingSearchString("blue")));
            }

            // Content that is not an index leaves both indexes empty after loading, with no
            // exception.
            File.WriteAllText(file, "not an index");
            fromFile.Load(file);
            Assert.Empty(fromFile);
            fromBytes.LoadBinary(new byte[] { 1, 2, 3 });
            Assert.Empty(fromBytes);
        }

        [Fact]
        public void ParserSplitsWordsQuotedTermsAndPhrases()
        {
            // The hyphen splits words and the single letter a is dropped, while single quotes keep
            // a and b together as one term.
            Assert.Equal(new[] { "to", "do", "list" }, se_SearchStringParser.ExtractTerms("a to-do list"));
            Assert.Equal(new[] { "a b", "c" }, se_SearchStringParser.ExtractTerms("'a b' 'c'"));
            // Only quoted text is returned, as word arrays; the quoted single letter a gives no
            // phrase, while dog does.
            var phrases = se_SearchStringParser.ExtractPhraseTerms("x \"big red\" y \"a\" \"dog\"").ToList();
            Assert.Equal(2, phrases.Count);
            Assert.Equal(new[] { "big", "red" }, phrases[0]);
            Assert.Equal(new[] { "dog" }, phrases[1]);
        }

        [Fact]
        public void ResultSetsCombineAndTrimToOrderedTerms()
        {
            var index = NewIndex();
            var red = index.QueryItemsContainingTerm("red");
            var blue = index.QueryItemsContainingTerm("blue");
            Assert.Equal(new[] { 1, 2, 3 }, Ids(se_SearchResult<se_SearchItemIntId>.Union(red, blue)));
            var both = se_SearchResult<se_SearchItemIntId>.Intersect(red, blue);
            Assert.Equal(new[] { 2, 3 }, Ids(both));

            // Items survive only where the terms appear next to each other in the given order.
            // Item 3 has dog between blue and red, and item 2 has red before blue, so neither is
            // kept.
            both.TrimToOrderedTerms(new[] { "blue", "red" });
            Assert.Empty(both);
            var redDog = se_SearchResult<se_SearchItemIntId>.Intersect(red, index.QueryItemsContainingTerm("dog"));
            // Item 3 has dog directly before red and is kept, while item 1 has them the other way
            // round.
            redDog.TrimToOrderedTerms(new[] { "dog", "red" });
            Assert.Equal(new[] { 3 }, Ids(redDog));
            // TrimToPhrase takes a quoted string; no item holds cat, so nothing remains.
            redDog.TrimToPhrase("\"cat\"");
            Assert.Empty(redDog);
        }
    }
}
