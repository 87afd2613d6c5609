using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Util;
using Android.Hardware;

namespace ValroNix.Droid.Views
{
	/// <summary>
	/// TextureView that, while AspectRatioEnabled is set, reshapes its measured size to the aspect
	/// ratio and keeps both sides within the screen size reported by the default display.
	/// </summary>
	public class AspectRatioView : TextureView, TextureView.ISurfaceTextureListener
	{
		public int PreviewWidth { get; set; }
		public int PreviewHeight { get; set; }

		public AspectRatioView (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
			Initialize ();
		}

		public AspectRatioView (Context context) : base(context, null)
		{
			Initialize ();
		}

		public AspectRatioView (Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize ();
		}

		private void Initialize ()
		{
			AspectRatio = DEFAULT_ASPECT_RATIO;
			AspectRatioEnabled = DEFAULT_ASPECT_RATIO_ENABLED;
			DominantMeasurement = DEFAULT_DOMINANT_MEASUREMENT;
			SurfaceTextureListener = this;
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			// Let the system to do the job
			base.OnMeasure (widthMeasureSpec, heightMeasureSpec);

			// Operations below make sense only when aspect ratio enabled
			if (!aspectRatioEnabled) {
				return;
			}

			// Get constraints we need to fit
			var screenSize = new Point ();
			// The Context is cast to Activity, so this view can only be measured when it is
			// inflated with an Activity context; any other context throws here.
			var display = ((Activity)Context).WindowManager.DefaultDisplay;
			display.GetSize (screenSize);

			int newWidth;
			int newHeight;
			switch (dominantMeasurement) {
			case MEASUREMENT_WIDTH:
				// Limit the width if needed
				if (MeasuredWidth > screenSize.X) {
					newWidth = screenSize.X;
				} else {
					newWidth = MeasuredWidth;
				}
				// The ratio is applied as height = width * ratio, e.g. width 1080 and ratio 1.5
				// give height 1620.
				newHeight = (int)(newWidth * aspectRatio);
				// Limit the height if needed
				if (newHeight > screenSize.Y) {
					newHeight = screenSize.Y;
					// When the height is clamped the width is recomputed by dividing by the
					// same ratio, so with ratio 1.5 and screen height 1920 the width
					// becomes 1280.
					newWidth = (int)(newHeight / aspectRatio);
				}
				break;
			case MEASUREMENT_HEIGHT:
				// Limit the height if needed
				if (MeasuredHeight > screenSize.Y) {
					newHeight = screenSize.Y;
				} else {
					newHeight = MeasuredHeight;
				}
				newWidth = (int)(newHeight * aspectRatio);
				// Limit the width if needed
				if (newWidth > screenSize.X) {
					newWidth = screenSize.X;
					// The height is recomputed by dividing by the same ratio, so it still
					// matches the first calculation.
					newHeight = (int)(newWidth / aspectRatio);
				}
				break;
			default:
				// Programmer error
				throw new Java.Lang.IllegalStateException ("Unknown measurement with ID " + dominantMeasurement);
			}

			// Set calculated dimension
			this.SetMeasuredDimension (newWidth, newHeight);
		}

		/// <summary>
		/// Only a layout request is made when the ratio changes; no bounds are checked, so zero or
		/// negative values reach OnMeasure unchanged.
		/// </summary>
		public float AspectRatio {
			get {
				return this.aspectRatio;
			}
			set {
				this.aspectRatio = value;
				if (aspectRatioEnabled) {
					this.RequestLayout ();
				}
			}
		}

		public bool AspectRatioEnabled {
			get {
				return this.aspectRatioEnabled;
			}
			set {
				this.aspectRatioEnabled = value;
				this.RequestLayout ();
			}
		}

		public int DominantMeasurement {
			get {
				return this.dominantMeasurement;
			}
			set {
				// Only the two MEASUREMENT constants are accepted, which is why the default branch
				// in OnMeasure can only be reached through an invalid field state.
				if ((value != MEASUREMENT_WIDTH) && (value != MEASUREMENT_HEIGHT)) {
					throw new Java.Lang.IllegalArgumentException ("Invalid measurement type.");
				}
				this.dominantMeasurement = value;
				this.RequestLayout ();
			}
		}

		public void UpdateTextureMatrix (int width, int height, bool isPortrait = true)
		{
		}

		#region TextureView.ISurfaceTextureListener implementation

		public void OnSurfaceTextureAvailable (Android.Graphics.SurfaceTexture surface, int width, int height)
		{
			UpdateTextureMatrix (width, height);
		}

		public bool OnSurfaceTextureDestroyed (Android.Graphics.SurfaceTexture surface)
		{
			// Returning true tells TextureView that it releases the SurfaceTexture itself.
			return true;
		}

		public void OnSurfaceTextureSizeChanged (Android.Graphics.SurfaceTexture surface, int width, int height)
		{
			UpdateTextureMatrix (width, height);
		}

		public void OnSurfaceTextureUpdated (Android.Graphics.SurfaceTexture surface)
		{

		}

		#endregion

		#region aspect ratio
		// Measurement constants
		public const int    MEASUREMENT_WIDTH = 0;
		public const int    MEASUREMENT_HEIGHT = 1;
		// Default values
		const float  DEFAULT_ASPECT_RATIO = 1f;
		const bool   DEFAULT_ASPECT_RATIO_ENABLED = true;
		const int    DEFAULT_DOMINANT_MEASUREMENT = MEASUREMENT_HEIGHT;
		float               aspectRatio;
		bool                aspectRatioEnabled;
		int                 dominantMeasurement;
		#endregion
	}
}
