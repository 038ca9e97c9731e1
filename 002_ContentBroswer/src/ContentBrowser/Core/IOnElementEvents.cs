using System.Windows;
using System.Windows.Controls;

namespace ContentBrowser.Core
{
    /// <summary>
    /// Implemented by a container UI control so that the elements it renders can forward their
    /// Loaded and Unloaded events to it.
    /// </summary>
    public interface IOnElementEvents
    {
        /// <summary>
        /// Called when an element of the container is unloaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnUnloaded(object sender, System.Windows.RoutedEventArgs e);


        /// <summary>
        /// Called when an element of the container is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnLoaded(object sender, System.Windows.RoutedEventArgs e);
    }



}
