/*
 * An Android screen that lists an invoice's notes and saves a new note from a text field, backed
 * by the invoicing Notes view model. The full constructor builds that view model from the invoice
 * and navigation arguments. Each time the screen starts, the view model reloads the notes. The
 * Save menu item adds the typed note unless a load is running. The view model's IsLoading flag
 * shows the progress bar and enables or disables Save. Its NavigateBackCommand pops the screen to
 * a place chosen from FromEstimate and PopType.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Util;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.Droid.Extensions;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ReactiveUI;
using EightBot.BigBang.Droid.Extensions;
using Android.Views.InputMethods;
using System.Reactive.Threading.Tasks;
using ValroNix.Droid.Fragments.Estimate;
using Android.Graphics;
using ValroNix.Droid.AdapterViews.Appointments;
	
namespace ValroNix.Droid.Fragments.Invoicing
{
    public class Notes : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Invoicing.Notes>
    {
        ListView _notesList;
        TextView _previousNotesLabel;
        ProgressBar _loading;
        EditText _newNote;

        IMenuItem _saveButton;

        /// <summary>
        /// Defaults to true, so an instance made with the empty constructor still shows an enabled
        /// Up button in OnResume.
        /// </summary>
        bool _backNavigates = true;
        
        public Notes(
            int invoiceId,
            int invoiceNumber,
            bool backNavigates,
            bool fromEstimate,
            ValroNix.MobileCore.Enums.PopType poptype)
        {
            _backNavigates = backNavigates;
            ViewModel = new ValroNix.MobileCore.ViewModels.Invoicing.Notes(invoiceId, invoiceNumber, backNavigates, fromEstimate, poptype);
        }

        public Notes() 
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call's return value is ignored; the layout inflated here is the view handed
            // back to Android.
            var view = inflater.Inflate(Resource.Layout.FragmentNotes, null);
        
            base.OnCreateView(inflater, container, savedInstanceState);
        
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(_backNavigates);
			Activity.ActionBar.SetHomeButtonEnabled(_backNavigates);
            HasOptionsMenu = true;
        }

        public override void OnStart()
        {
            base.OnStart();

            // OnStart runs on every return to this screen, so the notes are reloaded each time,
            // not only on first creation.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnPause()
        {
            _newNote.RemoveKeyboardFocus (this);
            base.OnPause();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.RightSaveOnlyMenu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            // The item is cached so the IsLoading subscription can toggle it later; it stays null
            // until the menu is prepared, which is why both users check for null.
            _saveButton = menu.FindItem(Resource.Id.Save);
            if (_saveButton != null) 
                _saveButton.SetEnabledWithAlpha (!ViewModel.IsLoading);

            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            var id = item.ItemId;
            if (id == Resource.Id.Save)
            {
                // A Save tap during loading is swallowed: nothing runs, but true is still returned
                // so the event goes no further.
                if (!ViewModel.IsLoading)
                {
                    ViewModel.AddInvoiceNoteCommand.Execute (null);
                }
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            _newNote = view.FindViewById<EditText>(Resource.Id.newNote);
            _loading = view.FindViewById<ProgressBar>(Resource.Id.notesLoading);
            _notesList = view.FindViewById<ListView>(Resource.Id.invoiceNotes);
            _notesList.EmptyView = view.FindViewById<TextView>(Resource.Id.noNotes);

            // A blank, selectable header view takes list position 0, so list positions run one
            // ahead of indexes in InvoiceNotes.
            _notesList.AddHeaderView(new View (Activity), null, true);
        }

        protected override void BindControls()
        {
            this.Bind(ViewModel, vm => vm.InvoiceNote, c => c._newNote.Text)
                .DisposeWith(ControlBindings.Value);
    
            _notesList.Bind(new ReactiveListAdapter<ValroNix.MobileCore.ViewModels.Note>(
                    ViewModel.InvoiceNotes,
                    (viewModel, parent) => new NoteView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);
    
            // FromEstimate is checked first and wins over PopType; the Estimates case and the
            // fallback both pop just one back-stack entry.
            this.WhenAnyObservable(c => c.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
            {
                if( ViewModel.FromEstimate)
                    Activity.PopToLastInstanceOf<EstimatesMenu>();
                else if( ViewModel.PopType == MobileCore.Enums.PopType.Estimates )
                    FragmentManager.PopBackStackImmediate();
                else if( ViewModel.PopType == MobileCore.Enums.PopType.Invoices )
                    Activity.PopToLastInstanceOf<InvoiceList>();
                else
                    FragmentManager.PopBackStackImmediate();
            })
                          .DisposeWith(ControlBindings.Value);
    
            // Results are moved to the main thread because the progress bar and menu item may only
            // be touched there.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                    if (_saveButton != null) 
                        _saveButton.SetEnabledWithAlpha (!isLoading);
                })
                          .DisposeWith(ControlBindings.Value);
        }
    }
}
