using Android.Content;
using System;
using ValroNix.Core.Utilities.Interfaces;
using Clipboard = Android.Content.ClipboardManager;

[assembly: Xamarin.Forms.Dependency(typeof(ValroNix.Droid.Services.AndroidClipboardService))]

namespace ValroNix.Droid.Services
{
    /// <summary>
    /// Wraps the system clipboard and raises OnClipboardChanged only for clip changes this service
    /// did not make itself.
    /// </summary>
    public class AndroidClipboardService : IClipboardService
    {
        private Clipboard _clipboardManager;

        public event EventHandler OnClipboardChanged;


        public AndroidClipboardService()
        {
            _clipboardManager = (Clipboard)Xamarin.Forms.Forms.Context.GetSystemService(Context.ClipboardService);
            _clipboardManager.PrimaryClipChanged += _clipboardManager_PrimaryClipChanged;
        }

        private void _clipboardManager_PrimaryClipChanged(object sender, EventArgs e)
        {
            OnClipboardChanged?.Invoke(sender, e);
        }

        public void CopyToClipboard(string text)
        {
            // The handler is detached while writing so the app's own copy does not raise
            // OnClipboardChanged.
            _clipboardManager.PrimaryClipChanged -= _clipboardManager_PrimaryClipChanged;
            _clipboardManager.Text =  text;
            _clipboardManager.PrimaryClipChanged += _clipboardManager_PrimaryClipChanged;
        }

        public string GetClipboardText()
        {
            // Reads only the first item of the primary clip.
            return (string)_clipboardManager.PrimaryClip.GetItemAt(0).Text;
        }

        public void ClearClipboard()
        {
            CopyToClipboard(string.Empty);
        }
    }
}
