/*
 * Shows a list of arbitrary objects as two-line rows and edits that list in place. GetView reads
 * two named properties from each item by reflection. Move and Remove change the shared list and
 * refresh the rows, then call the optional SaveListOrder or DeleteRow callback.
 */
using System;
using System.Collections;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ValroNix.Droid.Adapters
{
    /// <summary>
    /// Rows of the DraggableListView: each item's mainText property over its detailText property.
    /// Moves and deletes change the Forms list's own items, then tell the Forms side.
    /// </summary>
    public class DraggableListAdapter : BaseAdapter<object>
    {
        private readonly Activity _context;
        private readonly IList _items;
        private readonly string _mainText;
        private readonly string _detailText;

        /// <summary>
        /// items is stored as given, not copied, so each move or delete made here lands in the
        /// caller's list.
        /// </summary>
        public DraggableListAdapter(Activity context, IList items, string mainText, string detailText)
        {
            _context = context;
            _items = items;
            _mainText = mainText;
            _detailText = detailText;
        }

        public Action<IList> SaveListOrder { get; set; }

        public Action<int, object> DeleteRow { get; set; }

        public override int Count => _items.Count;

        public override object this[int position] => _items[position];

        /// <summary>
        /// Ids are just positions, so after a move an id follows the row's place, not its item.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _items[position];
            var row = new LinearLayout(_context);
            row.AddView(new TextView(_context) { Text = Read(item, _mainText) });
            row.AddView(new TextView(_context) { Text = Read(item, _detailText) });
            return row;
        }

        /// <summary>
        /// to is counted after the removal. For example, with [A, B, C], Move(0, 2) first gives [B,
        /// C] and then [B, C, A].
        /// </summary>
        public void Move(int from, int to)
        {
            var item = _items[from];
            _items.RemoveAt(from);
            _items.Insert(to, item);
            NotifyDataSetChanged();
            SaveListOrder?.Invoke(_items);
        }

        public void Remove(int position)
        {
            var item = _items[position];
            _items.RemoveAt(position);
            NotifyDataSetChanged();
            DeleteRow?.Invoke(position, item);
        }

        /// <summary>
        /// An empty property name shows the item's own ToString. A null item, a missing property or
        /// a null value gives null text.
        /// </summary>
        private static string Read(object item, string property)
        {
            if (string.IsNullOrEmpty(property))
                return item?.ToString();

            return item?.GetType().GetProperty(property)?.GetValue(item)?.ToString();
        }
    }
}
