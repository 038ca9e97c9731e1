using System;
using System.Windows.Input;

namespace PAShell.Commands
{
    /// <summary>
    /// While one is alive, commands raised by controls being filled from data are paused, so
    /// updating a toolbar's data context does not edit the document.
    /// </summary>
    public sealed class AutoPauseCommand : IDisposable
    {
        private static int s_depth;
        private bool _disposed;

        public AutoPauseCommand()
        {
            s_depth++;
        }

        public static bool IsPaused
        {
            get { return s_depth > 0; }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                s_depth--;
            }
        }
    }

    public static class EditCommands
    {
        public static readonly RoutedUICommand PhotoFrameActivateCommand =
            new RoutedUICommand("Active Photo Frame", "PhotoFrameActivate", typeof(EditCommands));
    }

    public static class InsertCommands
    {
        public static readonly RoutedUICommand InsertGraphicFromLargeLibraryCommand =
            new RoutedUICommand("From Bonus Library...", "InsertGraphicFromLargeLibrary", typeof(InsertCommands));
    }
}
