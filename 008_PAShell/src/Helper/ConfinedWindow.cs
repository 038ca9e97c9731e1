using System;
using System.Windows;

namespace PAShell.Helper
{
    /// <summary>
    /// A tool window that stays inside its owner: ForceInOwner moves it back within the owner's
    /// bounds.
    /// </summary>
    public class ConfinedWindow : Window
    {
        public void ForceInOwner(double left, double top)
        {
            if (Owner == null)
                return;
            Left = Math.Max(Owner.Left, Math.Min(left, Owner.Left + Owner.ActualWidth - ActualWidth));
            Top = Math.Max(Owner.Top, Math.Min(top, Owner.Top + Owner.ActualHeight - ActualHeight));
        }
    }
}
