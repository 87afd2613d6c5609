/*
 * Feeds a view pager five commission list pages, one fragment per page, each built once in the
 * constructor around its own view model. The pager asks for pages by position 0 to 4 and gets back
 * the same stored instance each time. Tab titles are read from the matching fragment's view model
 * when requested.
 */
using System;

using Android.Widget;

using Android.Support.V4.App;
using ValroNix.Droid.Fragments.Commissions;
using ValroNix.MobileCore.ViewModels.Commissions;
using ReactiveUI;

namespace ValroNix.Droid.Adapters.Commissions
{
    public class CommissionPanelListContainerAdapter : FragmentStatePagerAdapter
    {
        /// <summary>
        /// Must equal the number of positions handled in GetItem and GetPageTitleFormatted, which
        /// both cover 0 through 4.
        /// </summary>
        public const int TabCount = 5;

        /// <summary>
        /// One stored fragment per tab, assigned only in the constructor and returned unchanged by
        /// GetItem.
        /// </summary>
        private CommissionPanelListFragment _rentarelFragment;
        private CommissionPanelPartListFragment _riFragment;
        private CommissionPanelPartListFragment _replFragment;
        private CommissionConventionalItemsListFragment _conventionalBodyFragment;
        private CommissionConventionalItemsListFragment _conventionalPaintFragment;

        public override int Count
        {
            get
            {
                // Reports zero pages unless all five fragment fields are set, so the pager never
                // asks for a position whose fragment is null.
                if (_rentarelFragment == null || _riFragment == null || _replFragment == null || _conventionalBodyFragment == null || _conventionalPaintFragment == null)
                {
                    return 0;
                }

                return TabCount;
            }
        }

        /// <summary>
        /// Argument order fixes tab order: rentarel is position 0, ri 1, repl 2, conventional body
        /// 3 and conventional paint 4. The ri and repl tabs share one fragment type and differ only
        /// by their view model.
        /// </summary>
        public CommissionPanelListContainerAdapter(CommissionPanelList rentarelViewModel, CommissionPanelPartList riViewModel, CommissionPanelPartList replViewModel,
                ConventionalItemsList conventionalBodyViewModel, ConventionalItemsList conventionalPaintViewModel, FragmentManager manager) : base(manager)
        {
            _rentarelFragment = new CommissionPanelListFragment(rentarelViewModel);
            _riFragment = new CommissionPanelPartListFragment(riViewModel);
            _replFragment = new CommissionPanelPartListFragment(replViewModel);
            _conventionalBodyFragment = new CommissionConventionalItemsListFragment(conventionalBodyViewModel);
            _conventionalPaintFragment = new CommissionConventionalItemsListFragment(conventionalPaintViewModel);
        }


        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            switch (position)
            {
                case 0:
                    return _rentarelFragment;
                case 1:
                    return _riFragment;
                case 2:
                    return _replFragment;
                case 3:
                    return _conventionalBodyFragment;
                case 4:
                    return _conventionalPaintFragment;
                default:
                    // Positions outside 0 to 4 yield null, which Count keeps the pager from
                    // requesting.
                    return null;
            }
        }

        /// <summary>
        /// Reads Title at call time, so a title changed on a view model appears the next time the
        /// pager asks. For example, position 3 returns the conventional body view model's Title.
        /// </summary>
        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            switch (position)
            {
                case 0:
                    return new Java.Lang.String(_rentarelFragment.ViewModel.Title);
                case 1:
                    return new Java.Lang.String(_riFragment.ViewModel.Title);
                case 2:
                    return new Java.Lang.String(_replFragment.ViewModel.Title);
                case 3:
                    return new Java.Lang.String(_conventionalBodyFragment.ViewModel.Title);
                case 4:
                    return new Java.Lang.String(_conventionalPaintFragment.ViewModel.Title);
                default:
                    // Out-of-range positions get an empty title rather than null.
                    return new Java.Lang.String();
            }
        }

    }
}
