// Stand-in for Android.Widget.ListView and its adapters: the list holds an adapter and asks it for rows.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        event EventHandler DataSetChanged;
    }

    public class ListView : ViewGroup
    {
        IListAdapter _adapter;

        public ListView(Context context) : base(context)
        {
        }

        public int DividerHeight { get; set; } = 1;

        public IListAdapter Adapter
        {
            get => _adapter;
            set => Set(ref _adapter, value);
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public event EventHandler DataSetChanged;

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }
}
