/*
 * Holds the estimate id for a photo screen and exposes two commands that do no work of their own:
 * one hands back the PhotoInformation passed to it and the other emits Unit. Any editing or back
 * navigation happens in whatever observes their results.
 */
using System;
using Splat;
using ReactiveUI;
using System.Reactive;
using System.Threading.Tasks;
using FluentValidation;
using System.Reactive.Linq;
using ValroNix.Models;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Values;
using ValroNix.Models.Enums;

namespace ValroNix.MobileCore.ViewModels.Photos
{
    public class PhotoContainer : ViewModelBase<PhotoContainer>
    {
        #region Properties
        /// <summary>
        /// Both commands stay null until RegisterObservables assigns them.
        /// </summary>
        public ReactiveCommand<PhotoInformation> AddEditPhotoCommand { get; private set; } = null;
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; } = null;

        private int _estimateId = 0;
        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        /// <summary>
        /// No validation rules apply, so Validator returns null.
        /// </summary>
        public override AbstractValidator<PhotoContainer> Validator
        {
            get { return null; }
        }

        public override string Title => Strings.PhotoContainer_Title;
        #endregion

        public PhotoContainer(int estimateId)
        {
            EstimateId = estimateId;
        }

        protected override void Initialize()
        {
        }

        protected override void RegisterObservables()
        {
            // The command returns its parameter unchanged, so observers receive the exact
            // PhotoInformation that was executed.
            AddEditPhotoCommand = ReactiveCommand.CreateAsyncTask<PhotoInformation>(async photoInformation =>
            {
                return await Task.FromResult(photoInformation as PhotoInformation); 
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });
        }

        /// <summary>
        /// Executing with a photo publishes it to every observer of AddEditPhotoCommand.
        /// </summary>
        private void NavigateToPhoto(PhotoInformation photoInformation)
        {
            AddEditPhotoCommand.Execute(photoInformation);
        }
    }
}
