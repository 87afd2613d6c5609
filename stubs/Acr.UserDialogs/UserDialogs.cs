// Stand-in for Acr.UserDialogs (not served by the package registry): the calls the apps make.
// Every dialog goes to one handler that the host sets; it shows the dialog and gives back the answer.
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient, Clear, None }

    public enum DialogKind { Alert, Confirm, Loading, HideLoading, Toast }

    /// <summary>
    /// One dialog for the host to show. For a confirm the handler's answer is true for OkText.
    /// </summary>
    public class DialogRequest
    {
        public DialogKind Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
    }

    public static class UserDialogs
    {
        /// <summary>
        /// Set by the host. Without it, alerts complete at once, confirms answer false, and loading
        /// and toasts show nothing.
        /// </summary>
        public static Func<DialogRequest, Task<bool>> Handler { get; set; }

        public static IUserDialogs Instance { get; set; } = new HostUserDialogs();

        internal static Task<bool> Show(DialogRequest request)
        {
            var handler = Handler;
            return handler == null ? Task.FromResult(false) : handler(request);
        }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig cfg);
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        void Show();
        void Hide();
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public Color? BackgroundColor { get; set; }
        public Color? MessageTextColor { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);

        public ToastConfig SetDuration(TimeSpan duration)
        {
            Duration = duration;
            return this;
        }
    }

    class HostUserDialogs : IUserDialogs
    {
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            _ = AlertAsync(message, title, okText);
            return new Shown();
        }

        /// <summary>
        /// The cancellation token is ignored here and in ConfirmAsync, so cancelling never closes
        /// the dialog, unlike Acr.UserDialogs, which dismisses it on cancel.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            UserDialogs.Show(new DialogRequest { Kind = DialogKind.Alert, Message = message, Title = title, OkText = okText ?? "OK" });

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
            UserDialogs.Show(new DialogRequest { Kind = DialogKind.Confirm, Message = message, Title = title, OkText = okText ?? "OK", CancelText = cancelText ?? "Cancel" });

        public void ShowLoading(string title = null, MaskType? maskType = null) =>
            UserDialogs.Show(new DialogRequest { Kind = DialogKind.Loading, Title = title });

        public void HideLoading() => UserDialogs.Show(new DialogRequest { Kind = DialogKind.HideLoading });

        /// <summary>
        /// onCancel, cancelText and maskType are ignored, so no cancel button is offered, unlike
        /// Acr.UserDialogs.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog { Title = title };
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) =>
            Toast(new ToastConfig(title).SetDuration(dismissTimer ?? TimeSpan.FromSeconds(3)));

        /// <summary>
        /// Only the message reaches the host; Duration and the colours are dropped, unlike
        /// Acr.UserDialogs.
        /// </summary>
        public IDisposable Toast(ToastConfig cfg)
        {
            UserDialogs.Show(new DialogRequest { Kind = DialogKind.Toast, Message = cfg.Message });
            return new Shown();
        }
    }

    /// <summary>
    /// A loading dialog; setting Title while it shows sends the new title to the host.
    /// </summary>
    class ProgressDialog : IProgressDialog
    {
        string _title;
        bool _showing;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                if (_showing)
                {
                    Show();
                }
            }
        }

        public void Show()
        {
            _showing = true;
            UserDialogs.Show(new DialogRequest { Kind = DialogKind.Loading, Title = _title });
        }

        public void Hide()
        {
            if (_showing)
            {
                _showing = false;
                UserDialogs.Show(new DialogRequest { Kind = DialogKind.HideLoading });
            }
        }

        public void Dispose() => Hide();
    }

    /// <summary>
    /// What Alert and Toast hand back; the host dismisses those itself.
    /// </summary>
    class Shown : IDisposable
    {
        /// <summary>
        /// Disposing does nothing here, whereas in Acr.UserDialogs disposing the result of Alert or
        /// Toast dismisses it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
