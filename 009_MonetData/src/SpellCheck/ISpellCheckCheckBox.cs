using System;

namespace MonetData.SpellCheck
{
    /// <summary>
    /// A check box of the spell-check dialog as the engine sees it: its check state and its click.
    /// </summary>
    public interface ISpellCheckCheckBox
    {
        void SetCheck(bool bCheck);

        bool GetCheck();

        void BindClickEvent(EventHandler handler);
    }
}
