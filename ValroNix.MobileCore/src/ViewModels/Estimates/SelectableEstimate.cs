/*
 * Wraps an Estimate with an IsSelected flag for use as a list entry. SelectCommand takes no input
 * and returns the wrapper itself, so a subscriber learns which entry was chosen along with its
 * Estimate and flag.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class SelectableEstimate : ViewModelBase<SelectableEstimate>
    {
        private bool _isSelected;
        private Estimate _estimate;


        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.RaiseAndSetIfChanged(ref _isSelected, value); }
        }


        public Estimate Estimate
        {
            get { return _estimate; }
            set { this.RaiseAndSetIfChanged(ref _estimate, value); }
        }

        #region ViewModelBase implementation

        public override string Title
        {
            get { return string.Empty; }
        }

        public override FluentValidation.AbstractValidator<SelectableEstimate> Validator
        {
            get { return null; }
        }
        #endregion

        #region Commands

        #region SelectCommand : ReactiveCommand<SelectableEstimate>
        public ReactiveCommand<SelectableEstimate> SelectCommand { get; private set; }
        #endregion
        #endregion

        public SelectableEstimate()
        {
        }



        #region ViewModelBase implementation

        /// <summary>
        /// Gives every wrapper a non-null, empty Estimate until one is assigned.
        /// </summary>
        protected override void Initialize()
        {
            Estimate = new Estimate();
        }

        protected override void RegisterObservables()
        {
            SelectCommand = ReactiveCommand.CreateAsyncTask(
                async _ => {
                    // Awaiting Observable.Return(this) yields this single value, so the command's
                    // result is the wrapper and not the Estimate inside it.
                    return await Observable.Return(this);
                });
        }
        #endregion
    }
}
