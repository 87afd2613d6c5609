/*
 * Shows the comparison instructions as a page whose get-started button pops the current modal page
 * with animation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Features.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ComparisonInstructionsView : ContentPage
  {
    public ComparisonInstructionsView()
    {
      InitializeComponent();
    }

    private async void OnGetStartedClicked(object sender, EventArgs args)
    {
      await Navigation.PopModalAsync(true);
    }
  }
}
