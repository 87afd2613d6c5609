/*
 * Discounts page whose send button only shows a "Savings Sent" alert; nothing else happens here
 * when it is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Tools.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DiscountsView : ContentPage
  {
    public DiscountsView()
    {
      InitializeComponent();
    }

    private async void OnSendClicked(object sender, EventArgs args)
    {
      await DisplayAlert("Savings Sent", "Check your Message", "OK");
    }
  }
}
