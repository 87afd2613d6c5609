// Stand-in for Android's input types: touch events, key events, the keyboard (InputMethodManager keeps
// whether it is shown and for which field), the keyboard's action keys, input types and input filters.
using Android.Views;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Mask = 255
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float _x;
        readonly float _y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public float GetX() => _x;

        public float GetY() => _y;
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    /// <summary>What identifies a window to the keyboard.</summary>
    public interface IBinder
    {
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6
    }

    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public View ShownFor { get; private set; }

        public bool IsShowing => ShownFor != null;

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            ShownFor = view;
            return true;
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShowing = IsShowing;
            ShownFor = null;
            return wasShowing;
        }
    }
}

namespace Android.Text
{
    [System.Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextFlagCapCharacters = 4096,
        NumberFlagDecimal = 8192,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128
    }

    /// <summary>Changes text as it is put into a field; null keeps it as it is.</summary>
    public interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Capitalises what is put into the field.</summary>
    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend) =>
            new Java.Lang.String(source.ToString().Substring(start, end - start).ToUpperInvariant());
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    /// <summary>Makes the links of a text view follow a tap.</summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}
