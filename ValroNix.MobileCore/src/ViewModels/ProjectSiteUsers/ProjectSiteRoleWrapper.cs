/*
 * Wraps a single ProjectSiteRoleType, fixed at construction, in a view model whose Title and
 * ToString both give its readable name, or an empty string for Unknown.
 */
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ValroNix.Models;
using ProjectSiteRoleType = ValroNix.Models.ProjectSiteRoleType;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    public class ProjectSiteRoleWrapper : EightBot.BigBang.ViewModel.ViewModelBase<ProjectSiteRoleWrapper>
    {
        private ProjectSiteRoleType _roleType;

        public ProjectSiteRoleType Value
        {
            get { return _roleType; }
        }

        public override string Title
        {
            get { return ToString(); }
        }

        public override AbstractValidator<ProjectSiteRoleWrapper> Validator
        {
            get { return null; }
        }

        public ProjectSiteRoleWrapper(ProjectSiteRoleType roleType)
        {
            _roleType = roleType;
        }

        protected override void RegisterObservables() { }

        public override string ToString()
        {
            // Unknown is the only value mapped to empty text; every other role goes through
            // ToReadableString.
            return _roleType != ProjectSiteRoleType.Unknown ? _roleType.ToReadableString() : string.Empty;
        }
    }
}
