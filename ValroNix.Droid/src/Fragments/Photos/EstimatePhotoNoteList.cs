/*
 * Shows the notes for an estimate photo in a list and lets the user type and add a new one,
 * driving a PhotoNotes view model. BindControls reads the views that SetupUserInterface looks up,
 * so it relies on running after it, and every binding and subscription it makes is added to
 * ControlBindings. Each resume gives the note box keyboard focus and re-runs the load command, and
 * each pause takes that focus away again. The add-note menu item hands off to the view model, and
 * the view model's back command pops this fragment off the back stack.
 */
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.Estimates;
using Android.OS;
using Android.Support.V4.App;
using System.Collections.Generic;
using System;
using ReactiveUI;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Photos;
using ValroNix.MobileCore.ViewModels;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Adapters;
using EightBot.BigBang.Droid.Views;
using ValroNix.Droid.AdapterViews.Estimates;
using System.Reactive.Linq;
using ValroNix.MobileCore.Extensions;
using ValroNix.Droid.AdapterViews.Appointments;



namespace ValroNix.Droid.Fragments.Photos
{
    public class EstimatePhotoNoteList : SupportFragmentBase<PhotoNotes>
    {
        ListView notesList;
        ProgressBar loading;
        EditText newNote;
		TextView previousNotesLabel;
		Switch isInternalNote;

        /// <summary>
        /// Sets ViewModel directly, so this overload must be used whenever the screen is opened
        /// with data; existingNewNotes goes through to PhotoNotes unchanged. That list belongs to
        /// the photo screen, so the instance is retained when the activity is re-created.
        /// </summary>
        public EstimatePhotoNoteList(int estimateId, int? photoId, IList<Note> existingNewNotes) : base()
        {
            ViewModel = new PhotoNotes (estimateId, photoId, existingNewNotes);
            RetainInstance = true;
        }

        /// <summary>
        /// Leaves ViewModel unset, but OnResume and BindControls both dereference ViewModel, so an
        /// instance built this way needs one assigned before they run.
        /// </summary>
        public EstimatePhotoNoteList()
        {
        }

        #region Overrides

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

            // Set on every resume, so the notes toolbar menu is inflated through
            // OnCreateOptionsMenu while this fragment is showing.
            HasOptionsMenu = true;


            newNote.RequestKeyboardFocus(this);

            // Loading runs on each resume, not only on first display, so returning to this screen
            // loads the list again.
            ViewModel.LoadCommand.Execute (null);
        }

        public override void OnPause()
        {
            newNote.RemoveKeyboardFocus(this);

            base.OnPause();
        }

        public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate (Resource.Menu.NotesToolbarMenu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            switch (item.ItemId) {
            case Resource.Id.AddNote:
                {
                    // While a load is in progress the tap is swallowed: the command does not run,
                    // yet true is still returned, so the item counts as handled.
                    if (!ViewModel.IsLoading)
                        ViewModel.AddNoteCommand.Execute (null);

                    return true;
                }
            }

            return base.OnOptionsItemSelected (item);
        }


        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate (Resource.Layout.EstimatePhotoNoteListFragment, null);
        }

        protected override void SetupUserInterface (View view)
        {
			newNote = view.FindViewById<EditText> (Resource.Id.NewNote);
			isInternalNote = view.FindViewById<Switch> (Resource.Id.IsInternalNote);
			previousNotesLabel = view.FindViewById<TextView> (Resource.Id.PreviousNotesLabel);
            loading = view.FindViewById<ProgressBar>(Resource.Id.Loading);

            notesList = view.FindViewById<ListView>(Resource.Id.NotesList);
            // The ListView shows the EmptyNoteList text in place of rows whenever the adapter has
            // no items.
            notesList.EmptyView = view.FindViewById<TextView>(Resource.Id.EmptyNoteList);
        }

        protected override void BindControls ()
        {
            this.OneWayBind (this.ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith (ControlBindings);

            // Two-way: text typed in the box reaches NewNote, and a value set on NewNote shows in
            // the box.
            this.Bind (ViewModel, vm => vm.NewNote, c => c.newNote.Text)
                .DisposeWith (ControlBindings);
			
			notesList.Bind(new ReactiveListAdapter<Note>(ViewModel.EstimateNotes, (viewModel, parent) => new NoteView(viewModel, Activity, parent)))
                .DisposeWith (ControlBindings);

			// Only changes made on the switch reach Internal; nothing copies Internal back to the
			// switch, so the switch keeps whatever state it starts with.
			isInternalNote.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
				{
					ViewModel.Internal = isInternalNote.Checked;
				}).DisposeWith (ControlBindings);

			ViewModel.NavigateBackCommand.Subscribe(_ =>
            {
                // Closing the keyboard before popping keeps it from staying open over the previous
                // screen.
                this.DismissKeyboard();
                this.FragmentManager.PopBackStack();
            }).DisposeWith (ControlBindings);

			this.WhenAnyValue(x => x.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
            {
                // Gone rather than Invisible, so the spinner takes up no space while nothing is
                // loading.
                loading.Visibility = (isLoading ? ViewStates.Visible : ViewStates.Gone);
            }).DisposeWith (ControlBindings);
        }
        #endregion

    }
}
