/*
 * Adapts a WPF CheckBox to the ISpellCheckCheckBox interface, forwarding reads and writes of the
 * check state to the wrapped box.
 */
using System;
using System.Windows.Controls;
using MonetData.SpellCheck;

namespace PAShell.Feature.SpellCheck
{
    public class SpellCheckCheckBox : ISpellCheckCheckBox
    {
        public SpellCheckCheckBox(CheckBox checkBox)
        {
            // A null argument leaves _checkBox unset.
            if (null != checkBox)
            {
                this._checkBox = checkBox;
            }
        }

        #region ISpellCheckCheckBox 成员

        /// <summary>
        /// Assigning a plain bool always leaves the box checked or unchecked, never indeterminate.
        /// </summary>
        public void SetCheck(bool bCheck)
        {
            this._checkBox.IsChecked = bCheck;
        }

        public bool GetCheck()
        {
            bool? state = this._checkBox.IsChecked;
            // An indeterminate (null) state is reported as false.
            if (!state.HasValue)
                return false;
            else
                return state.Value;
        }

        public void BindClickEvent(EventHandler handler)
        {
            this._handler = handler;
        }

        #endregion

        private CheckBox _checkBox;
        private EventHandler _handler; 
    }
}
