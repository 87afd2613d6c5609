/*
 * Tips page popped from the modal stack when its image is tapped, after first invoking the
 * Dismissed callback with itself; GetPageViewEvent supplies its tracking event.
 */
using System;

using Xamarin.Forms;
using System.Threading.Tasks;

using ValroNix.Core.Tracking;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Tutorial;


namespace ValroNix.Core.Areas.Tutorial.Views
{
	public partial class ComparisonTipsView : ContentPage
	{
		public Action<Page> Dismissed { get; set; }

		public ComparisonTipsView()
		{
			InitializeComponent();
		}

		public async void OnImageTapped(object sender, EventArgs args)
		{
			await DismissPage();
		}
		public TrackingEvent GetPageViewEvent()
		{
			return new ComparisonTipsViewEvent();
		}

		public async Task DismissPage()
		{
			Dismissed?.Invoke(this);
			await Navigation.PopModalAsync(true);
		}
	}
}
