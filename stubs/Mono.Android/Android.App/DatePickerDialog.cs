// Stand-in for Android's date picker: DatePicker keeps a date (month counted from 0, as on Android)
// within its minimum and maximum; DatePickerDialog shows one as its content view and raises DateSet
// with the picker's date when the user answers with its positive button.
using System;
using Android.Content;
using Android.Widget;

namespace Android.Widget
{
    public class DatePicker : FrameLayout
    {
        DateTime _date = DateTime.Today;

        public DatePicker(Context context) : base(context)
        {
        }

        public int Year => _date.Year;

        /// <summary>The month, 0 for January.</summary>
        public int Month => _date.Month - 1;

        public int DayOfMonth => _date.Day;

        /// <summary>Milliseconds since 1970 (UTC), as on Android; 0 for none.</summary>
        public long MinDate { get; set; }

        public long MaxDate { get; set; }

        public DateTime DateTime => _date;

        /// <summary>Sets the date (month from 0), held within MinDate and MaxDate.</summary>
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            var date = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
            if (MinDate != 0 && date < FromMillis(MinDate).Date)
            {
                date = FromMillis(MinDate).Date;
            }
            if (MaxDate != 0 && date > FromMillis(MaxDate).Date)
            {
                date = FromMillis(MaxDate).Date;
            }
            _date = date;
            RaisePropertyChanged(nameof(DateTime));
        }

        static DateTime FromMillis(long millis) => DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime;
    }
}

namespace Android.App
{
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetView(DatePicker);
            if (callBack != null)
            {
                DateSet += callBack;
            }
            AddButton("OK", -1, (sender, e) => DateSet?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
            AddButton("Cancel", -2, null);
        }

        public event EventHandler<DateSetEventArgs> DateSet;

        public DatePicker DatePicker { get; }

        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int MonthOfYear { get; }

            public int DayOfMonth { get; }

            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }
}
