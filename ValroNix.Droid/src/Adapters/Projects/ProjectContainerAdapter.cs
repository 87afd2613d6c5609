/*
 * Feeds a view pager two pages, the project list and the project invite list, whose fragments are
 * created in the constructor. Tab titles come from each fragment's view model. ReloadPage lets a
 * caller rerun one page's load command by index.
 */
using System;

using Android.Support.V4.App;

using Android.Util;

using Java.Lang;

using ValroNix.Droid.Fragments.Projects;

using ReactiveUI;

namespace ValroNix.Droid.Adapters.Projects
{
    public class ProjectContainerAdapter : FragmentStatePagerAdapter
    {

        /// <summary>
        /// Settable from outside, and GetItem returns whatever instance is assigned at the time of
        /// the call.
        /// </summary>
        public ProjectList ProjectList { get; set; }
        public ProjectInviteList ProjectInviteList { get; set; }

        /// <summary>
        /// Must match the positions 0 and 1 handled by GetItem, GetPageTitleFormatted and
        /// ReloadPage.
        /// </summary>
        public const int TabCount = 2;
        public ProjectContainerAdapter(FragmentManager manager)  : base(manager)
        { 
            ProjectList = new ProjectList(); 
            ProjectInviteList = new ProjectInviteList();
        }

        public override int Count
        {
            get
            {
                return TabCount;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            switch (position)
            {
                case 0:
                    return ProjectList;
                case 1:
                    return ProjectInviteList;
                default:
                    return null;
            }
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            switch (position)
            {
                case 0:
                    return new Java.Lang.String(ProjectList.ViewModel.Title);
                case 1:
                    return new Java.Lang.String(ProjectInviteList.ViewModel.Title);
                default:
                    return new Java.Lang.String();
            }
        }

        /// <summary>
        /// Index 0 runs the project list's LoadCommand and index 1 the invite list's. Any other
        /// index does nothing.
        /// </summary>
        public void ReloadPage(int pageIndex)
        {
            try
            { 

                switch (pageIndex)
                {
                    case 0:
                        ProjectList.ViewModel.LoadCommand.Execute(null);
                        break;
                    case 1:
                        ProjectInviteList.ViewModel.LoadCommand.Execute(null);
                        break;
                }
            }
            catch(System.Exception)
            {

            }
        }
    }
}
