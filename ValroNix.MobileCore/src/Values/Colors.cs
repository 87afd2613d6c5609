/*
 * Defines the app's shared palette as static System.Drawing colors, each built from an alpha value
 * and then red, green and blue, with translucent white and black variants for overlays.
 */
using System.Drawing;

namespace ValroNix.MobileCore.Values
{
    public static class Colors
    {
        public static Color Clear = Color.Transparent;
        /// <summary>
        /// Every entry uses alpha 255 and is fully opaque, except Clear and the FiftyPercent and
        /// SeventyFivePercent variants.
        /// </summary>
        public static Color Orange = Color.FromArgb(255, 248, 158, 30);
        public static Color Blue = Color.FromArgb(255, 63, 165, 222);
        public static Color White = Color.FromArgb(255, 255, 255, 255);
        /// <summary>
        /// Alpha 127 of 255 is about 0.498 opacity and 191 is about 0.749, which the FiftyPercent
        /// and SeventyFivePercent names round to.
        /// </summary>
        public static Color WhiteFiftyPercent = Color.FromArgb(127, 255, 255, 255);
        public static Color WhiteSeventyFivePercent = Color.FromArgb(191, 255, 255, 255);
        public static Color Black = Color.FromArgb(255, 0, 0, 0);
        public static Color BlackFiftyPercent = Color.FromArgb(127, 0, 0, 0);
        public static Color BlackSeventyFivePercent = Color.FromArgb(191, 0, 0, 0);
        public static Color VeryLightGray = Color.FromArgb(255, 247, 247, 247);
        public static Color LightMidGray = Color.FromArgb(255, 199, 200, 202);
        public static Color LightGray = Color.FromArgb(255, 232, 233, 234);
        public static Color MidGray = Color.FromArgb(255, 167, 169, 172);
        public static Color DarkGray = Color.FromArgb(255, 77, 77, 79);
        public static Color BrownGray = Color.FromArgb(255, 77, 77, 79);
        public static Color AlertRed = Color.FromArgb(255, 192, 57, 43);
        public static Color AlertGreen = Color.FromArgb(255, 43, 192, 57);
    }
}
