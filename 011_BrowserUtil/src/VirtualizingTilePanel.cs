/*
 * Lays out equally sized tiles of an ItemsControl in a grid and creates containers only for the
 * tiles in view, acting as its own IScrollInfo. Horizontal orientation fills rows left to right
 * and wraps downward; vertical orientation fills columns top to bottom and wraps rightward.
 * MeasureOverride works out tiles per row or column, the spacing and the extent, derives the first
 * and last visible data indexes from the scroll offsets, realizes containers for that range and
 * removes the others except the WatchingItem. ArrangeOverride then places each realized child from
 * its data index. Every offset change invalidates measure, so the realized range follows the
 * scroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;

namespace BrowserUtil
{
    //
    // Assume all tile elements are of the same size and layout from first to last, so we can save time by
    // not going thru each of them for view area calculation.  This means we are able to go directly from
    // a given item index to its element.
    //
    
    public class VirtualizingTilePanel : VirtualizingPanel, IScrollInfo
    {
        private bool _canHorizontallyScroll;
        private bool _canVerticallyScroll;
        /// <summary>
        /// Extent and viewport are refreshed in MeasureOverride, and OnItemsChanged collapses the
        /// extent on a Reset.
        /// </summary>
        private double extentHeight;
        private double extentWidth;
        private double viewportHeight;
        private double viewportWidth;
        /// <summary>
        /// Scroll offsets in extent coordinates. The setters keep them between 0 and extent minus
        /// viewport.
        /// </summary>
        private double horizontalOffset;
        private double verticalOffset;

        public bool CanHorizontallyScroll
        {
            get
            {
                return _canHorizontallyScroll;
            }
            set
            {
                _canHorizontallyScroll = value;
            }
        }

        public bool CanVerticallyScroll
        {
            get
            {
                return _canVerticallyScroll;
            }
            set
            {
                _canVerticallyScroll = value;
            }
        }

        public double ExtentHeight
        {
            get
            {
                return extentHeight;
            }
        }

        public double ExtentWidth
        {
            get
            {
                return extentWidth;
            }
        }

        public double ViewportHeight
        {
            get
            {
                return viewportHeight;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return viewportWidth;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return horizontalOffset;
            }
        }

        public double VerticalOffset
        {
            get
            {
                return verticalOffset;
            }
        }

        public void SetHorizontalOffset(double offset)
        {
            // Offsets are clamped to 0..extent-viewport. With extent 1000 and viewport 300, an
            // offset of 800 becomes 700 and -50 becomes 0. An extent smaller than the viewport
            // pins the offset at 0.
            double maxOffset = Math.Max(0, extentWidth - viewportWidth);
            offset = Math.Max(0, Math.Min(offset, maxOffset));
            horizontalOffset = offset;            
            // The realized range depends on the offset, so measure must run again to create and
            // drop tiles.
            InvalidateMeasure();
        }

        public void SetVerticalOffset(double offset)
        {
            double maxOffset = Math.Max(0, extentHeight - viewportHeight);
            offset = Math.Max(0, Math.Min(offset, maxOffset));            
            verticalOffset = offset;   
            InvalidateMeasure();
        }

        private ScrollViewer _owner;
        public ScrollViewer ScrollOwner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }       
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            Rect rect = Rect.Empty;
            // Maps the matching child back to its data index through the generator and scrolls to
            // that item. A visual that is not a child gives Rect.Empty.
            UIElementCollection children = this.InternalChildren;
            for (int i = 0; i < children.Count; i++)
            {
                if (visual == children[i])
                {
                    IItemContainerGenerator generator = this.ItemContainerGenerator;
                    GeneratorPosition position = new GeneratorPosition(i, 0);
                    int itemIndex = generator.IndexFromGeneratorPosition(position);

                    rect = MakeVisible(itemIndex);
                    break;
                }
            }
            return rect;
        }

        public Rect MakeVisible(int index)
        {
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            int dataItemCount = itemsControl.Items.Count;
            if (index < 0 || index >= dataItemCount)
            {
                return Rect.Empty;
            }

            Rect result = Rect.Empty;
            // Splits the index row by row. In vertical orientation the two values swap meaning:
            // col is the place within a column and row is the column, which is why the arguments
            // are swapped further down.
            int col = index % CachedTileCountPerRowColumn;
            int row = index / CachedTileCountPerRowColumn;
            Rect rctViewArea = new Rect(horizontalOffset, verticalOffset, viewportWidth, viewportHeight);

            if (Orientation.Horizontal == Orientation)
            {
                result = InternalCalcItemRect(row, col);
                // Scrolls only when the tile is not fully inside the view, and only along the
                // scrolling axis.
                if (!rctViewArea.Contains(result))
                {
                    double center = result.Top + result.Height / 2;
                    // The tile goes to whichever edge its center is nearer. With viewport top 0
                    // and height 300, a tile at top 350 with height 100 has its center at 400,
                    // which is nearer the bottom. The offset becomes 450 - 300 = 150, and the tile
                    // ends flush with the bottom edge.
                    if (Math.Abs(center - rctViewArea.Top) > Math.Abs(center - rctViewArea.Bottom))
                    {
                        SetVerticalOffset(result.Bottom - viewportHeight);
                    }
                    else
                    {
                        SetVerticalOffset(result.Top);
                    }
                }
            }
            else
            {
                result = InternalCalcItemRect(col, row);
                if (!rctViewArea.Contains(result))
                {
                    double center = result.Left + result.Width / 2;
                    if (Math.Abs(center - rctViewArea.Left) > Math.Abs(center - rctViewArea.Right))
                    {
                        SetHorizontalOffset(result.Right - viewportWidth);
                    }
                    else
                    {
                        SetHorizontalOffset(result.Left);
                    }
                }
            }

            // The rect is in extent coordinates and is computed before any scrolling.
            return result;
        }

        //
        // Scroll one item either horizontal or vertical
        //     
        public void LineUp()
        {
            // A line step is a quarter of a tile and a wheel step half a tile. With ItemHeight
            // 100, LineUp moves 25 and MouseWheelUp moves 50.
            SetVerticalOffset(verticalOffset - ItemHeight / 4);
        }

        public void LineDown()
        {
            SetVerticalOffset(verticalOffset + ItemHeight / 4);
        }

        public void LineLeft()
        {            
            SetHorizontalOffset(horizontalOffset - ItemWidth / 4);
        }

        public void LineRight()
        {
            SetHorizontalOffset(horizontalOffset + ItemWidth / 4);
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(verticalOffset - ItemHeight / 2);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(verticalOffset + ItemHeight / 2);
        }

        public void MouseWheelLeft()
        {
            SetHorizontalOffset(horizontalOffset - ItemWidth / 2);
        }

        public void MouseWheelRight()
        {
            SetHorizontalOffset(horizontalOffset + ItemWidth / 2);
        }

        //
        // Jump one view area, horizontal or vertical
        //
        public void PageUp()
        {
            // Moves by a whole viewport. The setter clamps at both ends, so paging past the start
            // or end stops there.
            SetVerticalOffset(verticalOffset - viewportHeight);
        }

        public void PageDown()
        {
            SetVerticalOffset(verticalOffset + viewportHeight);
        }

        public void PageLeft()
        {
            SetHorizontalOffset(horizontalOffset - viewportWidth);
        }

        public void PageRight()
        {
            SetHorizontalOffset(horizontalOffset + viewportWidth);
        }

        //
        // Event scheme to be able to notify when item size has been changed
        //
        public event EventHandler ItemWidthChanged;

        /// <summary>
        /// Width and height default to 100, and AffectsMeasure reruns measure when they change.
        /// Only width has a change callback, so only width changes raise ItemWidthChanged.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof(double), typeof(VirtualizingTilePanel),
            new FrameworkPropertyMetadata(100.0d, FrameworkPropertyMetadataOptions.AffectsMeasure, OnItemWidthChanged));

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(VirtualizingTilePanel),
            new FrameworkPropertyMetadata(100.0d, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(VirtualizingTilePanel),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Names the object whose container is kept even when it is off screen. Setting it creates
        /// that container at once if it does not exist yet.
        /// </summary>
        public static readonly DependencyProperty WatchingItemProperty =
            DependencyProperty.Register("WatchingItem", typeof(object), typeof(VirtualizingTilePanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, WatchingItemPropertyChanged));

        static void OnItemWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingTilePanel vtp = d as VirtualizingTilePanel;
            if (null != vtp && null != vtp.ItemWidthChanged)
            {
                vtp.ItemWidthChanged(vtp, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Finds the new value in the owner's items by reference. If the item has no container, one
        /// is generated and inserted among the children in data order. A value that is not in the
        /// list is ignored.
        /// </summary>
        static void WatchingItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool foundTheItem = false;
            VirtualizingTilePanel vtp = d as VirtualizingTilePanel;
            ItemsControl ic = ItemsControl.GetItemsOwner(vtp);

            int originalIndex = 0;
            for (; originalIndex < ic.Items.Count; originalIndex++)
            {
                if (ic.Items[originalIndex] == e.NewValue)
                {
                    foundTheItem = true;
                    break;
                }
            }

            if (foundTheItem)
            {
                IItemContainerGenerator generator = vtp.ItemContainerGenerator; 
                GeneratorPosition position = generator.GeneratorPositionFromIndex(originalIndex);
                // A zero offset means the item already has a container. A nonzero offset counts
                // forward from the nearest realized item before it.
                if (0 != position.Offset)
                { // only take care of watching item which is not generated

                    UIElementCollection children = vtp.InternalChildren;
                    // A position with offset counts from the previous realized child, so the new
                    // child goes right after it among the children.
                    int index = position.Index + 1;

                    using (generator.StartAt(position, GeneratorDirection.Forward))
                    {
                        UIElement element = generator.GenerateNext() as UIElement;
                        // The new child is appended when its slot is past the end and inserted
                        // otherwise, which keeps the children in data order as MeasureOverride's
                        // position check expects.
                        if (index >= children.Count)
                        {
                            vtp.AddInternalChild(element);
                        }
                        else
                        {
                            vtp.InsertInternalChild(index, element);
                        }
                        // The container is prepared with its item only after it is attached as a
                        // child.
                        generator.PrepareItemContainer(element);
                    }
                }
            }
        }

        public double ItemWidth
        {
            get
            {
                return (Double)this.GetValue(VirtualizingTilePanel.ItemWidthProperty);
            }
            set
            {
                this.SetValue(VirtualizingTilePanel.ItemWidthProperty, value);
            }
        }

        public double ItemHeight
        {
            get
            {
                return (Double)this.GetValue(VirtualizingTilePanel.ItemHeightProperty);
            }
            set
            {
                this.SetValue(VirtualizingTilePanel.ItemHeightProperty, value);
            }
        }

        public Orientation Orientation
        {
            get
            {
                return (Orientation)this.GetValue(VirtualizingTilePanel.OrientationProperty);
            }
            set
            {
                this.SetValue(VirtualizingTilePanel.OrientationProperty, value);
            }
        }

        public object WatchingItem
        {
            get
            {
                return this.GetValue(VirtualizingTilePanel.WatchingItemProperty);
            }
            set
            {
                this.SetValue(VirtualizingTilePanel.WatchingItemProperty, value);
            }
        }

        /// <summary>
        /// Returns null when no range is cached (no tile visible, no measure yet or no items),
        /// otherwise the data indexes from first to last visible, both included.
        /// </summary>
        public int[] GetVisibleDataItems()
        {
            if (CachedFirstVisibleDataItem < 0 || CachedLastVisibleDataItem < CachedFirstVisibleDataItem)
            {
                return null;
            }

            // For example, first 8 and last 11 give [8, 9, 10, 11].
            int count = CachedLastVisibleDataItem - CachedFirstVisibleDataItem + 1;
            int[] result = new int[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = CachedFirstVisibleDataItem + i;
            }

            return result;
        }
        
        protected override Size MeasureOverride(Size availableSize)
        {            
            Size sizeLayout = Size.Empty;                        
            UIElementCollection children = this.InternalChildren;
            
            int dataItemCount = DataItemCount;
            // With no items, the panel defers to the base measure and leaves the extent, viewport
            // and cached range as they were.
            if (0 == dataItemCount)
            {
                sizeLayout = base.MeasureOverride(availableSize);
            }
            else
            {
                sizeLayout = InternalCalcRowColumnCount(availableSize);

                // The viewport is taken as the size the parent offers, and the extent as the full
                // grid size.
                this.viewportWidth = availableSize.Width;
                this.viewportHeight = availableSize.Height;
                this.extentWidth = sizeLayout.Width;
                this.extentHeight = sizeLayout.Height;

                // Tells the ScrollViewer to read the extent, viewport and offsets again so its
                // scrollbars match.
                if (null != ScrollOwner)
                {
                    ScrollOwner.InvalidateScrollInfo();
                }

                // This must come after the extent and viewport update, because the range is
                // derived from them and from the offsets.
                InternalCalcItemRangeFromVisibleArea(sizeLayout);

                int indexOnPanel, dataItemIndex;
                bool isNewlyRealized;
                UIElement svTile;
                
                if (-1 == CachedFirstVisibleDataItem || -1 == CachedLastVisibleDataItem)
                { // do not find any visible area, maybe viewport changed and no single item visible                    
                    Debug.WriteLine("No item is visible");

                    // MakeVisible(0) scrolls toward the first tile. Its offset setter invalidates
                    // measure, so a later pass realizes tiles.
                    MakeVisible(0);
                }
                else
                {
                    //
                    // Find the panel item for first visible item
                    //
                    IItemContainerGenerator generator = this.ItemContainerGenerator;
                    GeneratorPosition position = generator.GeneratorPositionFromIndex(CachedFirstVisibleDataItem);
                    // If the first item is realized, it sits at position.Index among the children;
                    // if not, its new container goes right after the nearest realized item before
                    // it. With nothing realized, the position is (-1, index + 1), which gives slot
                    // 0.
                    indexOnPanel = (0 == position.Offset) ? position.Index : position.Index + 1;

                    //
                    // Calculate or re-calculate the region of the item                    
                    //
                    using (generator.StartAt(position, GeneratorDirection.Forward, true))
                    {
                        // StartAt with allowStartAtRealizedItem set to true begins at the first
                        // visible item even when it already has a container. GenerateNext then
                        // returns existing containers too and flags only the new ones.
                        for (dataItemIndex = CachedFirstVisibleDataItem; dataItemIndex <= CachedLastVisibleDataItem;
                             dataItemIndex++, indexOnPanel++)
                        {
                            svTile = generator.GenerateNext(out isNewlyRealized) as UIElement;
                            if (isNewlyRealized)
                            {
                                // New containers are attached at the slot that keeps children in
                                // data order, and only then prepared.
                                if (indexOnPanel >= children.Count)
                                {
                                    this.AddInternalChild(svTile);
                                }
                                else
                                {
                                    // This should not happen in virtualizing panel
                                    this.InsertInternalChild(indexOnPanel, svTile);
                                }

                                generator.PrepareItemContainer(svTile);
                            }
                            else
                            {
                                // Tiles that were already realized are only checked through debug
                                // output; they are never moved.
                                if (children[indexOnPanel] != svTile)
                                {
                                    Debug.WriteLine("UIElement is in wrong position");
                                }
                            }                       
                        }
                    }
                }
                // Cleanup runs after realization, so children from the old range are dropped while
                // the new range stays. The watching item survives either way.
                InternalCleanUpItems();

                // set item layout size
                foreach (UIElement child in children)
                {
                    svTile = child;
                    // Every tile is measured at exactly ItemWidth x ItemHeight, whatever size its
                    // content asks for.
                    svTile.Measure(new Size(ItemWidth, ItemHeight));
                }
            }

            // Returns the full grid size, not the viewport.
            return sizeLayout;
        }
        
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElementCollection children = InternalChildren;
            if (children.Count > 0)
            {
                IItemContainerGenerator generator = this.ItemContainerGenerator;
                GeneratorPosition position = new GeneratorPosition();
                position.Offset = 0;
                int row, col;
                // Arrange covers every child, including a watching item outside the view, because
                // each one is placed from its own data index.
                for (int posIndex = 0; posIndex < children.Count; posIndex++)
                {
                    position.Index = posIndex;
                    // Child i is realized, so position (i, 0) maps it back to its data index.
                    int dataIndex = generator.IndexFromGeneratorPosition(position);

                    if (Orientation == Orientation.Horizontal)
                    {
                        // In horizontal orientation each row holds CachedTileCountPerRowColumn
                        // tiles. In vertical orientation each column does, so row and column swap.
                        row = dataIndex / CachedTileCountPerRowColumn;
                        col = dataIndex % CachedTileCountPerRowColumn;
                    }
                    else
                    {
                        col = dataIndex / CachedTileCountPerRowColumn;                    
                        row = dataIndex % CachedTileCountPerRowColumn;
                    }

                    Rect rectGenerated = InternalCalcItemRect(row, col);
                    // Shifts the tile from extent coordinates to the panel's own coordinates. This
                    // is how scrolling moves the tiles without moving the panel.
                    rectGenerated.Offset(-horizontalOffset, -verticalOffset);
                    
                    UIElement svTile = children[posIndex];
                    svTile.Arrange(rectGenerated);
                }
            }
            return base.ArrangeOverride(finalSize);
        }

        protected int DataItemCount
        {
            get
            {
                return ItemsControl.GetItemsOwner(this).Items.Count;
            }
        }

        /// <summary>
        /// Number of rows in horizontal orientation, or number of columns in vertical orientation.
        /// </summary>
        int _cachedRowColumnCount;
        protected int CachedRowColumnCount
        {
            get
            {
                return _cachedRowColumnCount;
            }
            set
            {
                _cachedRowColumnCount = value;
            }
        }

        /// <summary>
        /// Tiles per row in horizontal orientation, or per column in vertical. It is at least 1
        /// after any measure with items.
        /// </summary>
        int _cachedTileCountPerRowColumn;
        protected int CachedTileCountPerRowColumn
        {
            get
            {
                return _cachedTileCountPerRowColumn;
            }
            set
            {
                _cachedTileCountPerRowColumn = value;
            }
        }

        /// <summary>
        /// First and last both -1 means there is no visible range. Otherwise first and last form an
        /// inclusive range of data indexes.
        /// </summary>
        int _cachedFirstVisibleDataItem = -1;
        protected int CachedFirstVisibleDataItem
        {
            get
            {
                return _cachedFirstVisibleDataItem;
            }
            set
            {
                _cachedFirstVisibleDataItem = value;
            }
        }

        int _cachedLastVisibleDataItem = -1;
        protected int CachedLastVisibleDataItem
        {
            get
            {
                return _cachedLastVisibleDataItem;
            }
            set
            {
                _cachedLastVisibleDataItem = value;
            }
        }

        /// <summary>
        /// The gap left between tiles and at both edges. It is written only when the wrapping axis
        /// has a finite size and is used on both axes when placing tiles.
        /// </summary>
        double _cachedSpacing;
        protected double CachedSpacing
        {
            get
            {
                return _cachedSpacing;
            }
            set
            {
                _cachedSpacing = value;
            }
        }

        //
        // Calcuate how many rows and columns here
        // still return the layout size after each tile are place witout considering any overflow out of view area
        //
        protected Size InternalCalcRowColumnCount(Size sizeGiven)
        {
            // Callers need at least one item: with an infinite size, the tile count equals the
            // item count and is used as a divisor below.
            int dataItemCount = DataItemCount;
            Size sizeLayout = Size.Empty;

            int tileCountPerRowColumn;
            double spacing;
            switch (Orientation)
            {
                case Orientation.Vertical:
                    #region Vertial
                    spacing = 0;
                    if (double.IsInfinity(sizeGiven.Height))
                    {
                        tileCountPerRowColumn = dataItemCount;
                    }
                    else
                    {                        
                        // Mirrors the horizontal case: tiles per column come from the height, and
                        // columns grow to the right.
                        tileCountPerRowColumn = (int)(sizeGiven.Height / ItemHeight);
                        if (0 == tileCountPerRowColumn)
                        {
                            tileCountPerRowColumn = 1;
                        }
                        spacing = (sizeGiven.Height - tileCountPerRowColumn * ItemHeight) / (1 + tileCountPerRowColumn);
                        CachedSpacing = spacing;
                    }

                    int rm = dataItemCount % tileCountPerRowColumn;
                    int colCount = dataItemCount / tileCountPerRowColumn;
                    if (rm > 0)
                    {
                        colCount++;
                    }

                    CachedTileCountPerRowColumn = tileCountPerRowColumn;
                    CachedRowColumnCount = colCount;
                    sizeLayout = new Size(colCount * ItemWidth + spacing * (1 + colCount), sizeGiven.Height);                    
                    if (Double.IsInfinity(sizeGiven.Height))
                    {
                        sizeLayout = new Size(sizeLayout.Width, tileCountPerRowColumn * ItemHeight + spacing * (tileCountPerRowColumn - 1));
                    }
                    if (!double.IsInfinity(sizeGiven.Width))
                    {
                        sizeLayout = new Size(Math.Max(sizeLayout.Width, sizeGiven.Width), sizeLayout.Height);
                    }
                    break;
                #endregion

                case Orientation.Horizontal:
                default:
                    #region Horizontal
                    spacing = 0;
                    if (double.IsInfinity(sizeGiven.Width))
                    {
                        tileCountPerRowColumn = dataItemCount;
                    }
                    else
                    {
                        // As many whole tiles as fit, and at least 1 even when a single tile is
                        // wider than the space.
                        tileCountPerRowColumn = (int)(sizeGiven.Width / ItemWidth);
                        if (0 == tileCountPerRowColumn)
                        {
                            tileCountPerRowColumn = 1;
                        }
                        // The leftover space is split into count + 1 equal gaps. A width of 530
                        // with ItemWidth 100 gives 5 tiles and 30 / 6 = 5 between and around them.
                        spacing = (sizeGiven.Width - tileCountPerRowColumn * ItemWidth) / (1 + tileCountPerRowColumn);
                        CachedSpacing = spacing;
                    }

                    // Rows round up: 23 items at 5 per row make 4 full rows with 3 left over, so 5
                    // rows.
                    rm = dataItemCount % tileCountPerRowColumn;
                    int rowCount = dataItemCount / tileCountPerRowColumn;
                    if (rm > 0)
                    {
                        rowCount++;
                    }

                    CachedTileCountPerRowColumn = tileCountPerRowColumn;
                    CachedRowColumnCount = rowCount;
                    // The height counts a gap above, below and between rows: 5 rows give 5 * 100 +
                    // 6 * 5 = 530.
                    sizeLayout = new Size(sizeGiven.Width, rowCount * ItemHeight + spacing * (1 + rowCount));
                    if (double.IsInfinity(sizeGiven.Width))
                    {
                        // With no width limit, all items form a single row and the spacing is 0.
                        sizeLayout = new Size(tileCountPerRowColumn * ItemWidth + spacing * (tileCountPerRowColumn - 1), sizeLayout.Height);
                    }
                    if (!double.IsInfinity(sizeGiven.Height))
                    {
                        // The layout is never smaller than the given height, so a short grid still
                        // fills the panel.
                        sizeLayout = new Size(sizeLayout.Width, Math.Max(sizeLayout.Height, sizeGiven.Height));
                    }

                    break;
                #endregion
            }
            return sizeLayout;
        }

        /// <summary>
        /// Maps the view corners to grid cells to get the first and last visible data indexes, or
        /// -1 for both when the view misses the extent or there are no items.
        /// </summary>
        protected void InternalCalcItemRangeFromVisibleArea(Size sizeGiven)
        {
            Rect rctExtent = new Rect(new Point(0, 0), sizeGiven);
            Rect rctView = new Rect(
                        horizontalOffset,
                        verticalOffset,
                        viewportWidth, 
                        viewportHeight);

            // Intersect turns rctView into Rect.Empty when the view lies wholly outside the
            // extent.
            rctView.Intersect(rctExtent);
            if (rctView.IsEmpty || DataItemCount == 0)
            {
                CachedFirstVisibleDataItem = -1;
                CachedLastVisibleDataItem = -1;
                return;
            }
            
            // Caculate first visible                    
            int col = (int)(rctView.TopLeft.X / (ItemWidth + CachedSpacing));
            int row = (int)(rctView.TopLeft.Y / (ItemHeight + CachedSpacing));

            // Each cell covers one tile plus one gap. With tiles of 100 x 100, spacing 5, 5 per
            // row and the view's top-left at (0, 210), this gives column 0, row 2 and first index
            // 10.
            if (Orientation.Horizontal == Orientation)
            {
                CachedFirstVisibleDataItem = CachedTileCountPerRowColumn * row + col;
            }
            else
            {
                CachedFirstVisibleDataItem = CachedTileCountPerRowColumn * col + row;        
            }
            // Clamped into 0..count-1, because a corner past the last tile would point beyond the
            // items.
            CachedFirstVisibleDataItem = Math.Max(0, Math.Min(CachedFirstVisibleDataItem, DataItemCount - 1));

            // Calculate last visible data item
            col = (int)(rctView.BottomRight.X / (ItemWidth + CachedSpacing));
            row = (int)(rctView.BottomRight.Y / (ItemHeight + CachedSpacing));
            // Same mapping from the bottom-right corner. The corner (530, 510) gives column 5 and
            // row 4, so index 25, which clamps to 22 with 23 items.
            if (Orientation.Horizontal == Orientation)
            {
                CachedLastVisibleDataItem = CachedTileCountPerRowColumn * row + col;
            }
            else
            {
                CachedLastVisibleDataItem = CachedTileCountPerRowColumn * col + row;
            }
            CachedLastVisibleDataItem = Math.Max(0, Math.Min(CachedLastVisibleDataItem, DataItemCount - 1));
        }

        Rect InternalCalcItemRect(int row, int col)
        {
            // A tile starts at col * (ItemWidth + spacing) + spacing. Column 2 with width 100 and
            // spacing 5 starts at x = 215.
            Point topLeft = new Point(col * ItemWidth, row * ItemHeight);
            topLeft.Offset(CachedSpacing + CachedSpacing * col, CachedSpacing + CachedSpacing * row);
            return new Rect(topLeft.X, topLeft.Y, ItemWidth, ItemHeight);
        }
        
        //
        // Remove all items outside visible view. 
        // But the watching item will not be removed since it is outside visible surface most of the time.
        // 
        void InternalCleanUpItems()
        {
            ItemCollection items = ItemsControl.GetItemsOwner(this).Items;
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;                        
            // Walks from the end, so removing child i leaves the positions of the children still
            // to visit unchanged.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition position = new GeneratorPosition(i, 0);
                int originalIndex = generator.IndexFromGeneratorPosition(position);
                // != compares references, so only the exact watching object is kept.
                if (items[originalIndex] != WatchingItem)
                {
                    // all items outside visisble are removed.  
                    // the watching items will not be removed no matter it with in the view area or not
                    if (originalIndex < CachedFirstVisibleDataItem || originalIndex > CachedLastVisibleDataItem)
                    {
                        this.RemoveInternalChildRange(i, 1);
                        // Both the child and its generator container are removed, so a later
                        // scroll generates the tile again.
                        generator.Remove(position, 1);        
                    }                    
                }
            }     
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    // Drops the children of removed, replaced or moved items. An Add goes only to
                    // the base call.
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount); 
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // reset any residual view area, especially following item clear
                    extentHeight = viewportHeight;
                    extentWidth = viewportWidth;
                    SetHorizontalOffset(0);
                    SetVerticalOffset(0);
                    break;
            } 
            base.OnItemsChanged(sender, args);
        }
    }
}
