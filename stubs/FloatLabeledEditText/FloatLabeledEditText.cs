// Stand-in for the float-labelled text field: a text field whose hint stays above it as its label once
// text is typed; the screens use it as an EditText.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace EightBot.Droid.FloatLabeledEditText
{
    public class FloatLabeledEditText : EditText
    {
        public FloatLabeledEditText(Context context) : base(context)
        {
        }

        public FloatLabeledEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
