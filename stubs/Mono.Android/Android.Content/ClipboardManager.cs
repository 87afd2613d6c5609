// Stand-in for Android.Content.ClipboardManager and ClipData: the device's one clipboard.
using System;

namespace Android.Content
{
    public class ClipboardManager : Java.Lang.Object
    {
        ClipData _primaryClip;

        public event EventHandler PrimaryClipChanged;

        public ClipData PrimaryClip
        {
            get => _primaryClip;
            set
            {
                _primaryClip = value;
                PrimaryClipChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Text
        {
            get => _primaryClip?.GetItemAt(0).Text;
            set => PrimaryClip = ClipData.NewPlainText(null, value);
        }
    }

    public class ClipData : Java.Lang.Object
    {
        readonly Item _item;

        ClipData(Item item)
        {
            _item = item;
        }

        /// <summary>
        /// The label is dropped in this stub, while Android keeps it in the clip's description; the
        /// clip also always holds exactly one item.
        /// </summary>
        public static ClipData NewPlainText(string label, string text) => new ClipData(new Item(text));

        public int ItemCount => 1;

        public Item GetItemAt(int index) => index == 0 ? _item : throw new IndexOutOfRangeException();

        public class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }
}
