/*
 * Shows the tools page and reports its page view through ITrackingPage; tapping the pill
 * identifier cell pushes a new PillIdMainView each time, so no search state carries over between
 * visits.
 */
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Tools;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Tools.Views
{
    public partial class ToolsView : ContentPage, ITrackingPage
    {
        public ToolsView()
		{
			InitializeComponent();
            pillIdCell.Command = new Command(async () =>
            {
                await Navigation.PushAsync(new PillIdMainView());
            });
        }
        #region METHODS

        public TrackingEvent GetPageViewEvent()
        {
            return new ToolsViewEvent();
        }
        #endregion
    }
}
