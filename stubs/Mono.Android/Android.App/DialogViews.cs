// Stand-in for what Android's dialogs hold beyond text and buttons: a dialog's content view (an alert
// dialog's custom view, which the host shows and types into), its window, whether a touch outside
// cancels it, a neutral button, a progress dialog's indeterminate flag, and taking a toast back.
using System;
using Android.Views;

namespace Android.App
{
    public partial class Dialog
    {
        /// <summary>The view the dialog shows below its message, if any.</summary>
        public View ContentView { get; private set; }

        public Window Window { get; } = new Window();

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public void SetContentView(View view) => ContentView = view;

        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    }

    public partial class AlertDialog
    {
        const int Neutral = -3;

        public void SetView(View view) => SetContentView(view);

        internal void AddButton(string text, int which, EventHandler<DialogClickEventArgs> handler) => _buttons.Add((text, which, handler));

        public partial class Builder
        {
            public Builder SetView(View view) => Set(() => _dialog.SetView(view));

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, Neutral, handler);
        }
    }

    public partial class ProgressDialog
    {
        public bool Indeterminate { get; set; } = true;
    }
}

namespace Android.Widget
{
    public partial class Toast
    {
        /// <summary>Takes the toast off the screen if the host has not shown it yet.</summary>
        public void Cancel()
        {
            var index = Android.App.ActivityThread.Toasts.LastIndexOf(_text);
            if (index >= 0)
            {
                Android.App.ActivityThread.Toasts.RemoveAt(index);
            }
        }
    }
}
