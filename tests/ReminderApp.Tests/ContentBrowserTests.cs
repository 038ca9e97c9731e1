/*
 * Exercises the content browser against files built in a per-test temp folder. Quote categories
 * are read from a folder plus a library file with a keyword index, and library categories from a
 * content tree XML. The operation processor's priority queue is also covered. The quote library is
 * written with ImageLibraryTests.WriteLibrary and ImageLibraryTests.Zlib, so its byte layout is
 * the one that helper writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ContentBroswer.Core;
using ESDImageProcessor;
using Telranix.ContentBrowser.Extension.LibraryItems;
using Telranix.ContentBrowser.Extension.QuoteItems;
using Welridex.SearchEngine;
using Xunit;

namespace ReminderApp.Tests
{
    public class ContentBrowserTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the fresh GUID gives every test its own
        /// folder.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "browse-" + Guid.NewGuid());

        [Fact]
        public void QuoteCategoriesListQuotesAndFindThemByKeyword()
        {
            Directory.CreateDirectory(Path.Combine(root, "Love"));
            // UTF-16 bytes of a text holding a backslash followed by 011; the assert below expects
            // the quote reader to split the text there into two sections.
            byte[] smile = Encoding.Unicode.GetBytes("Keep smiling\\011and laugh");
            // Quote 1 is stored as is (ORG) with an empty thumbnail. Quote 2 is zlib-packed and
            // carries its unpacked byte count, so the reader must inflate it.
            ImageLibraryTests.WriteLibrary(Path.Combine(root, "Friends.qax"),
                Tuple.Create("1", new byte[0], Encoding.Unicode.GetBytes("A friend in need"), ImageMode.ORG, 0),
                Tuple.Create("2", new byte[0], ImageLibraryTests.Zlib(smile), ImageMode.ZLIB, smile.Length));
            // Ids 1 and 2 match the quotes' 1-based table indexes. The index is saved as
            // Friends_index.dat beside Friends.qax, the name the category is expected to look for.
            se_SearchIndex<se_SearchItemIntId> index = new se_SearchIndex<se_SearchItemIntId>();
            index.Add(new se_SearchItemIntId(1), new[] { "friend", "need" });
            index.Add(new se_SearchItemIntId(2), new[] { "smile", "laugh" });
            index.Save(Path.Combine(root, "Friends_index.dat"));

            QuoteCategoryItem quotes = new QuoteCategoryItem { Path = root };
            // Folder categories are expected to come before library-file categories: Love first,
            // then Friends.
            Assert.Equal(new[] { "Love", "Friends" }, quotes.CategoryChildren.Select(c => c.Name));
            CategoryItem friends = quotes.CategoryChildren[1];
            // Each content child is named quote_ followed by its table index.
            Assert.Equal(new[] { "quote_1", "quote_2" }, friends.ContentChildren.Select(c => c.Name));
            Assert.Equal(new[] { "Keep smiling", "and laugh" }, ((QuoteItem)friends.ContentChildren[1]).Sections);

            // The match ignores case: "Smile" finds keyword "smile". A keyword of only spaces
            // gives an empty result rather than every quote.
            friends.SearchKeyword = "Smile";
            Assert.Equal(new[] { "quote_2" }, friends.SearchResult.Select(c => c.Name));
            friends.SearchKeyword = "  ";
            Assert.Empty(friends.SearchResult);
        }

        [Fact]
        public void LibraryTreeGivesEachCategoryItsOwnChildren()
        {
            Directory.CreateDirectory(root);
            string xml = Path.Combine(root, "ContentTree.xml");
            File.WriteAllText(xml, "<tree><cat name='Home'><cat name='Roses' path='Roses'/>" +
                "<cat name='Birds' path='Birds'><cat name='Owls' path='Owls'/></cat><cat name='Cats' path='Cats'/></cat></tree>");
            LibraryCategoryItem home = new LibraryCategoryItem();
            home.LoadContentTree(xml);

            // Children come back sorted by name: the XML order Roses, Birds, Cats becomes Birds,
            // Cats, Roses. Only Birds has a nested category.
            Assert.Equal(new[] { "Birds", "Cats", "Roses" }, home.CategoryChildren.Select(c => c.Name));
            Assert.Equal(new[] { "Owls" }, home.CategoryChildren[0].CategoryChildren.Select(c => c.Name));
            Assert.Empty(home.CategoryChildren[1].CategoryChildren);
            // A category that never loaded a tree has an empty child list, not null.
            Assert.Empty(new LibraryCategoryItem().CategoryChildren);
        }

        [Fact]
        public void ProcessorRunsOperationsByPriorityAndSkipsAborted()
        {
            OperationProcessor processor = new OperationProcessor();
            ManualResetEvent gate = new ManualResetEvent(false);
            List<int> ran = new List<int>();
            // This first operation blocks on the gate and keeps the worker busy. The sleep lets
            // the worker take it, so the later operations all wait in the queue and get ordered by
            // priority.
            processor.EnqueueOperation(new Operation(o => gate.WaitOne(), null, 0));
            Thread.Sleep(100);
            // Each operation's argument and priority are both p, so ran records the order in which
            // priorities ran.
            Operation[] ops = new[] { 1, 5, 3, 4 }.Select(p => new Operation(o => ran.Add((int)o), p, p)).ToArray();
            foreach (Operation op in ops)
                processor.EnqueueOperation(op);
            // Aborting the priority-4 operation after it is queued, but before it can run, makes
            // the processor skip it.
            ops[3].Status = Operation.OperationStatus.Aborted;
            // Priority 2 falls between 3 and 1. Its exception must mark it Aborted without
            // stopping the queue, since priority 1 still runs after it.
            Operation failing = new Operation(o => { throw new IOException(); }, null, 2);
            processor.EnqueueOperation(failing);
            gate.Set();
            // The asserts right after Terminate rely on it letting the queued operations finish
            // first.
            processor.Terminate();
            // Highest priority runs first. 4 was skipped and 2 threw, leaving 5, 3, 1.
            Assert.Equal(new[] { 5, 3, 1 }, ran);
            Assert.Equal(Operation.OperationStatus.Completed, ops[0].Status);
            Assert.Equal(Operation.OperationStatus.Aborted, ops[3].Status);
            Assert.Equal(Operation.OperationStatus.Aborted, failing.Status);

            // After Terminate a newly queued operation is never started, so it stays Created.
            Operation late = new Operation(o => ran.Add(9), null, 9);
            processor.EnqueueOperation(late);
            Assert.Equal(Operation.OperationStatus.Created, late.Status);
        }
    }
}
