// Stand-in for Android.Text.Html: FromHtml turns markup into its plain text (line breaks for blocks),
// keeping each <a href> as a link span (URLSpan) that a text view with LinkMovementMethod follows on a tap.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Text.Style;

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var links = Regex.Matches(source ?? "", "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase)
                .Select(m => new URLSpan(WebUtility.HtmlDecode(m.Groups[1].Value))).ToList();
            var text = Regex.Replace(source ?? "", @"<\s*(br|/p|/div|/li|/h\d)\s*/?>", "\n", RegexOptions.IgnoreCase);
            return new Spanned(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).Trim(), links);
        }

        internal sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string _text;

            public Spanned(string text, IReadOnlyList<URLSpan> links)
            {
                _text = text;
                Links = links;
            }

            /// <summary>The text's links, in the order they stand.</summary>
            public IReadOnlyList<URLSpan> Links { get; }

            public override string ToString() => _text;
        }
    }
}

namespace Android.Text.Style
{
    /// <summary>A link of a text: a click on it opens its address (the view intent), as Android's does.</summary>
    public class URLSpan : Java.Lang.Object
    {
        public URLSpan(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public void OnClick(Android.Views.View widget) =>
            widget.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(Url)));
    }
}
