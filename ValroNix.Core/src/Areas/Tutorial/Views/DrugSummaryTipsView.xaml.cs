/*
 * Modal tips page that closes when its image is tapped. DismissPage invokes the optional Dismissed
 * callback with this page before popping the modal, so the callback runs while the page is still
 * on the modal stack. GetPageViewEvent returns a new event for page-view tracking.
 */
using System;
using System.Threading.Tasks;
using ValroNix.Core.Utilities;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Tutorial;
using ValroNix.Core.Tracking.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Tutorial.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DrugSummaryTipsView : ContentPage
	{
		public DrugSummaryTipsView()
		{
			InitializeComponent();
		}

    public async void OnImageTapped(object sender, EventArgs args)
    {
      await DismissPage();
    }

    public TrackingEvent GetPageViewEvent()
    {
      return new DrugSummaryTipsViewEvent();
    }

    public Action<Page> Dismissed { get; set; }

    public async Task DismissPage()
    {
      Dismissed?.Invoke(this);
      await Navigation.PopModalAsync(true);
    }
	}
}
