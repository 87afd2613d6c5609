/*
 * Handles part of a repair-operation screen. It highlights the selected size button and opens the
 * R&I, replacement and sublet part screens from the view model's estimate item. It also copies
 * external-parts labor into the labor field, pops the back stack, and rebuilds the discount
 * binding. The two guards check that a linked operation id exists before the matching open method
 * reads its Value.
 */
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Interfaces;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using Splat;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.Converters;
using Android.Widget;
using Android.Graphics;
using ValroNix.Models.Enums;
using ValroNix.Droid.Fragments.RepairOperation;

namespace ValroNix.Droid.Fragments.Estimate
{
    public partial class RepairOperation : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Estimates.RepairOperation>, IFragmentNavigatingBack
    {
        void SetSizeButtons(int sizeId, Size dime, Size nkl, Size qtr, Size half)
        {
            // All four buttons are reset first so that at most one stays orange after the checks
            // below.
            _sizeDimeButton.SetBackgroundColor(Colors.White.ToNative());
            _sizeNklButton.SetBackgroundColor(Colors.White.ToNative());
            _sizeQtrButton.SetBackgroundColor(Colors.White.ToNative());
            _sizeHalfButton.SetBackgroundColor(Colors.White.ToNative());

            // Ids are tested in order and the first match wins. An id matching none of the four
            // leaves every button white.
            if (sizeId == dime.Id)
            {
                _sizeDimeButton.SetBackgroundColor(Colors.Orange.ToNative());
            }

            else if (sizeId == nkl.Id)
            {
                _sizeNklButton.SetBackgroundColor(Colors.Orange.ToNative());
            }

            else if (sizeId == qtr.Id)
            {
                _sizeQtrButton.SetBackgroundColor(Colors.Orange.ToNative());
            }

            else if (sizeId == half.Id)
            {
                _sizeHalfButton.SetBackgroundColor(Colors.Orange.ToNative());
            }

        }

        /// <summary>
        /// OpenRiParts reads RepairOperationRIId.Value, which throws on null, so it should only run
        /// when this returns true.
        /// </summary>
        bool CanOpenRiParts(Unit arg) => ViewModel?.EstimateItem?.RepairOperationRIId != null;

        void OpenRiParts(Unit estimateItem) => SwitchToFragment(new RiPartCreate(ViewModel.Estimate, ViewModel.EstimateItem.Id, ViewModel.EstimateItem.RepairOperationRIId.Value, ViewModel.PanelRiParts, ViewModel.AvailableRiItems));

        /// <summary>
        /// Same rule for OpenReplParts and RepairOperationREPLId.
        /// </summary>
        bool CanOpenReplParts(Unit arg) => ViewModel?.EstimateItem?.RepairOperationREPLId != null;

        void OpenReplParts(Unit estimateItem) => SwitchToFragment(new ReplPartCreate(ViewModel.Estimate, ViewModel.EstimateItem.Id, ViewModel.EstimateItem.RepairOperationREPLId.Value, ViewModel.PanelReplParts, ViewModel.AvailableReplItems));

        void OpenSubParents(Unit estimateItem) => SwitchToFragment(new RepairOperationSUBL(ViewModel.EstimateId, ViewModel.EstimateItem.Id, ViewModel.VehiclePanelId, ViewModel.EstimateItem.RepairOperationSUBLId, ViewModel.SublItem));

        void SetRepairLabor(double? hrs)
        {
            // Only fills the field while the user is focused on it and no positive hours exist.
            // For example, hours of 0 and an external value of 2.5 set the field to "2.5".
            if (!_bodyLabor.IsFocused) return;
            if (ViewModel.EstimateItem.RepairPaintLaborHours > 0) return;
            if (ViewModel.RepairLaborFromExternalParts != null) ViewModel.EstimateItem.RepairPaintLaborHoursField = ViewModel.RepairLaborFromExternalParts.ToString();
        }

        void NavNext(bool a)
        {
            FragmentManager.PopBackStack();
        }

        void SetDiscountBind(bool p)
        {
            // Clearing disposes the previous discount binding, so repeated calls don't stack
            // several bindings on one text field.
            _discountDisposables?.Clear();

            // This is a two-way binding. One converter formats the nullable number as text, and
            // the other parses edits back into a nullable number.
            this.Bind(ViewModel, vm => vm.Discount, c => c._discountRENTARELRepairs.Text, null, new NullableNumericToStringConverter(), new ToNullableNumericConverter())
                .DisposeWith(_discountDisposables);
        }
    }
}
