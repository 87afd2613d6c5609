/*
 * Notifications tab page built on MessagesPage; for page-view tracking it returns a new
 * MessagesViewEvent on each call.
 */
using ValroNix.Core.Controls;
using ValroNix.Core.Controls.Interfaces;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Messages;
using ValroNix.Core.Tracking.Interfaces;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Messages.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MessagesView : MessagesPage, ITrackingPage
	{
		public MessagesView()
		{
			InitializeComponent();
		}

    #region RentarelNetTracking

    public TrackingEvent GetPageViewEvent()
    {
      return new MessagesViewEvent();
    }

    #endregion
	}
}
