/*
 * Shows one settings entry as a list cell. Its title text follows the entry's Name through a
 * one-way binding, which is added to ControlBindings.Value.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Settings;
using ReactiveUI;
using Splat;

namespace ValroNix.Droid.AdapterViews.Settings
{
    public class SettingsMenuItemView : AdapterViewBase<Setting>
    {
        #region Properties

        #region Xaml Fields

        TextView SettingsCell_Title { get; set; }
        #endregion

        #endregion

        #region Constructor(s)

        public SettingsMenuItemView(ValroNix.MobileCore.ViewModels.Settings.Setting viewModel, Context context, ViewGroup parent) : base(context, 2130903269, parent, false, true)
        {
            // Set first because the binding below reads ViewModel as its source.
            ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.Name, vc => vc.SettingsCell_Title.Text).DisposeWith(ControlBindings.Value);

        }

        #endregion
    }
}
