// Stand-in for Splat's Android helpers: System.Drawing colours as Android.Graphics colours, and Splat
// bitmaps as Android drawables.
namespace Splat
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToNative(this System.Drawing.Color color) =>
            new global::Android.Graphics.Color(color.R, color.G, color.B, color.A);
    }

    public static class BitmapMixins
    {
        /// <summary>The image decoded into an Android bitmap drawable.</summary>
        public static global::Android.Graphics.Drawables.Drawable ToNative(this IBitmap bitmap)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                bitmap.Save(CompressedBitmapFormat.Png, 1, stream).GetAwaiter().GetResult();
                var data = stream.ToArray();
                return new global::Android.Graphics.Drawables.BitmapDrawable(null, global::Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length, null));
            }
        }
    }
}
