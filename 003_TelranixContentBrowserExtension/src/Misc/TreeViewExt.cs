using System.Windows;
using System.Windows.Controls;

namespace Telranix.ContentBrowser.Extension.Misc
{
    /// <summary>
    ///     Extensions to the standard TreeView element
    /// </summary>
    public static class TreeViewExt
    {
        /// <summary>
        /// handledEventsToo is true so the handler still runs when a nested item has already marked
        /// Expanded as handled.
        /// </summary>
        public static void MakeSureOnlyOneExpanded(this TreeView tree)
        {
            // handle the "TreeViewItem.Expand" event globally for the TreeView element that contains all TreeViewItem instances
            tree.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(TVI_Expanded), true);
        }

        private static void TVI_Expanded(object sender, RoutedEventArgs e)
        {
            // The event bubbles to the tree, so the sender is the tree and the expanded item comes
            // from OriginalSource.
            var tvi = e.OriginalSource as TreeViewItem;

            // sibilings will be that tvi's parent items (TreeViewItem, TreeView, etc.) 
            var pitem = GetParent(tvi);
            ItemsControl itemWithoutChilds = tvi;

            // startit trying to iterate through all parents (if any) and collapse all but collapsed items
            while (pitem != null)
            {
                // process all child-bros (TreeViewItem) exept the one which has expanded
                foreach (var itemBro in pitem.Items)
                {
                    // Items without a generated container, such as never-shown ones, give null and
                    // are skipped.
                    var tviBro = pitem.ItemContainerGenerator.ContainerFromItem(itemBro) as ItemsControl;

                    if (tviBro != null && (tviBro != itemWithoutChilds))
                    {
                        CollapseTVIRecursivly(tviBro as TreeViewItem);
                    }

                }

                // Climb one level; the parent just processed becomes the branch to keep open.
                itemWithoutChilds = pitem;
                pitem = GetParent(itemWithoutChilds);
            }

            foreach (var item in tvi.Items)
            {
                var childTvi = tvi.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (childTvi != null)
                {
                    CollapseTVIRecursivly(childTvi);
                }
            }
        }

        public static ItemsControl GetParent(ItemsControl tvi)
        {
            return ItemsControl.ItemsControlFromItemContainer(tvi);
        }

        private static void CollapseTVIRecursivly(TreeViewItem tvi)
        {
            if (tvi == null)
            {
                return;
            }

            // Descendants are collapsed before the item itself.
            foreach (var item in tvi.Items)
            {
                var childTvi = tvi.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (childTvi != null)
                {
                    CollapseTVIRecursivly(childTvi);
                }
            }

            // ClearValue removes the local IsExpanded value rather than setting false, so the item
            // falls back to its style or default, and any binding set locally on the item is
            // removed too.
            tvi.ClearValue(TreeViewItem.IsExpandedProperty);
        }
    }
}
