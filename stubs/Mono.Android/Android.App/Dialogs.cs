// Stand-in for Android.App's dialogs and Android.Widget.Toast: a shown dialog or toast goes to
// ActivityThread, where the host puts it on its screen; the host answers a dialog by button text.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool IsShowing => ActivityThread.Dialogs.Contains(this);

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public bool Cancelable { get; private set; } = true;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show()
        {
            if (!IsShowing)
            {
                ActivityThread.Dialogs.Add(this);
            }
        }

        public void Dismiss()
        {
            if (ActivityThread.Dialogs.Remove(this))
            {
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public partial class AlertDialog : Dialog
    {
        const int Positive = -1, Negative = -2;

        readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> _buttons =
            new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        public AlertDialog(Context context) : base(context)
        {
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        /// <summary>The list items first, then the buttons, as the user sees them.</summary>
        public IReadOnlyList<string> Buttons => _buttons.OrderBy(b => b.Which < 0 ? 1 : 0).Select(b => b.Text).ToList();

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        /// <summary>For the host: a tap on the button or list item with this text.</summary>
        public bool Answer(string text)
        {
            var button = _buttons.FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button.Text == null)
            {
                return false;
            }
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
            Dismiss();
            return true;
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title) => Set(() => _dialog.Title = title);

            public Builder SetMessage(string message) => Set(() => _dialog.Message = message);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, Positive, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, Negative, handler);

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) =>
                Set(() => _dialog._buttons.AddRange(items.Select((text, which) => (text, which, handler))));

            /// <summary>
            /// Create hands back the one dialog this builder holds, so calling it twice gives the
            /// same object and later setter calls still change it, unlike Android, where each
            /// Create builds a new AlertDialog.
            /// </summary>
            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            Builder Button(string text, int which, EventHandler<DialogClickEventArgs> handler) =>
                string.IsNullOrEmpty(text) ? this : Set(() => _dialog._buttons.Add((text, which, handler)));

            Builder Set(Action set)
            {
                set();
                return this;
            }
        }
    }

    /// <summary>A dialog with a message and a spinner; it has no buttons.</summary>
    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public partial class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The context and duration are ignored in this stub; the toast is only its text. On
        /// Android the duration sets how long the toast stays on screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Android.App.ActivityThread.Toasts.Add(_text);
    }
}
