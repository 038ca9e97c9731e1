/*
 * Builds the shell window around one view and keeps one toolbar per type to show for the
 * selection. The constructor creates the view and wires its selection events and right-click menu
 * to this class. It then makes the view both the workspace content and the application's active
 * view, fills the insert-item tree from the graphics folder, and sets the first toolbar. Toolbars
 * are made on first request, cached by type and swapped into the toolbar host. The outgoing
 * toolbar is cleared only when a different one replaces it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MonetData.ObjectProperty.Base;
using MonetData.Struct;
using MonetEngine;
using MonetFramework;
using Telranix.ContentBrowser.Extension.DiskItems;
using Telranix.ContentBrowser.Extension.Misc;

namespace PAShell
{
    /// <summary>
    /// The shell's workspace, its toolbars and panes, and the view whose selection drives them.
    /// </summary>
    public partial class Shell
    {
        /// <summary>
        /// Owned by the shell and re-confined each time the shell moves, so it follows the main
        /// window.
        /// </summary>
        private readonly Control.ColorUI.ColorWindow m_colorWin = new Control.ColorUI.ColorWindow();
        /// <summary>
        /// Keyed by toolbar type, so each type is built once and the same instance comes back on
        /// every later request.
        /// </summary>
        private readonly Dictionary<Type, Toolbar.EditToolbar> _toolbars = new Dictionary<Type, Toolbar.EditToolbar>();
        /// <summary>
        /// The toolbar now in the host, or null; SwitchToolbar compares against it to decide
        /// whether the outgoing toolbar must be cleared.
        /// </summary>
        private Toolbar.EditToolbar currentToolbar;

        public Shell()
        {
            InitializeComponent();
            m_colorWin.Owner = this;
            LocationChanged += (s, e) => ForceConfinedWindow(m_colorWin);
            MonetView view = new MonetView();
            view.ObjectSelectionCleared += view_ObjectSelectionCleared;
            view.MultiObjectSelected += view_MultiObjectSelected;
            view.ObjectSelected += view_ObjectSelected;
            // Right button up pops the application's context menu for this view, passing null as
            // the second argument.
            view.MouseRightButtonUp += (s, e) => MonetApplication.Me.ContextMenuManager.PopupContextMenu(view, null);
            workspace.Content = view;
            // ActiveView and IsViewAvailable read the application's active view rather than this
            // local, so they follow whatever view is active later.
            MonetApplication.Me.ActiveView = view;
            MonetApplication.Me.MainWindow = this;
            // the insert item pane browses the graphics library folder
            libraryTree.MakeSureOnlyOneExpanded();
            // The filter lists extensions separated by '|': png, jpg, gif and bmp files of the
            // graphics folder appear in the tree.
            libraryTree.ItemsSource = new DiskCategoryItem { Path = ESDImageProcessor.ESDImgProcessor.graphicFolder, FileTypes = "*.png|*.jpg|*.gif|*.bmp" }.CategoryChildren;
            // Runs last, after the view and the library tree are in place.
            UpdateToolbar();
        }

        private MonetView ActiveView
        {
            get { return MonetApplication.Me.ActiveView; }
        }

        private bool IsViewAvailable
        {
            get { return ActiveView != null; }
        }

        /// <summary>The title text toolbar, once it has been shown.</summary>
        internal Toolbar.EditToolbar textPopupControl
        {
            get
            {
                Toolbar.EditToolbar toolbar;
                // TryGetValue leaves null when no title text toolbar has been built yet, so
                // callers get null until GetToolbar has been asked for that type.
                _toolbars.TryGetValue(typeof(Toolbar.TitleTextEditPopupControl), out toolbar);
                return toolbar;
            }
        }

        /// <summary>One toolbar of each type, made when first asked for.</summary>
        private Toolbar.EditToolbar GetToolbar(Type type)
        {
            Toolbar.EditToolbar toolbar;
            if (!_toolbars.TryGetValue(type, out toolbar))
            {
                // Needs a public parameterless constructor; the cast throws if the type is not an
                // EditToolbar. For example, two calls with typeof(ShapeEditPopupControl) return
                // the same object.
                toolbar = (Toolbar.EditToolbar)Activator.CreateInstance(type);
                _toolbars[type] = toolbar;
            }
            return toolbar;
        }

        /// <summary>Shows the toolbar (none for null) with the selection's properties.</summary>
        private void SwitchToolbar(Toolbar.EditToolbar toolbar, ObjectPropertyBase ob)
        {
            // Asking again for the current toolbar keeps its edits; only a different toolbar, or
            // null, clears the outgoing one.
            if (currentToolbar != null && currentToolbar != toolbar)
                currentToolbar.ClearControls();
            currentToolbar = toolbar;
            // Set even for null, which leaves the host empty.
            toolbarHost.Content = toolbar;
            if (toolbar != null)
            {
                using (new Commands.AutoPauseCommand())
                {
                    // Setting DataContext raises DataContextChanged; the title toolbar loads the
                    // title's special effect into its panels there. The using block disposes the
                    // AutoPauseCommand even if a handler throws.
                    toolbar.DataContext = ob;
                }
            }
        }

        private void ShowInsertItemPane(bool show)
        {
            // Collapsed rather than Hidden, so a closed pane gives up its layout space.
            insertItemPane.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowInsertPhotoFramePane(bool show)
        {
            insertPhotoFramePane.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowInsertShapePane(bool show)
        {
            insertShapePane.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowTextLinkDialog(MonetView view, BodyTextLinkInfo linkInfo)
        {
            Feature.Text.TextLinkWindow window = new Feature.Text.TextLinkWindow(linkInfo);
            window.Owner = this;
            // ShowDialog blocks until the link window closes; as Owner, the shell keeps the window
            // above itself.
            window.ShowDialog();
        }
    }
}
