/*
 * A named loss category whose Id and Name carry DataMember attributes, and whose AcceptCommand
 * hands this instance to subscribers.
 */
namespace ValroNix.MobileCore.ViewModels.Estimates
{
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using EightBot.BigBang.Extensions;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ReactiveUI;

    public class TypeOfLoss : ViewModelBase<TypeOfLoss>
    {
        private int _id;
        [DataMember]
        public int Id
        {
            get => _id;
            set => this.RaiseAndSetIfChanged(ref _id, value);
        }

        private string _name;
        [DataMember]
        public string Name
        {
            get => _name;
            set => this.RaiseAndSetIfChanged(ref _name, value);
        }

        public override string Title => string.Empty;
        public override AbstractValidator<TypeOfLoss> Validator => null;

        public ReactiveCommand<TypeOfLoss> AcceptCommand { get; private set; }

        public TypeOfLoss()
        {
        }

        protected override void RegisterObservables()
        {
            // Emits this instance so that a subscriber can read the chosen type. The list built in
            // EditInsurance sets only Name, so Id stays 0 for those items.
            this.AcceptCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(this));
        }
    }
}
