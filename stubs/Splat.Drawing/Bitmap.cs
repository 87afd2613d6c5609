// Stand-in for Splat's IBitmap and BitmapLoader, written from the callers. A loaded bitmap keeps
// the encoded image as it came; its size is read from the PNG or JPEG header.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Splat
{
    public enum CompressedBitmapFormat
    {
        Png,
        Jpeg,
    }

    public interface IBitmap : IDisposable
    {
        float Width { get; }

        float Height { get; }

        /// <summary>Writes the image as it was loaded.</summary>
        Task Save(CompressedBitmapFormat format, float quality, Stream target);
    }

    public interface IBitmapLoader
    {
        Task<IBitmap> Load(Stream sourceStream, float? desiredWidth, float? desiredHeight);
    }

    public static class BitmapLoader
    {
        public static IBitmapLoader Current { get; set; } = new EncodedBitmapLoader();
    }

    public class EncodedBitmapLoader : IBitmapLoader
    {
        public async Task<IBitmap> Load(Stream sourceStream, float? desiredWidth, float? desiredHeight)
        {
            var buffer = new MemoryStream();
            await sourceStream.CopyToAsync(buffer);
            return new EncodedBitmap(buffer.ToArray(), desiredWidth, desiredHeight);
        }
    }

    public class EncodedBitmap : IBitmap
    {
        public EncodedBitmap(byte[] data, float? desiredWidth = null, float? desiredHeight = null)
        {
            Data = data;
            var size = ReadSize(data) ?? throw new NotSupportedException("Not a PNG or JPEG image.");
            Width = desiredWidth ?? size.Item1;
            Height = desiredHeight ?? size.Item2;
        }

        public byte[] Data { get; }

        public float Width { get; }

        public float Height { get; }

        public Task Save(CompressedBitmapFormat format, float quality, Stream target)
        {
            // Format and quality are ignored and the loaded bytes are written as they are, so a
            // PNG saved as Jpeg stays PNG; Splat re-encodes the bitmap into the format asked for.
            return target.WriteAsync(Data, 0, Data.Length);
        }

        /// <summary>
        /// Does nothing here; Splat's platform bitmaps release their native image on Dispose.
        /// </summary>
        public void Dispose()
        {
        }

        static Tuple<int, int> ReadSize(byte[] d)
        {
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
                return Tuple.Create(BigEndian(d, 16, 4), BigEndian(d, 20, 4));

            // JPEG: walk the segments to a start-of-frame marker (C0-CF except C4, C8, CC).
            for (var i = 2; d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length; i += 2 + BigEndian(d, i + 2, 2))
            {
                var marker = d[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return Tuple.Create(BigEndian(d, i + 7, 2), BigEndian(d, i + 5, 2));
            }
            return null;
        }

        static int BigEndian(byte[] d, int offset, int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++)
                value = (value << 8) | d[offset + i];
            return value;
        }
    }
}
