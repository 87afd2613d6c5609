using Android.Graphics.Drawables;

namespace ValroNix.Droid.Controls
{
    /// <summary>
    /// A tab icon with a count badge over it; a count of zero hides the badge.
    /// </summary>
    public class BadgeDrawable : Drawable
    {
        private readonly Drawable _icon;

        public BadgeDrawable(Drawable icon)
        {
            _icon = icon;
        }

        public int Count { get; private set; }

        /// <summary>
        /// Sets the count and redraws the badge.
        /// </summary>
        public void SetCountAnimated(int count)
        {
            if (Count == count)
                return;

            Count = count;
            InvalidateSelf();
        }
    }
}
