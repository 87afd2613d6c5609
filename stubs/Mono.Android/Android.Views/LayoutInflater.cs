// Stand-in for Android.Views.LayoutInflater: builds views from the app's Resources/layout/*.xml. A tag
// names a view class (Android.Widget/Views/Webkit for short names, the full class name otherwise);
// android:id="@+id/X" gives the app's Resource.Id.X; text, hint and visibility are set as written.
using System;
using System.Linq;
using System.Runtime.Loader;
using System.Xml.Linq;
using Android.Content;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        readonly Context _context;

        LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            var view = Create(XDocument.Load(_context.Resources.FindFile(resource)).Root);
            if (root == null)
            {
                return view;
            }
            root.AddView(view);
            return root;
        }

        View Create(XElement element)
        {
            var type = FindViewClass(element.Name.LocalName) ?? throw new InvalidOperationException("Binary XML: Error inflating class " + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, _context);
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                view.Id = _context.Resources.GetIdentifier(id.Replace("@+", "").Replace("@", ""), "id", _context.PackageName);
            }
            var visibility = (string)element.Attribute(AndroidNs + "visibility");
            if (visibility != null)
            {
                view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            }
            if (view is TextView text)
            {
                text.Text = (string)element.Attribute(AndroidNs + "text");
                text.Hint = (string)element.Attribute(AndroidNs + "hint");
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }

        static Type FindViewClass(string tag)
        {
            if (!tag.Contains('.'))
            {
                var platform = typeof(View).Assembly;
                return new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                    .Select(ns => platform.GetType(ns + tag)).FirstOrDefault(t => t != null);
            }
            return AssemblyLoadContext.GetLoadContext(typeof(View).Assembly).Assemblies
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase));
        }
    }
}
