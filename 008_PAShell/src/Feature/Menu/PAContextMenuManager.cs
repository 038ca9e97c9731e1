/*
 * Shows a right-click menu in a MonetView that matches what is currently selected.
 * OnPopupContextMenu maps the view's SelectionType to one of several menus defined as application
 * resources. Each menu is loaded on first use and kept in its own field. On that first load, the
 * workspace menu may get an extra bonus-library item, and any menu may get designer entries. On
 * every popup, the chosen menu's command items are aimed at the view, the menu is opened, and WPF
 * is asked to re-check which commands can run.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using MonetFramework;
using MonetEngine;
using MonetEngine.Controller;
using MonetData.Enum;
using MonetData.ObjectProperty;
using PAShell.Commands;
using PAShell.PASystem;

namespace PAShell.Feature.Menu
{
	class PAContextMenuManager:ContextMenuManager
	{
		//Context popup menus
		private ContextMenu _titleTextMenu;
		private ContextMenu _bodyTextMenu;
		private ContextMenu _shapeMenu;
		private ContextMenu _graphicMenu;
		private ContextMenu _photoMenu;
		private ContextMenu _calendarMenu;
		private ContextMenu _photoframeMenu;
		private ContextMenu _multipleMenu;
		private ContextMenu _groupMenu;
		private ContextMenu _workspaceMenu;
		private ContextMenu _objectMenu;

        bool _esdVersion;
        /// <summary>
        /// The flag is kept for the life of the manager and is read only when the workspace menu is
        /// first built.
        /// </summary>
        public PAContextMenuManager(bool ESDVersion)
        {
            _esdVersion = ESDVersion;
        }

        /// <summary>
        /// Attach parameter to context menu
        /// </summary>
        /// <param name="menu"></param>
        private void AttachParameterToContextMenu(ContextMenu menu, MonetView view, object arg)
        {
            if (menu == null)
                return;

            //Reset DataContext
            menu.DataContext = null;

            //Check selected physical element and set this element datacontext to attach to context menu
            object obj = null;
            // Only the title-text menu gets a data context, taken from the shell's text popup
            // control when one exists; every other menu is left with a null DataContext.
            if (_titleTextMenu == menu && App.Shell.textPopupControl != null)
                obj = App.Shell.textPopupControl.DataContext as MonetData.ObjectProperty.ElementProperty.TitleText;

            menu.DataContext = obj;

            //Apply parameter to MenuItem.CommandParameter
            foreach (object tmp in menu.Items)
            {
                // Separators and other non-MenuItem entries become null here and are ignored by
                // the callee.
                MenuItem item = tmp as MenuItem;
                AttachParameterToContextMenuItem(item, view, arg);
            }
        }

        /// <summary>
        /// Walks the item tree depth first and sets CommandTarget on each leaf item to the view, so
        /// routed commands are raised on the view that opened the menu. Items that have children
        /// only pass the call down.
        /// </summary>
        private void AttachParameterToContextMenuItem(MenuItem menuItem, MonetView view, object arg)
        {
            if (menuItem == null)
                return;
            //If it has no sub items, it is a command menu item
            if (menuItem.Items.Count == 0)
            {
                menuItem.CommandTarget = view;
                return;
            }

            //Check its sub menu items
            foreach (object tmp in menuItem.Items)
            {
                MenuItem item = tmp as MenuItem;
                AttachParameterToContextMenuItem(item, view, arg);
            }
        }

        /// <summary>
        /// Attach desighering mode context menu
        /// </summary>
        /// <param name="menu"></param>
        private void AttachDesignerModeMenu(ContextMenu menu, MonetView view, object arg)
        {
            // Designer entries are added only while the designer-mode preference is on at the
            // moment a menu is first loaded; a menu already cached keeps whatever it got then.
            if (!UserPreferenceController.ApplicationDesignerMode || menu == null)
                return;

            AppendDesignerMenu(menu, view, arg);
        }

        /// <summary>
        /// Popup a context menu
        /// </summary>
        /// <param name="view"></param>
        /// <param name="arg"></param>
        protected override void OnPopupContextMenu(MonetView view, object arg)
        {
            // Photo, placeholder and edit-image-button selections share one menu, and None means
            // nothing is selected, so the workspace menu is used. Any type not tested here falls
            // through to the generic object menu.
            SelectionType type = view.SelectionType;
            
            ContextMenu menu = null;
            if (SelectionType.TitleText == type)
            {
                if (_titleTextMenu == null)
                {
                    _titleTextMenu = Application.Current.FindResource("TitleTextContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_titleTextMenu, view, arg);
                }

                menu = _titleTextMenu;
            }
            else if (SelectionType.BodyText == type)
            {
                if (_bodyTextMenu == null)
                {
                    _bodyTextMenu = Application.Current.FindResource("BodyTextContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_bodyTextMenu, view, arg);
                }
                menu = _bodyTextMenu;
            }
            else if (SelectionType.Shape == type)
            {
                if (_shapeMenu == null)
                {
                    _shapeMenu = Application.Current.FindResource("ShapeContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_shapeMenu, view, arg);
                }
                menu = _shapeMenu;
            }
            else if (SelectionType.Graphic == type)
            {
                if (_graphicMenu == null)
                {
                    _graphicMenu = Application.Current.FindResource("GraphicContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_graphicMenu, view, arg);
                }
                menu = _graphicMenu;
            }
            else if (SelectionType.Photo == type || SelectionType.PlaceHolder == type || SelectionType.EditImageButton == type)
            {
                if (_photoMenu == null)
                {
                    _photoMenu = Application.Current.FindResource("PhotoContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_photoMenu, view, arg);
                }
                menu = _photoMenu;
            }
            else if (SelectionType.PhotoFrame == type)
            {
                if (_photoframeMenu == null)
                {
                    _photoframeMenu = Application.Current.FindResource("PhotoFrameContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_photoframeMenu, view, arg);
                }
                menu = _photoframeMenu;
            }
            else if (SelectionType.Digit == type)
            {
                if (_calendarMenu == null)
                {
                    _calendarMenu = Application.Current.FindResource("CalendarContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_calendarMenu, view, arg);
                }
                menu = _calendarMenu;
            }
            else if (SelectionType.Multiple == type)
            {
                if (_multipleMenu == null)
                {
                    _multipleMenu = Application.Current.FindResource("MultipleContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_multipleMenu, view, arg);
                }
                menu = _multipleMenu;
            }
            else if (SelectionType.Group == type)
            {
                if (_groupMenu == null)
                {
                    _groupMenu = Application.Current.FindResource("GroupContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_groupMenu, view, arg);
                }
                menu = _groupMenu; 
            }
            else if (SelectionType.None == type)
            {
                if (_workspaceMenu == null)
                {
                    _workspaceMenu = Application.Current.FindResource("WorkspaceContextMenu") as ContextMenu;

                    //in ESD version should add insert command for from bonus library
                    if (_esdVersion && ConfigReader.AssemblyConfiguration != "PE")
                        AddInsertBonusLibrarySubMenu(_workspaceMenu, view, arg);

                    AttachDesignerModeMenu(_workspaceMenu, view, arg);
                }
                menu = _workspaceMenu;
            }
            else
            {
                if (_objectMenu == null)
                {
                    _objectMenu = Application.Current.FindResource("ObjectContextMenu") as ContextMenu;
                    AttachDesignerModeMenu(_objectMenu, view, arg);
                }
                menu = _objectMenu;
            }

            // A menu stays null if its resource key is not found or is not a ContextMenu, and in
            // that case nothing is shown.
            if (menu != null)
            {
                AttachParameterToContextMenu(menu, view, arg);
                    
                // Assigning the menu to the view before opening it places the popup relative to
                // that view.
                view.ContextMenu = menu;
                menu.IsOpen = true;

                // The command manager re-evaluates CanExecute for all commands right away, so item
                // enabled states reflect the current selection when the menu appears.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Adds a separator and a blue designer item at the end of the menu. For any selection
        /// except Multiple, that item gets a checkable photo-frame activation entry.
        /// </summary>
        private void AppendDesignerMenu(ContextMenu menu, MonetEngine.MonetView view, object arg)
        {
            menu.Items.Add(new Separator());

            MenuItem designerMenu = new MenuItem();
            designerMenu.Header = App.StrDict["strDesingerMenu"];
            designerMenu.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
            menu.Items.Add(designerMenu);

            //Add active group frame
            SelectionType type = view.SelectionType;
            if (type != SelectionType.Multiple)
            {
                MenuItem activeMenu = new MenuItem();
                activeMenu.Header = App.StrDict["strActivePhotoFrame"];
                activeMenu.Command = EditCommands.PhotoFrameActivateCommand;
                activeMenu.IsCheckable = true;
                // The check state is read once, when the entry is built, from the view passed at
                // that time.
                activeMenu.IsChecked = view.PhotoFrameController.IsPhotoFrameActivated();
                designerMenu.Items.Add(activeMenu);
            }
        }

        /// <summary>
        /// Add a sub menu for from bonus library command
        /// </summary>
        /// <param name="menu"></param>
        private void AddInsertBonusLibrarySubMenu(ContextMenu menu, MonetView view, object arg)
        {
            // Searches the Insert item's children for the Graphic item by comparing headers with
            // localized strings. The break leaves only the inner loop, so if more than one Insert
            // item matches, the last Graphic item found is used.
            MenuItem graphicMenu = null;
            foreach (MenuItem item in menu.Items)
            {
                if (item.Header.ToString() == App.StrDict["strMenuInsert"])
                {
                    foreach (MenuItem subMenuItem in item.Items)
                    {
                        if (subMenuItem.Header.ToString() == App.StrDict["strMenuGraphic"])
                        {
                            graphicMenu = subMenuItem;
                            break;
                        }
                    }
                }
            }

            // If the Graphic item is not found, the menu is left unchanged.
            if (graphicMenu != null)
            {
                MenuItem fromBonusLibraryMenu = new MenuItem();
                fromBonusLibraryMenu.Header = "From Bonus Library...";
                fromBonusLibraryMenu.Command = InsertCommands.InsertGraphicFromLargeLibraryCommand;
                graphicMenu.Items.Add(fromBonusLibraryMenu);
            }
        }
    }
}
