/*
 * Tints an ImageButton toward a highlight colour while it is pressed and back again when it is
 * released, by animating a colour filter over 250 ms. Each Down, Up or Cancel builds a new
 * ValueAnimator whose fraction runs from 0 to 1 and feeds BlendColors, which mixes the two stored
 * colours channel by channel.
 */
using System;
using Android.Animation;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Color = Android.Graphics.Color;

namespace ValroNix.Droid.Views
{
    public class ImageButtonTouchColorChangeListener : Java.Lang.Object, View.IOnTouchListener
    {
        private Color _standard;
        private Color _highlighted;

        public ImageButtonTouchColorChangeListener(Color standard, Color highlighted)
        {
            _standard = standard;
            _highlighted = highlighted;
        }

        #region IOnTouchListener implementation

        /// <summary>
        /// Returns false in every case, so the touch is never consumed and the button's own
        /// handling, such as clicks, still runs; views that are not ImageButtons are ignored.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            var imageButton = v as ImageButton;

            if (imageButton == null)
            {
                return false;
            }

            ValueAnimator colorAnim = ValueAnimator.OfFloat(0.0f, 1.0f);

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    
                    colorAnim.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs ae) =>
                    {
                        // Down blends from standard to highlighted; the Up and Cancel branch swaps
                        // the two arguments to fade back.
                        Color color = new Color(BlendColors((int)_standard, (int)_highlighted,
                          (System.Single)ae.Animation.AnimatedFraction));
                        imageButton.SetColorFilter(color, Android.Graphics.PorterDuff.Mode.SrcAtop);
                        imageButton.Invalidate();
                    };
                    colorAnim.SetDuration(250).Start();
                    break;

                case MotionEventActions.Up:
                case MotionEventActions.Cancel:

                    colorAnim.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs ae) =>
                    {
                        Color color = new Color(BlendColors((int)_highlighted, (int)_standard,
                                                            (System.Single)ae.Animation.AnimatedFraction));
                        imageButton.SetColorFilter(color, Android.Graphics.PorterDuff.Mode.SrcAtop);
                        imageButton.Invalidate();
                    };
                    colorAnim.SetDuration(250).Start();

                    break;
            }

            return false;
        }

        #endregion

        #region Auxiliary functions

        /// <summary>
        /// Linear mix per channel, truncated to int: with a from red of 200, a to red of 100 and
        /// ratio 0.25, r = 100*0.25 + 200*0.75 = 175. Alpha is not carried over; Color.Rgb returns
        /// an opaque colour.
        /// </summary>
        private int BlendColors(int from, int to, float ratio)
        {
            float inverseRatio = 1 - ratio;
            float r = Color.GetRedComponent(to) * ratio + Color.GetRedComponent(from) * inverseRatio;
            float g = Color.GetGreenComponent(to) * ratio + Color.GetGreenComponent(from) * inverseRatio;
            float b = Color.GetBlueComponent(to) * ratio + Color.GetBlueComponent(from) * inverseRatio;
            return (int)Color.Rgb((int)r, (int)g, (int)b);
        }

        #endregion
    }
}
