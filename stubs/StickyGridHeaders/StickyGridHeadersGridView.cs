// Stand-in for StickyGridHeaders: a grid whose adapter sorts its items into sections, each under a header
// view the adapter gives. After each layout the grid puts every section's header before the section's
// first item; item positions (clicks, rows) stay the adapter's own, as the library reports them.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Com.Tonicartos.Widget.Stickygridheaders
{
    public interface IStickyGridHeadersBaseAdapter : IListAdapter
    {
        int NumHeaders { get; }

        int GetCountForHeader(int header);

        View GetHeaderView(int position, View convertView, ViewGroup parent);
    }

    public class StickyGridHeadersGridView : GridView
    {
        readonly Dictionary<int, View> _headers = new Dictionary<int, View>();

        public StickyGridHeadersGridView(Context context) : base(context)
        {
        }

        public StickyGridHeadersGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnLayoutDone()
        {
            if (Adapter is IStickyGridHeadersBaseAdapter sections)
            {
                var index = 0;
                for (var header = 0; header < sections.NumHeaders; header++)
                {
                    _headers.TryGetValue(header, out var old);
                    var view = sections.GetHeaderView(header, old, this);
                    _headers[header] = view;
                    if (view.Parent is ViewGroup parent)
                    {
                        parent.RemoveView(view);
                    }
                    AddView(view, index);
                    index += 1 + sections.GetCountForHeader(header);
                }
            }
            base.OnLayoutDone();
        }
    }
}
