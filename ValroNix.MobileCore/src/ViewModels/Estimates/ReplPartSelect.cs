/*
 * Lets the user tick which available parts go into a shared list of parts to update. The
 * constructor copies the available parts into its own list and marks each one whose KeyPartNumber
 * matches an entry already in the update list. DoneCommand rebuilds that update list in place. It
 * keeps the entries without a key part number and adds every ticked part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ValroNix.Models;

using ReactiveUI;
using ValroNix.MobileCore.Extensions;
using ValroNix.API.Client;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.Helpers;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.ViewModels.Contacts;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class ReplPartSelect : ViewModelBase<ReplPartSelect>
    {
        public override string Title => "Parts";

        public override FluentValidation.AbstractValidator<ReplPartSelect> Validator => null;

        public ReactiveList<REPLItem> ReplItems { get; private set; }
        public ReactiveList<REPLItem> ReplItemsToUpdate { get; private set; }

        public ReactiveCommand<System.Reactive.Unit> InitializeCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> DoneCommand { get; private set; }

        public ReplPartSelect(ReactiveList<REPLItem> availableReplItems, ReactiveList<REPLItem> replItemsToUpdate)
        {
            // The caller's list is kept by reference, so DoneCommand's changes show up in the
            // caller's list.
            ReplItemsToUpdate = replItemsToUpdate;
            ReplItems = new ReactiveList<REPLItem>();
            ReplItems.AddRange(availableReplItems);
            // Selected is set on the item objects themselves, so the caller's available items
            // carry the mark too.
            foreach (var replItem in ReplItems)
                replItem.Selected = ReplItemsToUpdate.Any(x => x.KeyPartNumber == replItem.KeyPartNumber);
        }

        protected override void Initialize()
        {
            base.Initialize();

            ReplItems = new ReactiveList<REPLItem>();
            ReplItemsToUpdate = new ReactiveList<REPLItem>();
        }

        protected override void RegisterObservables()
        {
            DoneCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                // Entries with a null or empty KeyPartNumber can't match an available part, so
                // they are kept as they are. With {A, ""} to update and A and C ticked, the result
                // is "", A, C.
                var result = ReplItemsToUpdate.Where(x => String.IsNullOrEmpty(x.KeyPartNumber)).ToList();
                result.AddRange(ReplItems.Where(x => x.Selected));
                // The list is cleared and refilled rather than replaced, so the instance shared
                // with the caller stays the same.
                ReplItemsToUpdate.Clear();
                // Distinct uses the item type's equality, so duplicates are removed.
                ReplItemsToUpdate.AddRange(result.Distinct());
                return System.Threading.Tasks.Task.FromResult(System.Reactive.Unit.Default);
            });
        }
    }
}
