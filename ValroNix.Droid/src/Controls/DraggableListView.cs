using Android.App;
using Android.Content;
using Android.Widget;
using ValroNix.Droid.Adapters;

namespace ValroNix.Droid.Controls
{
    /// <summary>
    /// The native list behind the Forms DraggableListView. A row dragged to a new place moves there;
    /// when DeleteEnabled, a row can be deleted once the user confirms it.
    /// </summary>
    public class DraggableListView : ListView
    {
        public DraggableListView(Context context) : base(context)
        {
        }

        public bool DeleteEnabled { get; set; }

        public string TitleForDeleteConfirmation { get; set; }

        /// <summary>
        /// Rows sit flush, as the drag handles draw their own separators.
        /// </summary>
        public void Initialize()
        {
            DividerHeight = 0;
        }

        /// <summary>
        /// The end of a drag: the row picked up at from is dropped at to.
        /// </summary>
        public void MoveRow(int from, int to)
        {
            (Adapter as DraggableListAdapter)?.Move(from, to);
        }

        /// <summary>
        /// Asks under TitleForDeleteConfirmation before the row is deleted.
        /// </summary>
        public void DeleteRow(int position)
        {
            if (!DeleteEnabled || !(Adapter is DraggableListAdapter adapter))
                return;

            new AlertDialog.Builder(Context)
                .SetTitle(TitleForDeleteConfirmation)
                .SetPositiveButton(TitleForDeleteConfirmation, (sender, e) => adapter.Remove(position))
                .SetNegativeButton("Cancel", null)
                .Show();
        }
    }
}
