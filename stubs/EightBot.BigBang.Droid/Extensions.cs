// Stand-in for EightBot.BigBang.Droid's view extensions, written from 002's callers. Bind puts an
// adapter on a list, grid, pager or spinner and gives a disposable that takes it off again (it lives in
// the bound view's namespace, as some screens that bind import no other namespace of it); a spinner
// bound to a list shows the items' texts, tells onSelected what the user picks and moves its selection
// to the item isSelected names whenever the list or the given observable changes. The others: action
// bar tabs that turn a pager's pages, menu items enabled or dimmed, touch highlights, the keyboard,
// the modal alert from an activity, and fades (in the animation library's namespace, where the screen
// that fades looks for them).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Views;
using ReactiveUI;
using Color = Android.Graphics.Color;
using Fragment = Android.Support.V4.App.Fragment;

namespace EightBot.BigBang.Droid.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>A tab (not yet added) that shows the pager's page at the tab's position when picked.</summary>
        public static Android.App.ActionBar.Tab GetViewPageTab(this ViewPager pager, Android.App.ActionBar actionBar, string title)
        {
            var tab = actionBar.NewTab().SetText(title);
            tab.TabSelected += (sender, e) => pager.CurrentItem = tab.Position;
            return tab;
        }

        /// <summary>The bitmap encoded in the format (PNG or JPEG, at the quality), as bytes.</summary>
        public static byte[] ToByteArray(this Android.Graphics.Bitmap bitmap, Android.Graphics.Bitmap.CompressFormat format, int quality)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                bitmap.Compress(format, quality, stream);
                return stream.ToArray();
            }
        }

        /// <summary>Enables or disables the item (a disabled item's icon is shown dimmed); no item (a menu not built yet) is left alone.</summary>
        public static IMenuItem SetEnabledWithAlpha(this IMenuItem item, bool enabled) => item?.SetEnabled(enabled);

        /// <summary>The image shows the highlight colour while touched and for `duration` ms after, the normal colour otherwise.</summary>
        public static IDisposable AddTouchHighlight(this ImageView view, Color highlightColor, Color normalColor, int duration = 200)
        {
            view.SetBackgroundColor(normalColor);
            EventHandler<Android.Views.View.TouchEventArgs> touched = (sender, e) =>
            {
                e.Handled = false;
                if (e.Event.ActionMasked == MotionEventActions.Down)
                {
                    view.SetBackgroundColor(highlightColor);
                }
                else if (e.Event.ActionMasked == MotionEventActions.Up || e.Event.ActionMasked == MotionEventActions.Cancel)
                {
                    view.PostDelayed(() => view.SetBackgroundColor(normalColor), duration);
                }
            };
            view.Touch += touched;
            return Disposable.Create(() => view.Touch -= touched);
        }

        public static void DismissKeyboard(this Fragment fragment)
        {
            var view = fragment.Activity?.CurrentFocus ?? fragment.View;
            if (view != null)
            {
                Keyboard(fragment.Activity).HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
        }

        public static void RequestKeyboardFocus(this EditText editText, Fragment fragment)
        {
            editText.RequestFocus();
            Keyboard(fragment.Activity).ShowSoftInput(editText, ShowFlags.Implicit);
        }

        public static void RemoveKeyboardFocus(this EditText editText, Fragment fragment)
        {
            editText.ClearFocus();
            Keyboard(fragment.Activity).HideSoftInputFromWindow(editText.WindowToken, HideSoftInputFlags.None);
        }

        public static Task<SelectedModalAlertViewButton> ShowModalAlertViewAsync(this FragmentActivity activity, string title, string promptText,
            string neutralButtonText = null, string positiveButtonText = null, string negativeButtonText = null, Color titleColor = default(Color)) =>
            ModalAlertDialog.ShowModalAlertViewAsync(activity, title, promptText, neutralButtonText, positiveButtonText, negativeButtonText, titleColor);

        static InputMethodManager Keyboard(Context context) => (InputMethodManager)context.GetSystemService(Context.InputMethodService);
    }
}

namespace Android.Widget
{
    /// <summary>Bind for the adapter views: in the widgets' own namespace, where every screen that binds one sees it.</summary>
    public static class AdapterViewBindExtensions
    {
        public static IDisposable Bind(this AbsListView list, IListAdapter adapter)
        {
            list.Adapter = adapter;
            return Disposable.Create(() =>
            {
                if (list.Adapter == adapter)
                {
                    list.Adapter = null;
                }
            });
        }

        /// <summary>A hint, when given, is a first row that the user picks for "nothing" (onSelected gets default).</summary>
        public static IDisposable Bind<T>(this Spinner spinner, IEnumerable<T> items, Action<T> onSelected, Func<T, bool> isSelected,
            Func<T, string> displayText, string hint = null) =>
            new SpinnerBinding<T>(spinner, Observable.Return(items), onSelected, isSelected, displayText, Observable.Never<Unit>(), hint, true, default(Color));

        /// <summary>
        /// The selection also follows selectionChanged. The hint is a first row shown while nothing is chosen; with
        /// hintSelectable the user can pick it to clear the choice, else picking it keeps the choice. hintColor colours it.
        /// </summary>
        public static IDisposable Bind<T, TValue>(this Spinner spinner, IEnumerable<T> items, Action<T> onSelected, Func<T, bool> isSelected,
            Func<T, string> displayText, IObservable<TValue> selectionChanged, string hint = null, bool hintSelectable = false,
            Color hintColor = default(Color)) =>
            new SpinnerBinding<T>(spinner, Observable.Return(items), onSelected, isSelected, displayText, selectionChanged.Select(_ => Unit.Default),
                hint, hintSelectable, hintColor);

