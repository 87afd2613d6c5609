// Stand-in for the Android.Widget views 002 touches: they keep what is set on them and raise
// PropertyChanged for Text and Checked, and their events when the device's user types, taps or checks;
// nothing is drawn.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public partial class TextView : View
    {
        string _text;
        string _hint;
        string _error;
        IInputFilter[] _filters = new IInputFilter[0];
        System.Collections.Generic.IReadOnlyList<Android.Text.Style.URLSpan> _links;
        IMovementMethod _movementMethod;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>The text, as the input filters let it through.</summary>
        public string Text
        {
            get => _text;
            set
            {
                _links = null;
                Set(ref _text, _filters.Aggregate(value, (text, filter) => text == null ? null : filter.FilterFormatted(new Java.Lang.String(text), 0, text.Length, null, 0, 0)?.ToString() ?? text));
            }
        }

        /// <summary>The text; markup from Html.FromHtml keeps its links.</summary>
        public Java.Lang.ICharSequence TextFormatted
        {
            get => _text == null ? null : new Java.Lang.String(_text);
            set
            {
                Text = value?.ToString();
                _links = (value as Html.Spanned)?.Links;
            }
        }

        public string Hint
        {
            get => _hint;
            set => Set(ref _hint, value);
        }

        /// <summary>The error the field shows beside it (null: none).</summary>
        public string Error
        {
            get => _error;
            set => Set(ref _error, value);
        }

        public Java.Lang.ICharSequence HintFormatted
        {
            get => _hint == null ? null : new Java.Lang.String(_hint);
            set => Hint = value?.ToString();
        }

        public InputTypes InputType { get; set; }

        /// <summary>The keyboard's action key for this field (android:imeOptions).</summary>
        public ImeAction ImeOptions { get; set; } = ImeAction.Unspecified;

        /// <summary>LinkMovementMethod makes the view clickable, and a tap on it follows its link, as on Android.</summary>
        public IMovementMethod MovementMethod
        {
            get => _movementMethod;
            set
            {
                _movementMethod = value;
                Clickable |= value != null;
            }
        }

        public float TextSize { get; private set; } = 14;

        public Typeface Typeface { get; set; } = Typeface.Default;

        public Color? TextColor { get; private set; }

        public Color? HintTextColor { get; private set; }

        public bool TextIsSelectable { get; private set; }

        public void SetText(string text, BufferType type) => Text = text;

        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];

        /// <summary>Sizes are kept in sp; this device has a density of 1.</summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        /// <summary>
        /// A style that differs from the given typeface's own style drops the typeface's family:
        /// Bold gives Typeface.DefaultBold, and any other style gives Typeface.Default. Android
        /// instead creates the requested style from the given family.
        /// </summary>
        public void SetTypeface(Typeface typeface, TypefaceStyle style) => Typeface = style == typeface?.Style ? typeface :
            style == TypefaceStyle.Bold ? Typeface.DefaultBold : Typeface.Default;

        public void SetTextColor(Color color) => TextColor = color;

        public void SetHintTextColor(Color color) => HintTextColor = color;

        public void SetTextIsSelectable(bool selectable) => TextIsSelectable = selectable;

        /// <summary>A finger lifted on a text with links and LinkMovementMethod follows the link (this phone lays out no text: the first).</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action != MotionEventActions.Up || !(_movementMethod is LinkMovementMethod) || !(_links?.Count > 0))
            {
                return base.OnTouchEvent(e);
            }
            _links[0].OnClick(this);
            return true;
        }

        /// <summary>The keyboard's action key pressed in this field: the listener hears it with the field's action.</summary>
        public bool OnEditorAction(ImeAction action)
        {
            // Only the EditorAction listener acts. When no listener handles the action, Android's
            // TextView moves focus for Next and hides the keyboard for Done; this stub does
            // neither.
            var args = new EditorActionEventArgs(false, action, null);
            EditorAction?.Invoke(this, args);
            return EditorAction != null && args.Handled;
        }

        public sealed class BufferType : Java.Lang.Object
        {
            public static readonly BufferType Normal = new BufferType();
            public static readonly BufferType Spannable = new BufferType();
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The empty body moves no cursor and never throws. Android places the cursor at index and
        /// throws IndexOutOfBoundsException when index lies outside the text.
        /// </summary>
        public void SetSelection(int index)
        {
        }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class CompoundButton : Button
    {
        bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    Set(ref _checked, value);
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the button, then its click listener hears it.</summary>
        public override bool PerformClick()
        {
            // This always returns true. Android's CompoundButton returns whether a click listener
            // handled the tap.
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// TextOn and TextOff are only stored. Android's ToggleButton shows one of them as its text
        /// whenever Checked changes.
        /// </summary>
        public string TextOn { get; set; }

        public string TextOff { get; set; }
    }

    /// <summary>A radio button checks itself when tapped (it never unchecks itself); its group unchecks the others.</summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public void SetImageResource(int resId) => SetImageDrawable(resId == 0 ? null : Context.Resources.GetDrawable(resId));
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    public class ProgressBar : View
    {
        int _progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; } = true;

        public int Max { get; set; } = 100;

        public int Progress
        {
            get => _progress;
            // Any value is kept as given. Android clamps progress to the range 0 to Max.
            set => Set(ref _progress, value);
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Orientation Orientation { get; set; }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    /// <summary>Radio buttons of which at most one is checked; CheckedChange tells which (or -1).</summary>
    public class RadioGroup : LinearLayout
    {
        int _checkedId = -1;
        bool _updating;

        public RadioGroup(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public int CheckedRadioButtonId => _checkedId;

        public override void AddView(View child, int index, LayoutParams layoutParams)
        {
            base.AddView(child, index, layoutParams);
            // A radio button without an id keeps its id, so Check(button.Id) uses whatever Id
            // holds. Android's RadioGroup gives such a child a generated id.
            if (child is RadioButton button)
            {
                if (button.Checked)
                {
                    Check(button.Id);
                }
                button.CheckedChange += (sender, e) =>
                {
                    if (e.IsChecked && !_updating)
                    {
                        Check(button.Id);
                    }
                };
            }
        }

        public void Check(int id)
        {
            if (id == _checkedId)
            {
                return;
            }
            _updating = true;
            foreach (var button in Enumerable.Range(0, ChildCount).Select(GetChildAt).OfType<RadioButton>())
            {
                button.Checked = button.Id == id;
            }
            _updating = false;
            _checkedId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public void ClearCheck() => Check(-1);

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    /// <summary>The search box: a text field under the framework id search_src_text.</summary>
    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context)
        {
            AddView(new AutoCompleteTextView(context) { Id = Android.Content.Res.Resources.Framework["id/search_src_text"] });
        }
    }
}
