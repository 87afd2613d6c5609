// Stand-in for Android.Content.Res.Resources: resource ids and names come from the app's Resource class
// (the one its ResourceDesigner attribute names), the files from the Resources folder beside the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Android.Graphics.Drawables;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>The framework's own ids that the app looks up by name.</summary>
        internal static readonly Dictionary<string, int> Framework = new Dictionary<string, int>
        {
            ["id/search_src_text"] = 0x01020400,
            ["id/home"] = Android.Resource.Id.Home,
            ["color/transparent"] = Android.Resource.Color.Transparent
        };

        static Resources _app;

        readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        readonly string _folder;

        Resources(Type resourceClass)
        {
            if (resourceClass == null)
            {
                return;
            }
            _folder = Path.Combine(Path.GetDirectoryName(resourceClass.Assembly.Location), "Resources");
            foreach (var kind in resourceClass.GetNestedTypes())
            {
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var key = kind.Name.ToLowerInvariant() + "/" + field.Name;
                    var id = (int)field.GetValue(null);
                    _ids[key] = id;
                    _names[id] = key;
                }
            }
        }

        internal static Resources App => _app ?? (_app = new Resources(FindResourceClass()));

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var package = defPackage;
            var colon = name.IndexOf(':');
            if (colon >= 0)
            {
                package = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            var key = name.Contains('/') ? name : defType + "/" + name;
            // For the android package only the three names in Framework resolve. Any other
            // framework name gives 0 here, though Android would find it.
            var table = package == "android" ? Framework : _ids;
            return table.TryGetValue(key, out var id) ? id : 0;
        }

        /// <summary>The phone's screen.</summary>
        public Android.Util.DisplayMetrics DisplayMetrics => Android.Util.DisplayMetrics.Phone;

        /// <summary>The framework's colours the app names, by id.</summary>
        static readonly Dictionary<int, Android.Graphics.Color> FrameworkColors = new Dictionary<int, Android.Graphics.Color>
        {
            [Android.Resource.Color.Transparent] = new Android.Graphics.Color(0, 0, 0, 0)
        };

        /// <summary>
        /// Only the framework's transparent colour becomes a real ColorDrawable. Every other id
        /// gives a drawable that holds just the file name and draws nothing, where Android inflates
        /// the actual image or XML drawable.
        /// </summary>
        public Drawable GetDrawable(int id) => FrameworkColors.TryGetValue(id, out var color)
            ? new ColorDrawable(color)
            : new ResourceDrawable(Path.GetFileNameWithoutExtension(FindFile(id)));

        /// <summary>The file behind a resource id, as aapt would have packed it.</summary>
        internal string FindFile(int id)
        {
            if (_folder != null && _names.TryGetValue(id, out var key))
            {
                var kind = key.Substring(0, key.IndexOf('/'));
                var name = key.Substring(kind.Length + 1);
                // The first folder whose name starts with the kind wins. For example, "drawable"
                // may match drawable-hdpi or drawable-mdpi in whatever order the file system lists
                // them, with no choice by density or other qualifiers as Android makes.
                var file = Directory.Exists(_folder)
                    ? Directory.GetDirectories(_folder, kind + "*").SelectMany(Directory.GetFiles)
                        .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                    : null;
                if (file != null)
                {
                    return file;
                }
            }
            throw new NotFoundException(id);
        }

        static Type FindResourceClass()
        {
            var assemblies = AssemblyLoadContext.GetLoadContext(typeof(Resources).Assembly)?.Assemblies ?? AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                var designer = assembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
                if (designer != null && designer.IsApplication)
                {
                    return assembly.GetType(designer.FullName);
                }
            }
            return null;
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(int id) : base("Resource ID #0x" + id.ToString("x"))
            {
            }
        }

        sealed class ResourceDrawable : Drawable
        {
            public ResourceDrawable(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public override string ToString() => Name;
        }
    }
}
