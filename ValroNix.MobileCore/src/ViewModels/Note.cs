/*
 * Holds a note's stored fields and derives three display strings from them reactively: the local
 * age of TakenDate in humanized form, a header built from TakenBy and TakenDate, and Value with a
 * prefix when Internal is set. Text, Created and AddedByPin forward to Value, TakenDate and
 * TakenBy, so writing either name raises the underlying change and refreshes the formatted
 * outputs.
 */
namespace ValroNix.MobileCore.ViewModels
{
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using Humanizer;
    using ValroNix.Models;
    using ReactiveUI;
    using System;
    using System.Linq;
    using System.Reactive.Linq;

    public class Note : ViewModelBase<Note>
    {
        private int _noteId;
        private NoteType _noteType;
        private int _entityId;
        private string _value;
        private string _takenBy;
        private DateTimeOffset _takenDate;
        private bool _internal;
        /// <summary>
        /// Assigned in RegisterObservables; the formatted getters dereference these helpers, so
        /// reading one before then throws NullReferenceException.
        /// </summary>
        private ObservableAsPropertyHelper<string> _takenDateFormatted;
        private ObservableAsPropertyHelper<string> _headerFormatted;
        private ObservableAsPropertyHelper<string> _valueFormatted;

        public int NoteId
        {
            get { return _noteId; }
            set { this.RaiseAndSetIfChanged(ref _noteId, value); }
        }

        public NoteType NoteType
        {
            get { return _noteType; }
            set { this.RaiseAndSetIfChanged(ref _noteType, value); }
        }

        public int EntityId
        {
            get { return _entityId; }
            set { this.RaiseAndSetIfChanged(ref _entityId, value); }
        }

        public string Value
        {
            get { return _value; }
            set { this.RaiseAndSetIfChanged(ref _value, value); }
        }

        public string TakenBy
        {
            get { return _takenBy; }
            set { this.RaiseAndSetIfChanged(ref _takenBy, value); }
        }

        public DateTimeOffset TakenDate
        {
            get { return _takenDate; }
            set { this.RaiseAndSetIfChanged(ref _takenDate, value); }
        }

        public bool Internal
        {
            get { return _internal; }
            set { this.RaiseAndSetIfChanged(ref _internal, value); }
        }

        /// <summary>
        /// The models' names for Value, TakenDate and TakenBy.
        /// </summary>
        public string Text
        {
            get { return Value; }
            set { Value = value; }
        }

        public DateTimeOffset Created
        {
            get { return TakenDate; }
            set { TakenDate = value; }
        }

        public string AddedByPin
        {
            get { return TakenBy; }
            set { TakenBy = value; }
        }

        /// <summary>
        /// The photo the note was taken with, if any.
        /// </summary>
        public Photos.PhotoInformation Photo { get; set; }

        public string TakenDateFormatted { get { return _takenDateFormatted.Value; } }

        public string HeaderFormatted { get { return _headerFormatted.Value; } }

        public string ValueFormatted { get { return _valueFormatted.Value; } }

        public override string Title { get { return string.Empty; } }

        public override AbstractValidator<Note> Validator { get { return null; } }

        /// <summary>
        /// Each pipeline recomputes only when its source properties change; for example, Internal
        /// true with Value "Check gate" yields "[Internal] Check gate", while Internal false passes
        /// Value through unchanged, null included.
        /// </summary>
        protected override void RegisterObservables()
        {
            // WhenAny hands over an observed change whose Value is the DateTimeOffset; after
            // conversion to local time, Humanizer turns it into relative text such as "3 days
            // ago", which refreshes only when TakenDate changes, not as time passes.
            this.WhenAny(vm => vm.TakenDate, td => td.Value.ToLocalTime().Humanize())
                .ToProperty(this, x => x.TakenDateFormatted, out _takenDateFormatted);

            // The header is TakenBy, then " on ", then the local date as day without a leading
            // zero, abbreviated month and four-digit year, then a colon; a null TakenBy leaves the
            // name part empty, and month names follow the current culture.
            this.WhenAnyValue(vm => vm.TakenBy, vm => vm.TakenDate)
                .Select(x => string.Format("{0} on {1:d MMM yyyy}:", x.Item1, x.Item2.ToLocalTime()))
                .ToProperty(this, vm => vm.HeaderFormatted, out _headerFormatted);

            // Both Value and Internal are observed, so a change to either rebuilds ValueFormatted.
            this.WhenAnyValue(vm => vm.Value, vm => vm.Internal)
                .Select(x => x.Item2 ? string.Format("{0} {1}", "[Internal]", x.Item1) : x.Item1)
                .ToProperty(this, x => x.ValueFormatted, out _valueFormatted);
        }
    }
}
