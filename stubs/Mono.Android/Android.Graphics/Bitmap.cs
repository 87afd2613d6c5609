// Stand-in for Android.Graphics.Bitmap and BitmapFactory: real pixels, held by SkiaSharp. Bitmaps are
// created, copied, cropped through a matrix, scaled, decoded from PNG/JPEG bytes and compressed to real
// PNG/JPEG bytes. A drawable resource that is not an image file (the app's drawables are XML
// placeholders) decodes to a small bitmap of its shape's solid colour, or a blank one.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        SKBitmap _pixels;

        internal Bitmap(SKBitmap pixels)
        {
            _pixels = pixels;
            Width = pixels.Width;
            Height = pixels.Height;
        }

        public int Width { get; }

        public int Height { get; }

        internal bool IsRecycled => _pixels == null;

        internal SKBitmap Pixels => _pixels ?? throw new Java.Lang.IllegalStateException("Can't use a recycled bitmap");

        /// <summary>A clear bitmap. The pixels are kept as 32-bit colour whatever the config asks.</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }
            var pixels = NewPixels(width, height);
            pixels.Erase(SKColors.Transparent);
            return new Bitmap(pixels);
        }

        /// <summary>A copy of the source (Android may hand back the source itself; a copy is always safe).</summary>
        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Pixels.Copy());

        /// <summary>The part of source at (x, y) of width by height, transformed by m (rotate, scale).</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0)
            {
                throw new Java.Lang.IllegalArgumentException("x and y must be >= 0");
            }
            if (width <= 0 || height <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }
            if (x + width > source.Width)
            {
                throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width()");
            }
            if (y + height > source.Height)
            {
                throw new Java.Lang.IllegalArgumentException("y + height must be <= bitmap.height()");
            }
            var matrix = m?.Value ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            var pixels = NewPixels(Math.Max(1, (int)Math.Round(bounds.Width)), Math.Max(1, (int)Math.Round(bounds.Height)));
            pixels.Erase(SKColors.Transparent);
            using (var canvas = new SKCanvas(pixels))
            using (var image = SKImage.FromBitmap(source.Pixels))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(in matrix);
                canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), Sampling(filter), null);
            }
            return new Bitmap(pixels);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }
            var pixels = NewPixels(dstWidth, dstHeight);
            pixels.Erase(SKColors.Transparent);
            using (var canvas = new SKCanvas(pixels))
            using (var image = SKImage.FromBitmap(src.Pixels))
            {
                canvas.DrawImage(image, new SKRect(0, 0, src.Width, src.Height), new SKRect(0, 0, dstWidth, dstHeight), Sampling(filter), null);
            }
            return new Bitmap(pixels);
        }

        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Pixels.Copy());

        /// <summary>Writes the pixels as PNG (lossless; quality is ignored) or JPEG of the given quality.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Pixels.Encode(format.Format, Math.Max(0, Math.Min(100, quality))))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                return true;
            }
        }

        /// <summary>Frees the pixels; the bitmap can no longer be drawn or compressed.</summary>
        public void Recycle()
        {
            _pixels?.Dispose();
            _pixels = null;
        }

        internal static SKBitmap NewPixels(int width, int height) =>
            new SKBitmap(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul));

        static SKSamplingOptions Sampling(bool filter) => filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);

        public sealed class Config : Java.Lang.Object
        {
            Config()
            {
            }

            public static Config Argb4444 { get; } = new Config();

            public static Config Argb8888 { get; } = new Config();
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>Decodes an image file; null when the bytes are no image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var pixels = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return pixels == null ? null : new Bitmap(pixels);
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts) =>
            Task.Run(() => DecodeByteArray(data, offset, length, opts));

        /// <summary>An image resource's pixels; a drawable that is no image file gives a small blank bitmap.</summary>
        public static Bitmap DecodeResource(Resources res, int id)
        {
            var file = res.FindFile(id);
            var pixels = System.IO.Path.GetExtension(file).ToLowerInvariant() == ".xml" ? null : SKBitmap.Decode(file);
            if (pixels == null)
            {
                pixels = Bitmap.NewPixels(PlaceholderSize, PlaceholderSize);
                var solid = System.Xml.Linq.XDocument.Load(file).Descendants("solid").Select(e => (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == "color")).FirstOrDefault();
                pixels.Erase(solid != null && SKColor.TryParse(solid, out var color) ? color : SKColors.Transparent);
            }
            return new Bitmap(pixels);
        }

        const int PlaceholderSize = 48;

        public class Options : Java.Lang.Object
        {
            public bool InMutable { get; set; }
        }
    }
}
