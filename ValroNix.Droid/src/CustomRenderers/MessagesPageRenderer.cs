/*
 * Registers MessagesPageRenderer for MessagesPage. All of its behaviour comes from
 * BasePageRenderer, which adds nothing to PageRenderer.
 */
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using ValroNix;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.MessagesPage), typeof(ValroNix.Droid.CustomRenderers.MessagesPageRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    /// <summary>
    /// Page renderer that only inherits BasePageRenderer.
    /// </summary>
    public class MessagesPageRenderer : BasePageRenderer
    {

        /// <summary>
        /// Passes the context straight to the base constructor, which Xamarin.Forms uses to create
        /// the renderer.
        /// </summary>
        public MessagesPageRenderer(Context context) : base(context) 
        {
        }   
    }
}
