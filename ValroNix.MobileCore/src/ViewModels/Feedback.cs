/*
 * Offers a one-shot command that hands back a fixed feedback URL: LoadFeedback may execute only
 * while HasLoaded is false, and its body sets HasLoaded to true, which turns the command off.
 */
namespace ValroNix.MobileCore.ViewModels
{
    using System.Threading.Tasks;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.MobileCore.Values;
    using ReactiveUI;

    public class Feedback : ViewModelBase<Feedback>
    {
        private bool _hasLoaded;

        public override string Title { get { return "Feedback"; } }

        public override AbstractValidator<Feedback> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<string> LoadFeedback { get; private set; }

        public bool HasLoaded
        {
            get { return this._hasLoaded; }
            set { this.RaiseAndSetIfChanged(ref this._hasLoaded, value); }
        }

        protected override void RegisterObservables()
        {
            // The can-execute stream is the negation of HasLoaded, so setting HasLoaded back to
            // false re-enables the command.
            this.LoadFeedback = ReactiveCommand.CreateAsyncTask(
                this.WhenAnyValue(x => x.HasLoaded, x => !x),
                async o => 
                {
                    // Set before returning so the command disables itself.
                    this.HasLoaded = true;
                    return await Task.FromResult("https://feedback.example");
                });

        }
    }
}
