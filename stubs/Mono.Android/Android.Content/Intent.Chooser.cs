// Stand-in for more of Intent: an intent built up step by step (action, categories, a stream extra), and
// the chooser that wraps a target intent (the phone shows its apps for the target; the host sees the
// target among the chooser's extras).
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public partial class Intent
    {
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly List<string> _categories = new List<string>();

        public Intent()
        {
        }

        public ICollection<string> Categories => _categories;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!_categories.Contains(category))
            {
                _categories.Add(category);
            }
            return this;
        }

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.OS
{
    /// <summary>What can be put into an intent or bundle whole.</summary>
    public interface IParcelable
    {
    }
}
