/*
 * Gathers a rate matrix into one bindable view model. It holds scalar details such as name, type,
 * country code and an optional oversize price, plus ReactiveList collections of Price, AddOn,
 * Severity and Size entries. Initialize gives each collection an empty list, so code that adds
 * entries does not have to create the list first. The title is the name in title case.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Akavache;
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.MobileCore.Extensions;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.RateMatrix
{
    public class RateMatrix : ViewModelBase<RateMatrix>
    {
        /// <summary>
        /// These strings start empty rather than null, and ToString relies on Name being non-null
        /// when it title-cases it.
        /// </summary>
        private string _name = string.Empty;
        private string _type = string.Empty;
        private string _countryCode = string.Empty;
        private int _rateMatrixId;
        /// <summary>
        /// Nullable, so a matrix can have no oversize price at all, which is distinct from a price
        /// of zero.
        /// </summary>
        private double? _oversizePrice;
        private bool _isSoftDeleted;
        private ReactiveList<Price> _prices;
        private ReactiveList<AddOn> _addOns;
        private ReactiveList<Severity> _severities;
        private ReactiveList<Size> _sizes;

        [DataMember]
        public int RateMatrixId
        {
            get { return _rateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref _rateMatrixId, value); }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }
        [DataMember]
        public string Type
        {
            get { return _type; }
            set { this.RaiseAndSetIfChanged(ref _type, value); }
        }

        [DataMember]
        public string CountryCode
        {
            get { return _countryCode; }
            set { this.RaiseAndSetIfChanged(ref _countryCode, value); }
        }

        [DataMember]
        public double? OversizePrice
        {
            get { return _oversizePrice; }
            set { this.RaiseAndSetIfChanged(ref _oversizePrice, value); }
        }

        [DataMember]
        public bool IsSoftDeleted
        {
            get { return _isSoftDeleted; }
            set { this.RaiseAndSetIfChanged(ref _isSoftDeleted, value); }
        }

        /// <summary>
        /// Assigning a new list raises a change for Prices itself. Adding or removing items in the
        /// existing list is reported through the list's own collection notifications instead. The
        /// same holds for the other three collections.
        /// </summary>
        [DataMember]
        public ReactiveList<Price> Prices
        {
            get { return _prices; }
            set { this.RaiseAndSetIfChanged(ref _prices, value); }
        }

        [DataMember]
        public ReactiveList<AddOn> AddOns
        {
            get { return _addOns; }
            set { this.RaiseAndSetIfChanged(ref _addOns, value); }
        }

        [DataMember]
        public ReactiveList<Severity> Severities
        {
            get { return _severities; }
            set { this.RaiseAndSetIfChanged(ref _severities, value); }
        }

        [DataMember]
        public ReactiveList<Size> Sizes
        {
            get { return _sizes; }
            set { this.RaiseAndSetIfChanged(ref _sizes, value); }
        }

        public override string Title
        {
            get { return ToString(); }
        }

        public RateMatrix() : base() { }

        /// <summary>
        /// Assigns the collections through their setters, so each assignment also raises a property
        /// change.
        /// </summary>
        protected override void Initialize()
        {
            this.Prices = new ReactiveList<Price>();
            this.AddOns = new ReactiveList<AddOn>();
            this.Severities = new ReactiveList<Severity>();
            this.Sizes = new ReactiveList<Size>();
        }

        protected override void RegisterObservables()
        {

        }

        public override AbstractValidator<RateMatrix> Validator
        {
            get { return null; }
        }

        /// <summary>
        /// Example: "standard hail" yields "Standard Hail".
        /// </summary>
        public override string ToString()
        {
            return this.Name.Transform(To.TitleCase);
        }
    }
}
