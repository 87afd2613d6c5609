// Stand-in for UrlImageViewHelper: SetUrlDrawable shows the default drawable (if any), then fetches the
// image at the URL (HttpClient; a copy kept in the app's cache folder serves it again while younger than
// the cache duration), decodes it and shows it in the view as a BitmapDrawable, on the main looper. A
// view given another URL in the meantime (a reused grid cell) keeps the newer one; a failed fetch leaves
// the default.
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;

namespace Koush
{
    public static class UrlImageViewHelper
    {
        static readonly HttpClient Http = new HttpClient();
        static readonly ConditionalWeakTable<ImageView, string> Wanted = new ConditionalWeakTable<ImageView, string>();

        public static void SetUrlDrawable(this ImageView imageView, string url, Drawable defaultDrawable, long cacheDurationMs)
        {
            Wanted.AddOrUpdate(imageView, url);
            if (defaultDrawable != null)
            {
                imageView.SetImageDrawable(defaultDrawable);
            }
            var cache = System.IO.Path.Combine(imageView.Context.CacheDir.AbsolutePath, "UrlImages",
                Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))));
            var main = new Handler(Looper.MainLooper);
            Task.Run(async () =>
            {
                try
                {
                    byte[] bytes;
                    if (File.Exists(cache) && DateTime.UtcNow - File.GetLastWriteTimeUtc(cache) < TimeSpan.FromMilliseconds(cacheDurationMs))
                    {
                        bytes = File.ReadAllBytes(cache);
                    }
                    else
                    {
                        bytes = await Http.GetByteArrayAsync(url);
                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(cache));
                        File.WriteAllBytes(cache, bytes);
                    }
                    var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, null);
                    if (bitmap != null)
                    {
                        main.Post(() =>
                        {
                            if (Wanted.TryGetValue(imageView, out var wanted) && wanted == url)
                            {
                                imageView.SetImageDrawable(new BitmapDrawable(imageView.Context.Resources, bitmap));
                            }
                        });
                    }
                }
                catch (HttpRequestException)
                {
                }
                catch (IOException)
                {
                }
            });
        }
    }
}
