/*
 * Raises LoadMoreItems whenever a scroll event reports the last item as visible, for paging.
 * Unlike PagedListView nothing tracks the previous count, so every Scroll event at the end emits
 * again.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;
using ReactiveUI;
using Subjects = System.Reactive.Subjects;

namespace ValroNix.Droid.Views
{
    public class PagedListView2 : ListView
    {
        private IDisposable _scrollSubscription;

        public IObservable<int> LoadMoreItems => _loadMoreItems.AsObservable();

        private readonly Subjects.Subject<int> _loadMoreItems = new Subjects.Subject<int>();

        public PagedListView2(Context context) : base(context)
        {
            Initialize();
        }

        public PagedListView2(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        protected PagedListView2(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public PagedListView2(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public PagedListView2(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Scroll events are filtered to those where first visible index plus visible count
            // equals the total, e.g. 15 + 5 == 20, then moved to RxApp's main-thread scheduler
            // before the subject fires.
            _scrollSubscription = Observable.FromEventPattern<Android.Widget.AbsListView.ScrollEventArgs>(x => Scroll += x, x => Scroll -= x)
                                         .Where(args => args.EventArgs.FirstVisibleItem + args.EventArgs.VisibleItemCount == args.EventArgs.TotalItemCount)
                                         .Select(args => args.EventArgs.TotalItemCount)
                                         .ObserveOn(RxApp.MainThreadScheduler)
                                         .Subscribe(totalItemCount => 
                                         {
                                             // Emits 0 regardless of the count selected above.
                                             _loadMoreItems.OnNext(0);
                                         });
        }

        /// <summary>
        /// Disposing the subscription detaches the Scroll handler added by FromEventPattern;
        /// nulling it makes a second Dispose call skip this step.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_scrollSubscription != null)
            {
                _scrollSubscription.Dispose();
                _scrollSubscription = null;
            }

            base.Dispose(disposing);
        }
    }
}
