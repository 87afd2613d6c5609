/*
 * Represents one severity band of a rate matrix: a named range from Min to Max. It can be built
 * from a RateMatrixSeverityModel via AutoMapper, from another Severity, or property by property.
 * RegisterObservables sets up an AcceptCommand that yields this instance. It also sets up
 * NameFormatted, a text form of the range that stays in step with Min and Max.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.Extensions;

namespace ValroNix.MobileCore.ViewModels.RateMatrix
{
    public class Severity : ViewModelBase<Severity>
    {
        private int id;
        private int rateMatrixId;
        private string name;
        private int min;
        private int max;
        /// <summary>
        /// Assigned by ToProperty in RegisterObservables and read by NameFormatted, so that method
        /// must run before NameFormatted is read.
        /// </summary>
        private ObservableAsPropertyHelper<string> _nameFormatted;

        [DataMember]
        public int Id
        {
            get { return id; }
            set { this.RaiseAndSetIfChanged(ref id, value); }
        }

        [DataMember]
        public int RateMatrixId
        {
            get { return rateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref rateMatrixId, value); }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set { this.RaiseAndSetIfChanged(ref name, value); }
        }

        [DataMember]
        public int Min
        {
            get { return min; }
            set { this.RaiseAndSetIfChanged(ref min, value); }
        }

        [DataMember]
        public int Max
        {
            get { return max; }
            set { this.RaiseAndSetIfChanged(ref max, value); }
        }

        public override string Title { get { return string.Empty; } }

        public string NameFormatted
        {
            get { return this._nameFormatted.Value; }
        }

        public override AbstractValidator<Severity> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<Severity> AcceptCommand { get; private set; }

        public Severity() : base() { }

        public Severity(ValroNix.Models.RateMatrixSeverityModel model) : this()
        {
            Mapper.Map(model, this);
        }

        /// <summary>
        /// Does not chain to this(); it passes other to the Remap extension after base
        /// construction.
        /// </summary>
        public Severity(Severity other) : base()
        {
            this.Remap(other);
        }

        protected override void RegisterObservables()
        {
            this.AcceptCommand = ReactiveCommand.CreateAsyncTask(async x =>
            {
                return await Task.FromResult(this);
            });

            // WhenAnyValue emits the current value on subscription, so CombineLatest produces a
            // first string straight away. It produces a new string whenever either bound changes.
            // For example, Min 1 and Max 10 give "1 - 10".
            this.WhenAnyValue(x => x.Min)
                .CombineLatest(this.WhenAnyValue(x => x.Max), (min, max) => string.Format("{0} - {1}", min, max))
                .ToProperty(this, x => x.NameFormatted, out _nameFormatted);
        }
    }
}
