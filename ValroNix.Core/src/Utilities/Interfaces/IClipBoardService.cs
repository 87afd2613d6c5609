/*
 * Platform clipboard access: copy, read and clear text, with an event raised when the clipboard
 * changes.
 */
using System;
namespace ValroNix.Core.Utilities.Interfaces
{
    public interface IClipboardService
    {
        event EventHandler OnClipboardChanged;
        void CopyToClipboard(string text);
        string GetClipboardText();
        void ClearClipboard();
    }
}
