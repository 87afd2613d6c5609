/*
 * A WebView that exposes a bindable Uri property, defaulting to null, with one-way binding.
 */
using System;
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class BrowserWebView : WebView
    {
        /// <summary>
        /// Registered under the name Uri, so XAML and bindings can set it like any other bindable
        /// property.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(BrowserWebView), null, BindingMode.OneWay, null, null, null, null);

        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
