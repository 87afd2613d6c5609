using ValroNix.Core.Tracking.Events;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValroNix.Core.Tracking.Interfaces
{
    /// <summary>
    /// Allows composite pages to treat modal pages as an inner page
    /// </summary>
    internal interface ITrackingModalPage: ITrackingPage
    {
        /// <summary>
        /// The callback receives the dismissed Page and stays null until a caller sets it.
        /// </summary>
        Action<Page> Dismissed { get; set; }

        Task DismissPage();
    }
}
