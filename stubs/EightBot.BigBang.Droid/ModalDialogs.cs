// Stand-in for EightBot.BigBang.Droid's modal dialogs, written from 002's callers: each shows an Android
// dialog on the device's screen and completes when the user answers it (or closes it with back).
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using Color = Android.Graphics.Color;

namespace EightBot.BigBang.Droid.Views
{
    public static class ModalAlertDialog
    {
        /// <summary>
        /// An alert with up to three buttons: the first text is the neutral button, the second the
        /// positive, the third the negative (see SelectedModalAlertViewButton for the answers).
        /// </summary>
        public static Task<SelectedModalAlertViewButton> ShowModalAlertViewAsync(Context context, string title, string promptText,
            string neutralButtonText = null, string positiveButtonText = null, string negativeButtonText = null,
            Color titleColor = default(Color), Color background = default(Color))
        {
            var answer = new TaskCompletionSource<SelectedModalAlertViewButton>();
            var dialog = new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetMessage(promptText)
                .SetNeutralButton(neutralButtonText, (sender, e) => answer.TrySetResult(SelectedModalAlertViewButton.Button1))
                .SetNegativeButton(negativeButtonText, (sender, e) => answer.TrySetResult(SelectedModalAlertViewButton.Cancel))
                .SetPositiveButton(positiveButtonText, (sender, e) => answer.TrySetResult(SelectedModalAlertViewButton.Button2))
                .Create();
            dialog.DismissEvent += (sender, e) => answer.TrySetResult(SelectedModalAlertViewButton.Cancel);
            dialog.Show();
            return answer.Task;
        }
    }

    public static class ModalPopupMenu
    {
        /// <summary>The item the user picks, or null when the menu is closed without a choice.</summary>
        public static Task<IMenuItem> ShowModalPopupMenuAsync(Context context, PopupMenu popupMenu)
        {
            var picked = new TaskCompletionSource<IMenuItem>();
            popupMenu.MenuItemClick += (sender, e) => picked.TrySetResult(e.Item);
            popupMenu.DismissEvent += (sender, e) => picked.TrySetResult(null);
            popupMenu.Show();
            return picked.Task;
        }
    }

    public static class ModalDatePickerDialog
    {
        /// <summary>The date the user sets (from the given date, or today), or null when the dialog is cancelled.</summary>
        public static Task<DateTime?> ShowModalDatePickerDialogAsync(Context context, DateTime? date, string title, string message = null,
            DateTime? minDate = null, DateTime? maxDate = null)
        {
            var picked = new TaskCompletionSource<DateTime?>();
            var start = date ?? DateTime.Today;
            var dialog = new DatePickerDialog(context, (sender, e) => picked.TrySetResult(e.Date), start.Year, start.Month - 1, start.Day);
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.DatePicker.MinDate = minDate.HasValue ? new DateTimeOffset(minDate.Value.Date).ToUnixTimeMilliseconds() : 0;
            dialog.DatePicker.MaxDate = maxDate.HasValue ? new DateTimeOffset(maxDate.Value.Date).ToUnixTimeMilliseconds() : 0;
            dialog.UpdateDate(start.Year, start.Month - 1, start.Day);
            dialog.DismissEvent += (sender, e) => picked.TrySetResult(null);
            dialog.Show();
            return picked.Task;
        }
    }

    public static class ModalInputDialog
    {
        /// <summary>A dialog with a text field: the first button's answer with the text typed, or Cancel and null.</summary>
        public static Task<Tuple<SelectedModalAlertViewButton, string>> ShowModalInputViewAsync(Context context, string title, string promptText,
            string positiveButtonText, string negativeButtonText, InputTypes inputType)
        {
            var answer = new TaskCompletionSource<Tuple<SelectedModalAlertViewButton, string>>();
            var input = new EditText(context) { InputType = inputType };
            var dialog = new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetMessage(promptText)
                .SetView(input)
                .SetPositiveButton(positiveButtonText, (sender, e) => answer.TrySetResult(Tuple.Create(SelectedModalAlertViewButton.Button1, input.Text)))
                .SetNegativeButton(negativeButtonText, (sender, e) => answer.TrySetResult(Tuple.Create(SelectedModalAlertViewButton.Cancel, (string)null)))
                .Create();
            dialog.DismissEvent += (sender, e) => answer.TrySetResult(Tuple.Create(SelectedModalAlertViewButton.Cancel, (string)null));
            dialog.Show();
            input.RequestFocus();
            return answer.Task;
        }
    }
}
