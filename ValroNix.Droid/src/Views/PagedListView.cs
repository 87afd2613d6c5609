/*
 * Raises a LoadMoreItems signal when the list is scrolled to its end, for paging. Initialize turns
 * Scroll events into an Rx stream that keeps only events where the last visible row is the last
 * item, maps each to the total count and, on the main thread, emits once per new count, tracked in
 * previousLastItem. ResetPreviousLastItem lets the same count fire again.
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
    public class PagedListView : ListView
    {
        private IDisposable _scrollSubscription;

        /// <summary>
        /// Always emits 0; the value carries no count.
        /// </summary>
        public IObservable<int> LoadMoreItems => _loadMoreItems.AsObservable();
        private int previousLastItem = -1;

        private readonly Subjects.Subject<int> _loadMoreItems = new Subjects.Subject<int>();

        public PagedListView(Context context) : base(context)
        {
            Initialize();
        }

        public PagedListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        protected PagedListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public PagedListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public PagedListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        public void ResetPreviousLastItem()
        {
            previousLastItem = -1;
        }

        private void Initialize()
        {
            // An empty list passes the filter too (0 + 0 == 0), and because previousLastItem
            // starts at -1, that first event emits.
            _scrollSubscription = Observable.FromEventPattern<Android.Widget.AbsListView.ScrollEventArgs>(x => Scroll += x, x => Scroll -= x)
                                         .Where(args => args.EventArgs.FirstVisibleItem + args.EventArgs.VisibleItemCount == args.EventArgs.TotalItemCount)
                                         .Select(args => args.EventArgs.TotalItemCount)
                                         .ObserveOn(RxApp.MainThreadScheduler)
                                         .Subscribe(totalItemCount => 
                                         {
                                             // With 20 items, repeated scroll events at the end
                                             // all carry 20 and only the first emits; once the
                                             // count changes, say to 40, reaching the end fires
                                             // again.
                                             if (previousLastItem != totalItemCount)
                                             {
                                                 previousLastItem = totalItemCount;
                                                 _loadMoreItems.OnNext(0);
                                             }
                                         });
        }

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
