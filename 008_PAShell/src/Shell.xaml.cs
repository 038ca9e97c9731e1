/*
 * Code-behind for the main WPF shell window. Menu toggles show or hide floating panes, and the
 * color window kept in m_colorWin is reused rather than recreated. Selection events from the
 * active view all call UpdateToolbar, which maps the current selection to a toolbar type and a
 * property object and hands both to SwitchToolbar. Other handlers push zoom text into its binding,
 * step the zoom slider, open modal analysis and batch dialogs, and give the two banners hover
 * feedback and a click that launches a link.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PAShell
{
    public partial class Shell : Window, MonetFramework.IViewEventConsumer
    {
        #region Public Method
        #region Decorations

        /// <summary>
        /// Start and end colors of the workspace gradient, as static readonly values so other code
        /// can read them without a Shell instance.
        /// </summary>
        public static readonly Color WorkspaceGradientStartColor = Color.FromRgb(242, 251, 255);
        public static readonly Color WorkspaceGradientEndColor = Color.FromRgb(132,200,211);

        #endregion
        #endregion

        /// <summary>
        /// Read once when the Shell type initializes, so it keeps the same value for the life of
        /// the process.
        /// </summary>
        public static readonly String Configuration = PAShell.PASystem.ConfigReader.AssemblyConfiguration;

        #region Version Management
        //these static variables are used to check if the ESD contents are up to date.
        public static bool ESDVersion = false;
        /// <summary>
        /// Each Update flag is paired with a SyncFinished flag. All of them are public, static and
        /// mutable, so they are shared process-wide and any code may set them.
        /// </summary>
        public static bool contentUpdate = false;
        public static bool contentSyncFinished = false;
        public static bool layoutUpdate = false;
        public static bool layoutSyncFinished = false;
        public static bool graphicUpdate = false;
        public static bool graphicSyncFinished = false;
        public static bool bonusGraphicsUpdate = false;
        public static bool bonusGraphicsSyncFinished = false;
        #endregion
        #region menu handler

        /// <summary>
        /// Positions the window only before its first load, so later calls keep wherever the user
        /// moved it. Example: Left 100 and Width 1200 with a 300-wide color window gives Left 1000,
        /// which right-aligns it with the shell; its top sits 500 below the shell's top. The panel
        /// type is set before Show so the requested panel appears.
        /// </summary>
        internal void ShowColorWindow(Control.ColorUI.ColorPanelType colorPanelType)
        {
            if (!m_colorWin.IsLoaded)
            {
                m_colorWin.Left = this.Left + this.Width - m_colorWin.Width;
                m_colorWin.Top = this.Top + 500;
            }

            m_colorWin.ColorPanelType = colorPanelType;
            m_colorWin.Show();
        }
        #region Component Toolbar
        void OnShowInsertToolbar(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (null == mi) return;
        }
        #endregion

        #region Color Picker
        /// <summary>
        /// Uses Hide rather than Close because a closed WPF window cannot be shown again, and
        /// m_colorWin is reused. Focus after Show brings the window forward.
        /// </summary>
        void OnShowColorPicker(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (null == mi) return;

            if (mi.IsChecked)
            {
                m_colorWin.Show();
                m_colorWin.Focus();
            }
            else
                m_colorWin.Hide();
        }

        /// <summary>
        /// Forwards the item's checked state to ShowInsertItemPane; a sender that is not a MenuItem
        /// is ignored.
        /// </summary>
        void OnShowInsertItemPanel(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (null == mi) return;

            if (mi.IsChecked)
            {
                ShowInsertItemPane(true);
            }
            else
                ShowInsertItemPane(false);

        }

        /// <summary>
        /// Same pattern as the item panel, driving ShowInsertPhotoFramePane.
        /// </summary>
        void OnShowInsertPhotoFramePanel(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (null == mi) return;

            if (mi.IsChecked)
            {
                ShowInsertPhotoFramePane(true);
            }
            else
                ShowInsertPhotoFramePane(false);

        }

        /// <summary>
        /// Same pattern, driving ShowInsertShapePane.
        /// </summary>
        void OnShowInsertShapePanel(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (null == mi) return;

            if (mi.IsChecked)
            {
                ShowInsertShapePane(true);
            }
            else
                ShowInsertShapePane(false);
        }

        #endregion

        #region Toolbar

        /// <summary>
        /// With no active view, only the layer popup is hidden and the method returns before
        /// SwitchToolbar, so the current toolbar is left as it is.
        /// </summary>
        public void UpdateToolbar()
        {
            if (ActiveView == null)
            {
                if (layerPopupControl != null)
                {
                    layerPopupControl.VisualStatus = System.Windows.Visibility.Collapsed;
                    layerPopupControl.Visibility = System.Windows.Visibility.Collapsed;
                }
                return;
            }

            if (layerPopupControl != null)
            {
                layerPopupControl.VisualStatus = System.Windows.Visibility.Visible;
                layerPopupControl.Visibility = System.Windows.Visibility.Visible;
            }

            var sels = ActiveView.GetSelection();

            Toolbar.EditToolbar toolbar = null;
            MonetData.ObjectProperty.Base.ObjectPropertyBase ob = null;
            // An empty selection ends with SwitchToolbar(null, null).
            if (sels.Count == 0)
            {
                toolbar = null;
            }
            else if (sels.Count == 1)
            {
                // For one selected object, the property comes from the controller's selection
                // rather than from a lookup by ID.
                ob = ActiveView.ObjectController.GetSelectionProperty() as MonetData.ObjectProperty.Base.ObjectPropertyBase;
                switch (sels[0].Type)
                {
                    case MonetData.Enum.SelectionType.BODY_TEXT:
                        toolbar = GetToolbar(typeof(Toolbar.BodyTextPopupControl));
                        break;
                    case MonetData.Enum.SelectionType.PHOTOFRAME:
                        toolbar = GetToolbar(typeof(Toolbar.PhotoFrameEditPopupControl));
                        break;
                    case MonetData.Enum.SelectionType.SHAPE:
                        toolbar = GetToolbar(typeof(Toolbar.ShapeEditPopupControl));
                        break;
                    case MonetData.Enum.SelectionType.TITLE_TEXT:
                        toolbar = GetToolbar(typeof(Toolbar.TitleTextEditPopupControl));
                        break;
                    case MonetData.Enum.SelectionType.CALENDAR:
                        toolbar = GetToolbar(typeof(Toolbar.CalendarPopupControl));
                        break;
                    // These four selection types share the photo toolbar.
                    case MonetData.Enum.SelectionType.IMAGE:
                    case MonetData.Enum.SelectionType.VECTOR:
                    case MonetData.Enum.SelectionType.FOLIO:
                    case MonetData.Enum.SelectionType.COLLAGE:
                        toolbar = GetToolbar(typeof(Toolbar.PhotoPopupControl));
                        break;
                    default:
                        toolbar = GetToolbar(typeof(Toolbar.ObjectPopupControl));
                        break;
                }

            }
            else
            {
                // Checks whether every selected object has the first one's type, stopping at the
                // first mismatch.
                var selType = sels[0].Type;
                bool same = true;
                foreach (var o in sels)
                {
                    if (o.Type != selType)
                    {
                        same = false;
                        break;
                    }
                }
                // A mixed selection gets the generic object toolbar, and ob stays null.
                if (!same)
                {
                    toolbar = GetToolbar(typeof(Toolbar.ObjectPopupControl));
                }
                else
                {
                    // A uniform selection shows the first object's properties. Only body text,
                    // shape and title text get their own toolbar here, so two photo frames get
                    // ObjectPopupControl while a single photo frame gets the photo frame toolbar.
                    ob = ActiveView.GetObjectProp(sels[0].ID) as MonetData.ObjectProperty.Base.ObjectPropertyBase;
                    switch (selType)
                    {
                        case MonetData.Enum.SelectionType.BODY_TEXT:
                            toolbar = GetToolbar(typeof(Toolbar.BodyTextPopupControl));
                            break;
                        case MonetData.Enum.SelectionType.SHAPE:
                            toolbar = GetToolbar(typeof(Toolbar.ShapeEditPopupControl));
                            break;
                        case MonetData.Enum.SelectionType.TITLE_TEXT:
                            toolbar = GetToolbar(typeof(Toolbar.TitleTextEditPopupControl));
                            break;
                        default:
                            toolbar = GetToolbar(typeof(Toolbar.ObjectPopupControl));
                            break;
                    }
                }
            }
            // Both arguments may be null, for example when the selection is empty or mixed.
            SwitchToolbar(toolbar, ob);
        }

        /// <summary>
        /// Re-binds the current toolbar to a fresh selection property, but only when exactly one
        /// object is selected. The assignment runs inside an AutoPauseCommand scope, whose Dispose
        /// runs even if the assignment throws.
        /// </summary>
        public void UpdateToolbarDataContext()
        {
            if (IsViewAvailable)
            {
                var sels = ActiveView.GetSelection();
                if (sels.Count == 1 && currentToolbar != null)
                {
                    using (new Commands.AutoPauseCommand())
                    {
                        currentToolbar.DataContext = ActiveView.ObjectController.GetSelectionProperty();
                    }
                }

            }

        }

        /// <summary>
        /// All three selection handlers rebuild the toolbar from the view's current selection. The
        /// prop argument of view_ObjectSelected is not used.
        /// </summary>
        void view_ObjectSelectionCleared()
        {
            UpdateToolbar();
        }

        void view_MultiObjectSelected()
        {
            UpdateToolbar();
        }

        void view_ObjectSelected(MonetData.ObjectProperty.Base.ObjectPropertyBase prop)
        {
            UpdateToolbar();
        }

        #endregion

        #region Zoom and events
        /// <summary>
        /// Null or hidden windows are skipped. A visible one has its current Left and Top passed
        /// back through ForceInOwner.
        /// </summary>
        void ForceConfinedWindow(Helper.ConfinedWindow wnd)
        {

            if (wnd != null && wnd.IsVisible)
            {
                wnd.ForceInOwner(wnd.Left, wnd.Top);
            }
        }

        /// <summary>
        /// Setting Owner keeps the modal dialog above the shell. ShowDialog blocks until the dialog
        /// closes.
        /// </summary>
        private void StartTemplateAnalyser(object sender, RoutedEventArgs e)
        {
            Feature.Analyse.TemplateAnalyserWindow analyser = new Feature.Analyse.TemplateAnalyserWindow();
            analyser.Owner = this;
            analyser.ShowDialog();
        }

        private void StarImportPaperStockInfo(object sender, RoutedEventArgs e)
        {
            Feature.Analyse.PaperStockInfoAnalyser analyser = new Feature.Analyse.PaperStockInfoAnalyser();
            analyser.Owner = this;
            analyser.ShowDialog();
        }

        /// <summary>
        /// The TextBox Text binding normally updates on lost focus, so Enter pushes the value at
        /// once. Handled stops further processing of the key.
        /// </summary>
        private void edtZoom_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                edtZoom.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hovering focuses the box and selects its text, so typing replaces the zoom value.
        /// </summary>
        private void edtZoom_MouseEnter(object sender, MouseEventArgs e)
        {
            Keyboard.Focus(edtZoom);
            edtZoom.SelectAll();
        }

        /// <summary>
        /// The Slider clamps Value to its Minimum and Maximum. Example: 100 plus a SmallChange of
        /// 10 gives 110 if it is within range.
        /// </summary>
        private void IncZoom_Clicked(object sender, RoutedEventArgs e)
        {
            this.ZoomSlider.Value += this.ZoomSlider.SmallChange;
        }

        private void DecZoom_Clicked(object sender, RoutedEventArgs e)
        {
            this.ZoomSlider.Value -= this.ZoomSlider.SmallChange;
        }

        #endregion

        /// <summary>
        /// Both batch resaves are started through static Proceed calls on their classes.
        /// </summary>
        private void StarBatchResave(object sender, RoutedEventArgs e)
        {
            PAShell.Windows.BatchResaver.Proceed();
        }
        private void StarBatchResaveCalendar(object sender, RoutedEventArgs e)
        {
            PAShell.Feature.Batch.BatchResaveCalendars.Proceed();
        }

        /// <summary>
        /// Modal; the call blocks until the dialog closes.
        /// </summary>
        private void SetTemplateRange(object sender, RoutedEventArgs e)
        {
            PAShell.Feature.Analyse.TemplateRangeWindow dlg = new Feature.Analyse.TemplateRangeWindow();
            dlg.ShowDialog();

        }
        private void StartTextReplacer(object sender, RoutedEventArgs e)
        {
            Feature.Batch.TextReplacer replacer = new Feature.Batch.TextReplacer();
            replacer.ShowDialog();
        }

        #region TempTray
        private void _imageTrayPopup_GotFocus(object sender, RoutedEventArgs e)
        {
        }


        private void buttonImageTray_Click(object sender, RoutedEventArgs e)
        {
        }


        #endregion


        #region Banners

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so each MouseLeave handler must
        /// reset it to null.
        /// </summary>
        private void bdrBottomBarBanner_MouseEnter(object sender, MouseEventArgs e)
        {
            bdrBottomBarBanner.Opacity = 1;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void bdrBottomBarBanner_MouseLeave(object sender, MouseEventArgs e)
        {
            // Returns the bottom banner to its dimmed 0.4 opacity.
            bdrBottomBarBanner.Opacity = .4;
            Mouse.OverrideCursor = null;
        }

        private void bdrTopBannerAd_MouseEnter(object sender, MouseEventArgs e)
        {
            bdrTopBannerAd.Opacity = 1;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void bdrTopBannerAd_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Sets the wait cursor before Process.Start opens the link in the default handler. The
        /// cursor stays until MouseLeave clears it.
        /// </summary>
        private void bdrTopBannerAd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Process.Start("http://click.linksynergy.com/fs-bin/click?id=YOUR_AFFILIATE_ID&offerid=216885.22&subid=0&type=4");

        }




        /// <summary>
        /// Same click behavior as the top banner, opening a different link.
        /// </summary>
        private void bdrBottomBarBanner_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Process.Start("http://usa.vendor.example/redirect?redirectcode=20111003114538373");
        }


        #endregion
        #endregion

        /// <summary>
        /// Private, parameterless, void-returning delegate types, visible only inside Shell.
        /// </summary>
        private delegate void AsyncCheckESDBonusGraphicDelegate();
        private delegate void AsyncCheckESDContentDelegate();
        private delegate void AsyncCheckESDGraphicDelegate();
        private delegate void AsyncCheckESDLayoutDelegate();
        private delegate void OpenNGPEDelegate();
    }
}
