// Stand-in for the Monet application framework, part of the renderer that is not rebuilt: the
// application that holds the active view and main window, the context-menu hook a view calls on a
// right click, and the interface of a window that takes view events.
using System.Windows;
using MonetEngine;

namespace MonetFramework
{
    public interface IViewEventConsumer
    {
    }

    public class MonetApplication
    {
        public static MonetApplication Me { get; } = new MonetApplication();

        public MonetView ActiveView { get; set; }

        public Window MainWindow { get; set; }

        public ContextMenuManager ContextMenuManager { get; set; }
    }

    public abstract class ContextMenuManager
    {
        /// <summary>Called by a view on a right click.</summary>
        public void PopupContextMenu(MonetView view, object arg)
        {
            OnPopupContextMenu(view, arg);
        }

        protected abstract void OnPopupContextMenu(MonetView view, object arg);
    }
}
