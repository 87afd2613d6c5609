/*
 * Wraps the Android clipboard and raises OnClipboardChanged when the primary clip changes, except
 * for changes the app made itself. CopyToClipboard records the text it writes in _ownText; the
 * change listener clears that field and, if the clipboard still holds that text, drops the event.
 */
using Android.Content;
using System;
using ValroNix.Core.Utilities.Interfaces;
using Clipboard = Android.Content.ClipboardManager;

[assembly: Xamarin.Forms.Dependency(typeof(ValroNix.Droid.Services.AndroidClipboardService))]

namespace ValroNix.Droid.Services
{
    public class AndroidClipboardService : IClipboardService
    {
        private Clipboard _clipboardManager;
        /// <summary>
        /// Holds the last text the app wrote until the next clip-change callback consumes it.
        /// </summary>
        private string _ownText;

        public event EventHandler OnClipboardChanged;


        public AndroidClipboardService()
        {
            _clipboardManager = (Clipboard)Xamarin.Forms.Forms.Context.GetSystemService(Context.ClipboardService);
            _clipboardManager.PrimaryClipChanged += _clipboardManager_PrimaryClipChanged;
        }

        private void _clipboardManager_PrimaryClipChanged(object sender, EventArgs e)
        {
            string ownText = _ownText;
            _ownText = null;
            // Example: after copying abc, a change whose clip reads abc is dropped, while one
            // reading xyz is passed on.
            if (ownText != null && ownText == GetClipboardText())
                return;
            OnClipboardChanged?.Invoke(sender, e);
        }

        public void CopyToClipboard(string text)
        {
            // The written text is remembered so the app's own copy does not raise
            // OnClipboardChanged.
            _ownText = text;
            // The listener is detached only around the write itself and attached again right
            // after.
            _clipboardManager.PrimaryClipChanged -= _clipboardManager_PrimaryClipChanged;
            _clipboardManager.Text =  text;
            _clipboardManager.PrimaryClipChanged += _clipboardManager_PrimaryClipChanged;
        }

        public string GetClipboardText()
        {
            var clip = _clipboardManager.PrimaryClip;
            // Null when there is no clip or it has no items; only the first item's text is read.
            if (clip == null || clip.ItemCount == 0)
                return null;
            return clip.GetItemAt(0).Text;
        }

        public void ClearClipboard()
        {
            // Clearing writes an empty string through CopyToClipboard, so it is recorded as the
            // app's own text as well.
            CopyToClipboard(string.Empty);
        }
    }
}
