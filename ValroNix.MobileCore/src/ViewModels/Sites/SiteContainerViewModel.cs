/*
 * Holds one site, identified by the ids passed in, for a container screen whose title is fixed at
 * construction. LoadCommand fetches the site by SiteId and applies it to Site. SaveAsync is public
 * and sends Site back to the repository, with IsSaving blocking overlapping saves.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Threading;
using Acr.UserDialogs;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.API.Client;
using ValroNix.MobileCore.Extensions;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Sites
{
    public class SiteContainerViewModel : ViewModelBase<SiteContainerViewModel>
    {
        public int ProjectId { get; private set; }
        public int SiteId { get; private set; }
        public string SiteName { get; private set; }
        private bool _isSaving;
        private Site _site;
        private string _title;
        public bool IsSaving
        {
            get { return _isSaving; }
            set { this.RaiseAndSetIfChanged(ref _isSaving, value); }
        }
        public Site Site
        {
            get { return _site; }
            set { this.RaiseAndSetIfChanged(ref _site, value); }
        }

        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public override AbstractValidator<SiteContainerViewModel> Validator => null;

        /// <summary>
        /// Set once in the constructor and never changed, so it raises no change notification.
        /// </summary>
        public override string Title => _title;

        /// <summary>
        /// Resets the shared ContactsHelper instance each time a container is made; the title joins
        /// name and type, so "Depot" with isRetail true gives "Depot (Retail)".
        /// </summary>
        public SiteContainerViewModel(int projectId, int siteId, string siteName, bool isRetail)
        {
            SiteId = siteId;
            ProjectId = projectId;
            SiteName = siteName;
            ContactsHelper.Instance.Reset();
            _title = string.Format("{0} ({1})", siteName, isRetail ? "Retail" : "Wholesale");
        }

        protected override void Initialize()
        {
            _site = new Site();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
        }

        /// <summary>
        /// Returns false at once if a save is running; success is any positive id from the
        /// repository, and unlike AddEditSite the returned id is not written back to Site.
        /// </summary>
        public async Task<bool> SaveAsync(CancellationToken cancellationToken)
        {
            if (IsSaving)
            {
                return false;
            }

            try
            {
                IsLoading = IsSaving = true;

                var siteId = await ValroNixRepository.Current.SaveSiteAsync(Site, cancellationToken);
                if (siteId > 0)
                {
                    return true;
                }

                await UserError.Throw("Failed to save site");

                return false;
            }
            finally
            {
                IsLoading = IsSaving = false;
            }
        }
        /// <summary>
        /// Fetches by SiteId with no check that it is positive; a null result returns false and
        /// leaves Site unchanged, otherwise the loaded values go into the existing Site through
        /// Remap.
        /// </summary>
        protected async Task<bool> LoadAsync()
        {
            try
            {
                IsLoading = true;

                var site = await ValroNixRepository.Current.LoadSiteAsync(SiteId, CancellationToken);
                if (site == null)
                {
                    return false;
                }

				Site.Remap(site);

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
