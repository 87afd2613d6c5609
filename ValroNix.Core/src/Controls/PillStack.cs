/*
 * StackLayout carrying product details as plain properties. Changing them raises no notifications
 * and updates nothing.
 */
using System;
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class PillStack : StackLayout
    {
        public string ProductName { get; set; }
        public string CompanyName { get; set; }
        public string OffMarket { get; set; }
        public Uri ProductImageSource { get; set; }
    }
}
