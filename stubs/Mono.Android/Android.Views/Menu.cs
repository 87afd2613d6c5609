// Stand-in for Android's menus: IMenu and IMenuItem keep their items and state (title, visible, enabled,
// icon); MenuInflater reads the app's Resources/menu/*.xml (android:id gives the app's Resource.Id, title
// and visibility as written); PopupMenu shows its items as a list dialog on the device's screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public interface IMenuItem : IDisposable
    {
        /// <summary>The Java peer's handle (zero once disposed), as every Java object has.</summary>
        IntPtr Handle { get; }
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        string Title { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        Drawable Icon { get; }
        View ActionView { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool isChecked);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetActionView(View view);
        IMenuItem SetActionView(int resId);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(string title);
        void RemoveItem(int id);
        void Clear();
        bool HasVisibleItems { get; }
    }

    /// <summary>A menu of the app: options menu, popup menu or one the code builds.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        readonly Context _context;
        readonly List<MenuItem> _items = new List<MenuItem>();

        public Menu(Context context)
        {
            _context = context;
        }

        public IReadOnlyList<IMenuItem> Items => _items;

        public int Size() => _items.Count;

        public IMenuItem GetItem(int index) => _items[index];

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(_context, itemId, groupId, order, title);
            _items.Add(item);
            return item;
        }

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);

        public void Clear() => _items.Clear();

        public bool HasVisibleItems => _items.Any(i => i.IsVisible);
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        readonly Context _context;

        public MenuItem(Context context, int itemId, int groupId, int order, string title)
        {
            _context = context;
            ItemId = itemId;
            GroupId = groupId;
            Order = order;
            Title = title;
        }

        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string Title { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public Drawable Icon { get; private set; }
        public View ActionView { get; private set; }

        public IMenuItem SetTitle(string title) => Set(() => Title = title);
        public IMenuItem SetVisible(bool visible) => Set(() => IsVisible = visible);
        public IMenuItem SetEnabled(bool enabled) => Set(() => IsEnabled = enabled);
        public IMenuItem SetChecked(bool isChecked) => Set(() => IsChecked = isChecked);
        public IMenuItem SetIcon(int iconRes) => Set(() => Icon = iconRes == 0 ? null : _context.Resources.GetDrawable(iconRes));
        public IMenuItem SetIcon(Drawable icon) => Set(() => Icon = icon);
        public IMenuItem SetActionView(View view) => Set(() => ActionView = view);
        public IMenuItem SetActionView(int resId) => Set(() => ActionView = LayoutInflater.From(_context).Inflate(resId, null));

        IMenuItem Set(Action set)
        {
            set();
            return this;
        }

        public override string ToString() => Title;
    }

    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var element in XDocument.Load(_context.Resources.FindFile(menuRes)).Root.Elements().Where(e => e.Name.LocalName == "item"))
            {
                var id = (string)element.Attribute(AndroidNs + "id");
                var item = menu.Add(0, id == null ? 0 : _context.Resources.GetIdentifier(id.Replace("@+", "").Replace("@", ""), "id", _context.PackageName),
                    (int?)element.Attribute(AndroidNs + "orderInCategory") ?? 0, (string)element.Attribute(AndroidNs + "title"));
                if ((string)element.Attribute(AndroidNs + "visible") == "false")
                {
                    item.SetVisible(false);
                }
                if ((string)element.Attribute(AndroidNs + "enabled") == "false")
                {
                    item.SetEnabled(false);
                }
                var actionLayout = (string)element.Attribute(AndroidNs + "actionLayout");
                if (actionLayout != null)
                {
                    item.SetActionView(_context.Resources.GetIdentifier(actionLayout.Replace("@", ""), "layout", _context.PackageName));
                }
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    /// <summary>A menu anchored to a view; Show puts its visible items on the screen as a list to pick from.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context _context;
        AlertDialog _dialog;

        public PopupMenu(Context context, View anchor)
        {
            _context = context;
            Anchor = anchor;
            Menu = new Views.Menu(context);
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public event EventHandler<DismissEventArgs> DismissEvent;

        public View Anchor { get; }

        public IMenu Menu { get; }

        public MenuInflater MenuInflater => new MenuInflater(_context);

        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);

        public void Show()
        {
            var items = Enumerable.Range(0, Menu.Size()).Select(Menu.GetItem).Where(i => i.IsVisible && i.IsEnabled).ToList();
            var dialog = new AlertDialog.Builder(_context)
                .SetItems(items.Select(i => i.Title).ToArray(), (sender, e) => MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, items[e.Which])))
                .Create();
            dialog.DismissEvent += (sender, e) => DismissEvent?.Invoke(this, new DismissEventArgs(this));
            _dialog = dialog;
            dialog.Show();
        }

        public void Dismiss() => _dialog?.Dismiss();

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }

        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu)
            {
                Menu = menu;
            }

            public PopupMenu Menu { get; }
        }
    }
}
