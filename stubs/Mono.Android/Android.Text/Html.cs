// Stand-in for Android.Text.Html: FromHtml turns markup into its plain text (line breaks for blocks).
using System.Net;
using System.Text.RegularExpressions;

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
            var text = Regex.Replace(source ?? "", @"<\s*(br|/p|/div|/li|/h\d)\s*/?>", "\n", RegexOptions.IgnoreCase);
            return new Spanned(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).Trim());
        }

        sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string _text;

            public Spanned(string text)
            {
                _text = text;
            }

            public override string ToString() => _text;
        }
    }
}
