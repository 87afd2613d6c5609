// Stand-in for the Android.Widget views 002 touches: they keep what is set on them and raise
// PropertyChanged for Text and Checked; nothing is drawn.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string _text;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        public string Hint { get; set; }

        public float TextSize { get; private set; } = 14;

        public Typeface Typeface { get; set; } = Typeface.Default;

        public Color? TextColor { get; private set; }

        public bool TextIsSelectable { get; private set; }

        public void SetText(string text, BufferType type) => Text = text;

        /// <summary>Sizes are kept in sp; this device has a density of 1.</summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        public void SetTypeface(Typeface typeface, TypefaceStyle style) => Typeface = style == typeface?.Style ? typeface :
            style == TypefaceStyle.Bold ? Typeface.DefaultBold : Typeface.Default;

        public void SetTextColor(Color color) => TextColor = color;

        public void SetTextIsSelectable(bool selectable) => TextIsSelectable = selectable;

        public sealed class BufferType : Java.Lang.Object
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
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

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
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

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }
    }
}
