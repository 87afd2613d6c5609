namespace ValroNix.Droid.Fragments.Estimate
{
    using System.Reactive.Linq;

    using AdapterViews.Estimates;
    using Android.App;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using EightBot.BigBang.Droid.Extensions;
    using EightBot.BigBang.Droid.Fragments;
    using EightBot.BigBang.Extensions;
    using ValroNix.Models;
    using ReactiveUI;
using ValroNix.Droid.AdapterViews.Appointments;

    /// <summary>
    /// Email Log fragment view.
    /// </summary>
    public class EmailLogs : SupportFragmentBase<MobileCore.ViewModels.Estimates.EmailLogs>
    {
        /// <summary>
        /// Email history list.
        /// </summary>
        private ListView emailHistoryList;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailLogs"/> class.
        /// </summary>
        /// <param name="estimateId">Estimate Id</param>
        /// <param name="noteType">Note type.</param>
        public EmailLogs(int estimateId, NoteType noteType)
        {
            // The view model is created here and its values are kept in the arguments; the
            // parameterless one leaves it unset until OnCreateView rebuilds it from them.
            this.ViewModel = new MobileCore.ViewModels.Estimates.EmailLogs(estimateId, noteType);

            var args = new Bundle();
            args.PutInt("estimateId", estimateId);
            args.PutInt("noteType", (int)noteType);
            this.Arguments = args;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailLogs"/> class.
        /// </summary>
        public EmailLogs()
        {
        }
        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null root, so layout parameters from the container are not applied;
            // the view is returned as is, after the base call.
            var view = inflater.Inflate(Resource.Layout.EmailLogs, null);
            if (this.ViewModel == null && this.Arguments != null)
            {
                this.ViewModel = new MobileCore.ViewModels.Estimates.EmailLogs(
                    this.Arguments.GetInt("estimateId"),
                    (NoteType)this.Arguments.GetInt("noteType"));
            }

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Enables the up arrow in the activity's action bar whenever this screen becomes
            // active.
            this.Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            this.HasOptionsMenu = false;

            // Runs on every resume, so the log list is reloaded each time the screen returns to
            // the foreground, not only on first display.
            this.ViewModel.LoadCommand.Execute(null);
        }

        /// <inheritdoc/>
        protected override void SetupUserInterface(View view)
        {
            this.emailHistoryList = view.FindViewById<ListView>(Resource.Id.emailHistoryList);
        }

        /// <inheritdoc/>
        protected override void BindControls()
        {
            // The binding is added to ControlBindings, so it is disposed along with the other
            // control bindings.
            this.emailHistoryList.Bind(
                    new ReactiveListAdapter<MobileCore.ViewModels.Note>(
                        this.ViewModel.Logs,
                        (viewModel, parent) => new NoteView(viewModel, this.Activity, parent))).DisposeWith(this.ControlBindings.Value);

            this.OneWayBind(
                    this.ViewModel,
                    vm => vm.Title,
                    c => c.Activity.ActionBar.Title).DisposeWith(this.ControlBindings.Value);
        }
    }
}
