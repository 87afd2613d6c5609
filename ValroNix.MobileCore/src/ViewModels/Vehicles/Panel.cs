/*
 * Describes a vehicle panel by id, name and description, with change notifications for binding.
 * Name and Description start as empty strings, not null. The panel's display title is its name,
 * and no validator or reactive pipeline is set up.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
    public class Panel : ViewModelBase<Panel>
    {
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }
        
        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set { this.RaiseAndSetIfChanged(ref _description,value); }
        }

        private int _panelId;

        public int PanelId
        {
            get { return _panelId; }
            set { this.RaiseAndSetIfChanged(ref _panelId,value); }
        }

        /// <summary>
        /// Title mirrors Name, so it is empty rather than null until a name is set.
        /// </summary>
        public override string Title
        {
            get { return this.Name; }
        }
        /// <summary>
        /// Null means no validation rules are attached to panels.
        /// </summary>
        public override global::FluentValidation.AbstractValidator<Panel> Validator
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
