// Stand-in for the support library's fragments (Android.Support.V4.App): a FragmentActivity hosts a
// FragmentManager; a fragment goes through its lifecycle as the manager's host does (OnAttach, OnCreate,
// OnCreateView with its view put into its container view, OnActivityCreated, OnStart, OnResume, and back
// down to OnDetach); transactions add, replace and remove fragments in a container once the current work
// is done (or at once, for the Immediate calls) and, with AddToBackStack, are undone by PopBackStack; the
// activity's back key pops the back stack before it leaves. Fragments that have an options menu add to
// the activity's, and hear its items after the activity.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;

        bool _hasOptionsMenu;
        bool _userVisibleHint = true;
        FragmentManager _childFragmentManager;

        internal int State { get; set; }

        internal FragmentManager Manager { get; set; }

        internal bool MenuVisible { get; private set; } = true;

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Android.Content.Res.Resources Resources => Activity?.Resources;

        public View View { get; private set; }

        public Bundle Arguments { get; set; }

        public FragmentManager FragmentManager => Manager;

        public FragmentManager ChildFragmentManager => _childFragmentManager ?? (_childFragmentManager = new FragmentManager(this));

        public Fragment ParentFragment => Manager?.ParentFragment;

        /// <summary>The id of the container view the fragment was put into.</summary>
        public int Id { get; internal set; }

        public string Tag { get; internal set; }

        public bool IsAdded => Activity != null && Manager != null && Manager.Added.Contains(this);

        public bool IsResumed => State == Resumed;

        public bool IsVisible => IsAdded && View != null && View.IsShown;

        public bool IsRemoving { get; internal set; }

        public bool RetainInstance { get; set; }

        public bool HasOptionsMenu
        {
            get => _hasOptionsMenu;
            set
            {
                if (_hasOptionsMenu != value)
                {
                    _hasOptionsMenu = value;
                    if (IsAdded)
                    {
                        Activity.InvalidateOptionsMenu();
                    }
                }
            }
        }

        public virtual bool UserVisibleHint
        {
            get => _userVisibleHint;
            set => _userVisibleHint = value;
        }

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public virtual void SetMenuVisibility(bool menuVisible)
        {
            if (MenuVisible != menuVisible)
            {
                MenuVisible = menuVisible;
                if (HasOptionsMenu && IsAdded)
                {
                    Activity.InvalidateOptionsMenu();
                }
            }
        }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        /// <summary>The result comes back to this fragment's OnActivityResult.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityFromFragment(this, intent, requestCode);

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual void OnPrepareOptionsMenu(IMenu menu)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Takes the fragment up or down its lifecycle to the given state.</summary>
        internal void MoveToState(int target, ViewGroup container)
        {
            while (State < target)
            {
                switch (State)
                {
                    case Initializing:
                        Activity = Manager.Host;
                        OnAttach(Activity);
                        if (!IsCreated)
                        {
                            OnCreate(null);
                            IsCreated = true;
                        }
                        State = Created;
                        break;
                    case Created:
                        View = OnCreateView(Activity.LayoutInflater, container, null);
                        if (View != null)
                        {
                            if (View.Parent is ViewGroup old)
                            {
                                old.RemoveView(View);
                            }
                            container?.AddView(View);
                            OnViewCreated(View, null);
                        }
                        OnActivityCreated(null);
                        State = ActivityCreated;
                        ChildFragmentManager.MoveTo(ActivityCreated);
                        break;
                    case ActivityCreated:
                        OnStart();
                        State = Started;
                        ChildFragmentManager.MoveTo(Started);
                        break;
                    case Started:
                        OnResume();
                        State = Resumed;
                        ChildFragmentManager.MoveTo(Resumed);
                        break;
                }
            }
            while (State > target)
            {
                switch (State)
                {
                    case Resumed:
                        ChildFragmentManager.MoveTo(Started);
                        OnPause();
                        State = Started;
                        break;
                    case Started:
                        ChildFragmentManager.MoveTo(ActivityCreated);
                        OnStop();
                        State = ActivityCreated;
                        break;
                    case ActivityCreated:
                        ChildFragmentManager.MoveTo(Created);
                        OnDestroyView();
                        if (View?.Parent is ViewGroup parent)
                        {
                            parent.RemoveView(View);
                        }
                        View = null;
                        State = Created;
                        break;
                    case Created:
                        ChildFragmentManager.MoveTo(Initializing);
                        // A retained fragment that is not being removed skips OnDestroy at every
                        // teardown here, including the activity's own OnDestroy. The support
                        // library skips it only while the activity is being recreated for a
                        // configuration change.
                        if (!RetainInstance || IsRemoving)
                        {
                            OnDestroy();
                            IsCreated = false;
                        }
                        OnDetach();
                        Activity = null;
                        State = Initializing;
                        break;
                }
            }
        }

        internal bool IsCreated { get; private set; }
    }

    /// <summary>A back stack entry: one committed transaction that AddToBackStack kept.</summary>
    public interface IBackStackEntry
    {
        int Id { get; }
        string Name { get; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        readonly List<Action> _pending = new List<Action>();
        readonly FragmentActivity _activity;
        bool _executing;
        int _nextId;

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        internal FragmentManager(Fragment parent)
        {
            ParentFragment = parent;
        }

        internal Fragment ParentFragment { get; }

        internal FragmentActivity Host => _activity ?? ParentFragment.Activity;

        internal int State { get; private set; }

        internal List<Fragment> Added => _added;

        /// <summary>The active fragments, as this library gives them: those added, then those a back stack entry keeps to bring back.</summary>
        public IList<Fragment> Fragments => _added.Concat(_backStack.SelectMany(t => t.Removed)).Distinct().ToList();

        public int BackStackEntryCount => _backStack.Count;

        public IBackStackEntry GetBackStackEntryAt(int index) => _backStack[index];

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>
        /// Only added fragments are searched here; the support library looks through the added
        /// fragments first and then through the active ones, so it also finds a fragment that a
        /// back stack entry keeps, which gives null here.
        /// </summary>
        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.Id == id);

        /// <summary>
        /// Only added fragments are searched, so a fragment kept by a back stack entry gives null
        /// here; the support library goes on to search the active fragments too and would find it.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        public void PopBackStack() => Enqueue(() => PopOne());

        public void PopBackStack(string name, int flags) => Enqueue(() => PopTo(t => t.Name == name, flags));

        /// <summary>
        /// A negative id, such as -1, pops the top entry here because it matches the probe
        /// transaction's id. The support library throws IllegalArgumentException for a negative id
        /// instead.
        /// </summary>
        public void PopBackStack(int id, int flags) => Enqueue(() => PopTo(t => t.Id == id, flags));

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return PopOne();
        }

        public bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            return PopTo(t => t.Name == name, flags);
        }

        public bool ExecutePendingTransactions()
        {
            // A nested call made while transactions run gives false here. The support library
            // throws IllegalStateException when the manager is already executing transactions.
            if (_executing)
            {
                return false;
            }
            _executing = true;
            try
            {
                return Batch(() =>
                {
                    var any = false;
                    while (_pending.Count > 0)
                    {
                        var next = _pending[0];
                        _pending.RemoveAt(0);
                        next();
                        any = true;
                    }
                    return any;
                });
            }
            finally
            {
                _executing = false;
            }
        }

        /// <summary>
        /// Runs transactions together, as Android does: the fragments they bring in go no further than created
        /// until all have run; then those that stay take the manager's state.
        /// </summary>
        bool Batch(Func<bool> work)
        {
            bool done;
            _batch++;
            try
            {
                done = work();
            }
            finally
            {
                _batch--;
            }
            if (_batch == 0)
            {
                MoveTo(State);
            }
            return done;
        }

        int _batch;

        internal void Enqueue(Action action)
        {
            _pending.Add(action);
            new Handler(Looper.MainLooper).Post(() => ExecutePendingTransactions());
        }

        internal int Commit(FragmentTransaction transaction)
        {
            var id = transaction.AddToBackStackCalled ? _nextId++ : -1;
            transaction.Id = id;
            Enqueue(() => Run(transaction));
            return id;
        }

        internal void Run(FragmentTransaction transaction)
        {
            transaction.Execute();
            if (transaction.AddToBackStackCalled)
            {
                _backStack.Add(transaction);
            }
            Host?.InvalidateOptionsMenu();
        }

        bool PopOne()
        {
            if (_backStack.Count == 0)
            {
                return false;
            }
            var top = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            top.Undo();
            Host?.InvalidateOptionsMenu();
            return true;
        }

        bool PopTo(Func<FragmentTransaction, bool> match, int flags)
        {
            if (_backStack.Count > 0 && match(new FragmentTransaction(this)))
            {
                // No name (or id): the top entry, or with PopBackStackInclusive every entry.
                return (flags & PopBackStackInclusive) != 0 ? PopTo(t => t == _backStack[0], flags) : PopOne();
            }
            var index = _backStack.FindLastIndex(t => match(t));
            if (index < 0)
            {
                return false;
            }
            var keep = (flags & PopBackStackInclusive) != 0 ? index : index + 1;
            return Batch(() =>
            {
                while (_backStack.Count > keep)
                {
                    PopOne();
                }
                return true;
            });
        }

        internal ViewGroup FindContainer(int containerId) => containerId == 0 ? null :
            (ViewGroup)(ParentFragment != null ? ParentFragment.View?.FindViewById(containerId) : _activity.FindViewById(containerId))
            ?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerId.ToString("x") + " for fragment");

        internal void AddFragment(Fragment fragment)
        {
            if (_added.Contains(fragment))
            {
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            }
            _added.Add(fragment);
            fragment.Manager = this;
            fragment.IsRemoving = false;
            fragment.MoveToState(_batch > 0 ? Math.Min(State, Fragment.Created) : State, FindContainer(fragment.Id));
        }

        /// <summary>Takes the fragment out; one that a back stack entry may bring back keeps its instance (its view goes).</summary>
        internal void RemoveFragment(Fragment fragment, bool keptOnBackStack)
        {
            if (!_added.Remove(fragment))
            {
                return;
            }
            fragment.IsRemoving = !keptOnBackStack;
            fragment.MoveToState(keptOnBackStack ? Math.Min(Fragment.Created, fragment.State) : Fragment.Initializing, null);
        }

        /// <summary>Takes every added fragment (and so their children) to the host's state.</summary>
        internal void MoveTo(int state)
        {
            State = state;
            foreach (var fragment in _added.ToList())
            {
                fragment.MoveToState(state, state >= Fragment.ActivityCreated && fragment.View == null ? FindContainer(fragment.Id) : null);
            }
        }

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            var show = false;
            foreach (var fragment in Visible())
            {
                if (fragment.HasOptionsMenu && fragment.MenuVisible)
                {
                    fragment.OnCreateOptionsMenu(menu, inflater);
                    show = true;
                }
                show |= fragment.ChildFragmentManager.DispatchCreateOptionsMenu(menu, inflater);
            }
            return show;
        }

        internal void DispatchPrepareOptionsMenu(IMenu menu)
        {
            foreach (var fragment in Visible())
            {
                if (fragment.HasOptionsMenu && fragment.MenuVisible)
                {
                    fragment.OnPrepareOptionsMenu(menu);
                }
                fragment.ChildFragmentManager.DispatchPrepareOptionsMenu(menu);
            }
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item) => Visible().Any(fragment =>
            (fragment.HasOptionsMenu && fragment.MenuVisible && fragment.OnOptionsItemSelected(item)) ||
            fragment.ChildFragmentManager.DispatchOptionsItemSelected(item));

        IEnumerable<Fragment> Visible() => _added.Where(f => f.State >= Fragment.Created).ToList();
    }

    public class FragmentTransaction : Java.Lang.Object, IBackStackEntry
    {
        readonly FragmentManager _manager;
        readonly List<(char Op, int ContainerId, Fragment Fragment, string Tag)> _ops = new List<(char, int, Fragment, string)>();
        readonly List<(Fragment Fragment, bool Added)> _done = new List<(Fragment, bool)>();
        bool _committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public int Id { get; internal set; } = -1;

        public string Name { get; private set; }

        internal bool AddToBackStackCalled { get; private set; }

        internal IEnumerable<Fragment> Removed => _done.Where(d => !d.Added).Select(d => d.Fragment);

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op('a', containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op('a', containerViewId, fragment, tag);

        public FragmentTransaction Add(Fragment fragment, string tag) => Op('a', 0, fragment, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op('r', containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op('r', containerViewId, fragment, tag);

        public FragmentTransaction Remove(Fragment fragment) => Op('d', fragment.Id, fragment, null);

        public FragmentTransaction AddToBackStack(string name)
        {
            AddToBackStackCalled = true;
            Name = name;
            return this;
        }

        /// <summary>
        /// The transit argument is ignored and the stub plays no animation; the support library
        /// stores it to choose the transaction's transition animation.
        /// </summary>
        public FragmentTransaction SetTransition(int transit) => this;

        /// <summary>
        /// This commit never checks whether the activity's state was already saved, so committing
        /// after the state is saved does not throw here as it does in the support library. For the
        /// same reason, CommitAllowingStateLoss behaves just like Commit.
        /// </summary>
        public int Commit()
        {
            if (_committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            _committed = true;
            return _manager.Commit(this);
        }

        public int CommitAllowingStateLoss() => Commit();

        /// <summary>Runs the transaction now (it may not go on the back stack).</summary>
        public void CommitNow()
        {
            // Unlike the support library, which throws IllegalStateException when AddToBackStack
            // was called first or the transaction was already committed, this stub runs the
            // transaction anyway. Run then puts it on the back stack when AddToBackStack was
            // called.
            _committed = true;
            _manager.Run(this);
        }

        public void CommitNowAllowingStateLoss() => CommitNow();

        FragmentTransaction Op(char op, int containerId, Fragment fragment, string tag)
        {
            _ops.Add((op, containerId, fragment, tag));
            return this;
        }

        internal void Execute()
        {
            foreach (var (op, containerId, fragment, tag) in _ops)
            {
                if (op == 'r')
                {
                    foreach (var old in _manager.Added.Where(f => f.Id == containerId && f != fragment).ToList())
                    {
                        _manager.RemoveFragment(old, AddToBackStackCalled);
                        _done.Add((old, false));
                    }
                }
                if (op == 'd')
                {
                    _manager.RemoveFragment(fragment, AddToBackStackCalled);
                    _done.Add((fragment, false));
                }
                else if (!_manager.Added.Contains(fragment))
                {
                    fragment.Id = containerId;
                    fragment.Tag = tag ?? fragment.Tag;
                    _manager.AddFragment(fragment);
                    _done.Add((fragment, true));
                }
            }
        }

        /// <summary>Pops the entry: what it added goes, what it took out comes back, last first.</summary>
        internal void Undo()
        {
            for (var i = _done.Count - 1; i >= 0; i--)
            {
                var (fragment, added) = _done[i];
                if (added)
                {
                    _manager.RemoveFragment(fragment, false);
                }
                else
                {
                    _manager.AddFragment(fragment);
                }
            }
            _done.Clear();
        }
    }

    /// <summary>An activity that hosts support fragments: they follow its lifecycle, menu and back key.</summary>
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragments;

        public FragmentManager SupportFragmentManager => _fragments ?? (_fragments = new FragmentManager(this));

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.MoveTo(Fragment.Created);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.MoveTo(Fragment.ActivityCreated);
            SupportFragmentManager.MoveTo(Fragment.Started);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.MoveTo(Fragment.Resumed);
            SupportFragmentManager.ExecutePendingTransactions();
        }

        protected override void OnPause()
        {
            SupportFragmentManager.MoveTo(Fragment.Started);
            base.OnPause();
        }

        protected override void OnStop()
        {
            SupportFragmentManager.MoveTo(Fragment.ActivityCreated);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.MoveTo(Fragment.Initializing);
            base.OnDestroy();
        }

        /// <summary>The back key pops the fragment back stack; with none left, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                Finish();
            }
        }

        internal override bool DispatchCreateOptionsMenu(IMenu menu) =>
            base.DispatchCreateOptionsMenu(menu) | SupportFragmentManager.DispatchCreateOptionsMenu(menu, MenuInflater);

        internal override bool DispatchPrepareOptionsMenu(IMenu menu)
        {
            var show = base.DispatchPrepareOptionsMenu(menu);
            SupportFragmentManager.DispatchPrepareOptionsMenu(menu);
            return show;
        }

        public override bool PerformOptionsItemSelected(IMenuItem item) =>
            OnOptionsItemSelected(item) || SupportFragmentManager.DispatchOptionsItemSelected(item);

        readonly Dictionary<int, Fragment> _resultFragments = new Dictionary<int, Fragment>();

        /// <summary>
        /// The support library throws IllegalArgumentException when the request code uses more than
        /// its lower 16 bits and tags the code with the fragment's index. Here any code is
        /// accepted, and a later fragment that uses the same code takes the result from the earlier
        /// one.
        /// </summary>
        internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            _resultFragments[requestCode] = fragment;
            StartActivityForResult(intent, requestCode);
        }

        internal override void DispatchActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (_resultFragments.TryGetValue(requestCode, out var fragment))
            {
                _resultFragments.Remove(requestCode);
                fragment.OnActivityResult(requestCode, (int)resultCode, data);
                return;
            }
            base.DispatchActivityResult(requestCode, resultCode, data);
        }
    }

    public static class NavUtils
    {
        /// <summary>Goes up to the activity's parent (its Activity attribute's ParentActivity), finishing this one.</summary>
        public static void NavigateUpFromSameTask(Android.App.Activity sourceActivity)
        {
            var parent = (ActivityAttribute)Attribute.GetCustomAttribute(sourceActivity.GetType(), typeof(ActivityAttribute));
            if (parent?.ParentActivity == null)
            {
                throw new Java.Lang.IllegalArgumentException("Activity " + sourceActivity.GetType().Name + " does not have a parent activity name specified.");
            }
            sourceActivity.StartActivity(new Intent(sourceActivity, parent.ParentActivity).AddFlags(ActivityFlags.ClearTop));
            sourceActivity.Finish();
        }
    }
}

namespace Android.App
{
    /// <summary>The framework's own fragment type; the app's code only names it.</summary>
    public class Fragment : Java.Lang.Object
    {
    }
}
