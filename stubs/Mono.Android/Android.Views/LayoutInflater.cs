// Stand-in for Android.Views.LayoutInflater: builds views from the app's Resources/layout/*.xml. A tag
// names a view class (Android.Widget/Views/Webkit for short names, the full class name otherwise), made
// with its (Context, IAttributeSet) constructor where it has one; android:id="@+id/X" gives the app's
// Resource.Id.X; text, hint, visibility, enabled, checked, background, imeOptions and a password inputType are set as written.
using System;
using System.Linq;
using System.Runtime.Loader;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views.InputMethods;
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

        public Context Context => _context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(XDocument.Load(_context.Resources.FindFile(resource)).Root);
            // When not attaching, root is ignored here, while Android's inflater still uses it to
            // give the view its layout params.
            if (root == null || !attachToRoot)
            {
                return view;
            }
            root.AddView(view);
            return root;
        }

        View Create(XElement element)
        {
            // A class that is not found throws InvalidOperationException here, where Android
            // throws InflateException.
            var type = FindViewClass(element.Name.LocalName) ?? throw new InvalidOperationException("Binary XML: Error inflating class " + element.Name.LocalName);
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                ? Activator.CreateInstance(type, _context, new XmlAttributeSet(element))
                : Activator.CreateInstance(type, _context));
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
            var background = (string)element.Attribute(AndroidNs + "background");
            if (background != null)
            {
                view.SetBackgroundResource(_context.Resources.GetIdentifier(background.Substring(1), "drawable", _context.PackageName));
            }
            if ((string)element.Attribute(AndroidNs + "enabled") == "false")
            {
                view.Enabled = false;
            }
            if (view is TextView text)
            {
                text.Text = (string)element.Attribute(AndroidNs + "text");
                text.Hint = (string)element.Attribute(AndroidNs + "hint");
                // Of inputType only textPassword is read; Android parses every inputType value.
                if ((string)element.Attribute(AndroidNs + "inputType") == "textPassword")
                {
                    text.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                }
                var ime = (string)element.Attribute(AndroidNs + "imeOptions");
                if (ime != null && ime.StartsWith("action"))
                {
                    text.ImeOptions = (ImeAction)Enum.Parse(typeof(ImeAction), ime.Substring("action".Length), true);
                }
            }
            if (view is CompoundButton button && (string)element.Attribute(AndroidNs + "checked") == "true")
            {
                button.Checked = true;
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
            var context = AssemblyLoadContext.GetLoadContext(typeof(View).Assembly);
            var found = Find(context, tag);
            if (found == null)
            {
                // A view library the app has not touched yet is loaded, as the app's APK holds it.
                foreach (var reference in context.Assemblies.SelectMany(a => a.GetReferencedAssemblies()).ToList())
                {
                    try
                    {
                        context.LoadFromAssemblyName(reference);
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                found = Find(context, tag);
            }
            return found;
        }

        static Type Find(AssemblyLoadContext context, string tag) => context.Assemblies
            .SelectMany(a =>
            {
                try
                {
                    return a.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    return e.Types.Where(t => t != null).ToArray();
                }
            })
            .FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase));

        /// <summary>The attributes a layout element gives its view.</summary>
        sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly XElement _element;

            public XmlAttributeSet(XElement element)
            {
                _element = element;
            }

            public int AttributeCount => _element.Attributes().Count();

            public string GetAttributeValue(string namespaceUri, string name) => (string)_element.Attribute(XName.Get(name, namespaceUri ?? ""));
        }
    }
}

namespace Android.Util
{
    /// <summary>The attributes a layout gives a view it inflates.</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeValue(string namespaceUri, string name);
    }
}
