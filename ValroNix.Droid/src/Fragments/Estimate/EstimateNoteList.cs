/*
 * Shows an estimate's notes with a field for writing a new one, backed by a Notes view model.
 * Every resume restores the action bar, puts keyboard focus on the note field and reloads the
 * notes; pause releases that focus. The toolbar's save item runs AddNoteCommand unless a load or
 * save is in progress, and it is drawn disabled while saving. Bindings sync the note text and
 * internal switch both ways, feed notes into the list and pop the back stack when
 * NavigateBackCommand fires. They also show a progress bar during loading or saving.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using ValroNix.Droid.AdapterViews.Estimates;
using ReactiveUI;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using System.Reactive.Linq;
using Android.Support.V4.App;
using Android.Views.InputMethods;
using Android.Views;
using Android.Support.V4.Widget;
using ValroNix.Droid.AdapterViews.Appointments;

namespace ValroNix.Droid.Fragments.Estimate
{
    public class EstimateNoteList : SupportFragmentBase<MobileCore.ViewModels.Estimates.Notes>
    {
        private ListView notesList;
        private ProgressBar loading;
        private EditText newNote;
        private TextView previousNotesLabel;
        private Switch isInternalNote;

        public EstimateNoteList(int estimateId)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.Notes (estimateId, false);
        }

        public EstimateNoteList(int estimateId, ValroNix.Models.NoteType noteType, int entityId, bool isInternalNote = false)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.Notes(estimateId, noteType, entityId, isInternalNote);
        }

        /// <summary>
        /// Leaves ViewModel null and stores nothing in Arguments, so OnResume and BindControls
        /// depend on one of the other constructors having run.
        /// </summary>
        public EstimateNoteList() : base() { }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

            HasOptionsMenu = true;

            // newNote is assigned in SetupUserInterface, so the view must already be created when
            // OnResume runs.
            newNote.RequestKeyboardFocus(this);

            // Loading on every resume refreshes the list whenever the user returns to this
            // fragment.
            ViewModel.LoadCommand.Execute(null);
        }
        public override void OnPause()
        {
            // Focus is released before base.OnPause, the reverse of the order used in OnResume.
            newNote.RemoveKeyboardFocus(this);
            base.OnPause();
        }

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Inflates through the Activity's MenuInflater rather than the inflater parameter.
			Activity.MenuInflater.Inflate(ValroNix.Droid.Resource.Menu.EstimateToolbar, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			var saveMenuItem = menu.FindItem(ValroNix.Droid.Resource.Id.menu_action_save);
			if (saveMenuItem != null)
			{
				saveMenuItem.SetEnabledWithAlpha(!ViewModel.IsSaving);
			}
			base.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case (Resource.Id.menu_action_save):
					// Taps during a load or save are dropped, yet the item still reports the event
					// as handled.
					if (!ViewModel.IsLoading && !ViewModel.IsSaving)
					{
						ViewModel.AddNoteCommand.Execute(null);
					}
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.Fragment_EstimateNotes, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return rootView;
        }
        protected override void SetupUserInterface(View view)
        {
            newNote = view.FindViewById<EditText>(Resource.Id.NoteField);
            isInternalNote = view.FindViewById<Switch>(Resource.Id.InternalNoteSwitch);
            previousNotesLabel = view.FindViewById<TextView>(Resource.Id.PreviousNotesTitle);
            loading = view.FindViewById<ProgressBar>(Resource.Id.LoadingView);
            notesList = view.FindViewById<ListView>(Resource.Id.NotesList);
            notesList.EmptyView = view.FindViewById<TextView>(Resource.Id.NotesEmptyText);
            // An empty header view is added, so list positions include the header and shift the
            // first note to position 1.
            notesList.AddHeaderView(new View(Activity));
        }

        protected override void BindControls()
        {
            this.WhenAnyValue(x => x.ViewModel.Title).BindTo(this, x => x.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            // Two-way bindings: typing updates NewNote, and resetting NewNote in the view model
            // clears the field.
            this.Bind(ViewModel, vm => vm.NewNote, c => c.newNote.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Internal, c => c.isInternalNote.Checked).DisposeWith(ControlBindings.Value);

            notesList.Bind(new ReactiveListAdapter<MobileCore.ViewModels.Note>(ViewModel.EstimateNotes, (viewModel, parent) =>
               new NoteView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings.Value);

            // Both flags are combined; for example, loading false and saving true gives true, so
            // the progress bar stays visible until both are false.
            this.WhenAnyValue(x => x.ViewModel.IsLoading, x => x.ViewModel.IsSaving, (loading, saving) => loading || saving)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);
        }     
    }
}