        /// <summary>The spinner shows whichever list the observable gives last.</summary>
        public static IDisposable Bind<T>(this Spinner spinner, IObservable<IEnumerable<T>> items, Action<T> onSelected, Func<T, bool> isSelected,
            Func<T, string> displayText) =>
            new SpinnerBinding<T>(spinner, items, onSelected, isSelected, displayText, Observable.Never<Unit>(), null, false, default(Color));

        /// <summary>The spinner's adapter: the hint row (if any), then a text row per item.</summary>
        sealed class SpinnerBinding<T> : BaseAdapter
        {
            readonly Spinner _spinner;
            readonly Action<T> _onSelected;
            readonly Func<T, bool> _isSelected;
            readonly Func<T, string> _displayText;
            readonly string _hint;
            readonly bool _hintSelectable;
            readonly Color _hintColor;
            readonly CompositeDisposable _subscriptions = new CompositeDisposable();
            readonly SerialDisposable _listChanges = new SerialDisposable();
            IEnumerable<T> _source = Enumerable.Empty<T>();
            List<T> _items = new List<T>();
            int _expected = AdapterView.InvalidPosition;

            public SpinnerBinding(Spinner spinner, IObservable<IEnumerable<T>> lists, Action<T> onSelected, Func<T, bool> isSelected,
                Func<T, string> displayText, IObservable<Unit> selectionChanged, string hint, bool hintSelectable, Color hintColor)
            {
                _spinner = spinner;
                _onSelected = onSelected;
                _isSelected = isSelected;
                _displayText = displayText;
                _hint = hint;
                _hintSelectable = hintSelectable;
                _hintColor = hintColor;
                spinner.Adapter = this;
                spinner.ItemSelected += OnItemSelected;
                _subscriptions.Add(_listChanges);
                _subscriptions.Add(lists.Subscribe(list =>
                {
                    _source = list ?? Enumerable.Empty<T>();
                    _listChanges.Disposable = list is INotifyCollectionChanged changing
                        ? Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                            h => changing.CollectionChanged += h, h => changing.CollectionChanged -= h)
                            .ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => Refresh())
                        : Disposable.Empty;
                    Refresh();
                }));
                _subscriptions.Add(selectionChanged.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => Select()));
            }

            int HintRows => _hint == null ? 0 : 1;

            public override int Count => HintRows + _items.Count;

            public override long GetItemId(int position) => position;

            public override bool AreAllItemsEnabled() => HintRows == 0 || _hintSelectable;

            public override bool IsEnabled(int position) => position >= HintRows || _hintSelectable;

            public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
            {
                var row = new TextView(parent.Context);
                if (position < HintRows)
                {
                    row.Text = _hint;
                    if (!_hintColor.Equals(default(Color)))
                    {
                        row.SetTextColor(_hintColor);
                    }
                }
                else
                {
                    row.Text = _displayText(_items[position - HintRows]);
                }
                return row;
            }

            void Refresh()
            {
                _items = _source.ToList();
                NotifyDataSetChanged();
                Select();
            }

            /// <summary>Shows the item isSelected names, else the hint (or the first row); the view model is not told.</summary>
            void Select()
            {
                var index = _items.FindIndex(item => _isSelected(item));
                _expected = index >= 0 ? index + HintRows : Count > 0 ? 0 : AdapterView.InvalidPosition;
                _spinner.SetSelection(_expected);
            }

            /// <summary>A row the user picks (not one this binding selected) goes to onSelected.</summary>
            void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
            {
                if (e.Position == _expected)
                {
                    return;
                }
                if (e.Position >= HintRows)
                {
                    _expected = e.Position;
                    _onSelected(_items[e.Position - HintRows]);
                }
                else if (_hintSelectable)
                {
                    _expected = e.Position;
                    _onSelected(default(T));
                }
                else
                {
                    Select();
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _subscriptions.Dispose();
                    _spinner.ItemSelected -= OnItemSelected;
                    if (_spinner.Adapter == this)
                    {
                        _spinner.Adapter = null;
                    }
                }
                base.Dispose(disposing);
            }
        }
    }
}

namespace EightBot.AnimExt.Droid
{
    /// <summary>The animation extension the screens take from EightBot's animation namespaces.</summary>
    public static class ViewAnimationExtensions
    {
        /// <summary>Fades the view in (shown, opaque) or out (transparent); nothing is animated on this device.</summary>
        public static void Fade(this global::Android.Views.View view, FadeType fadeType, int duration)
        {
            if (fadeType == FadeType.In)
            {
                view.Visibility = global::Android.Views.ViewStates.Visible;
                view.Alpha = 1;
            }
            else
            {
                view.Alpha = 0;
            }
        }
    }
}

namespace Android.Support.V4.View
{
    public static class ViewPagerBindExtensions
    {
        public static IDisposable Bind(this ViewPager pager, PagerAdapter adapter)
        {
            pager.Adapter = adapter;
            return Disposable.Create(() =>
            {
                if (pager.Adapter == adapter)
                {
                    pager.Adapter = null;
                }
            });
        }
    }
}
