/*
 * Describes a panel location by id, an optional PanelLocationType and a short name. Each of the
 * three is marked [DataMember] for data-contract serialization and raises change notifications.
 * The title is always empty, and nothing is derived or validated.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using System.Runtime.Serialization;
using Humanizer;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.Models;
using System.Reactive.Linq;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
    public class PanelLocation : ViewModelBase<PanelLocation>
    {
        /// <summary>
        /// Starts as the empty string, so ShortName is not null unless it is set to null.
        /// </summary>
        private string _shortName = string.Empty;
        private int _PanelLocationId;
        [DataMember]
        public int PanelLocationId
        {
            get { return _PanelLocationId; }
            set { this.RaiseAndSetIfChanged(ref _PanelLocationId, value); }
        }

        private PanelLocationType? _location;
        [DataMember]
        public PanelLocationType? Location
        {
            get { return _location; }
            set { this.RaiseAndSetIfChanged(ref _location, value); }
        }

        [DataMember]
        public string ShortName
        {
            get { return _shortName; }
            set { this.RaiseAndSetIfChanged(ref _shortName, value); }
        }
        public override string Title
        {
            get { return string.Empty; }
        }

        public override global::FluentValidation.AbstractValidator<PanelLocation> Validator
        {
            get
            {
                return null;
            }
        }

        protected override void RegisterObservables()
        {

        }
    }
}
