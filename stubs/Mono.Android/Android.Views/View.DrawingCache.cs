// Stand-in for View's drawing cache: a bitmap of the view's measured size that the view draws itself
// into (what it draws is what its Draw override paints; a plain view leaves it clear).
using Android.Graphics;

namespace Android.Views
{
    public partial class View
    {
        Bitmap _drawingCache;

        public bool DrawingCacheEnabled { get; set; }

        /// <summary>Built on the spot while the cache is enabled; null for a view with no size.</summary>
        public Bitmap DrawingCache
        {
            get
            {
                if (DrawingCacheEnabled)
                {
                    BuildDrawingCache();
                }
                return _drawingCache;
            }
        }

        public void BuildDrawingCache()
        {
            _drawingCache = null;
            if (MeasuredWidth > 0 && MeasuredHeight > 0)
            {
                _drawingCache = Bitmap.CreateBitmap(MeasuredWidth, MeasuredHeight, Bitmap.Config.Argb8888);
                using (var canvas = new Canvas(_drawingCache))
                {
                    Draw(canvas);
                }
            }
        }
    }
}
