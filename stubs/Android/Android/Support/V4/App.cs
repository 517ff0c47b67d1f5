// Part of the plain stand-in of the Android framework: the support library's fragments, fragment activity, pager adapters and loader manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Loader = Android.Support.V4.Content.Loader;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class FragmentActivity : Activity
    {
        private SupportLoaderManager _loaderManager;

        /// <summary>
        /// Each read gives a new wrapper over the same fragments; the support library returns one
        /// instance, so managers are not equal by reference.
        /// </summary>
        public virtual FragmentManager SupportFragmentManager => new FragmentManager(SupportFragments);

        public virtual LoaderManager SupportLoaderManager => _loaderManager ?? (_loaderManager = new SupportLoaderManager(State >= ActivityState.Started && State <= ActivityState.Paused));

        internal void StartSupportLoaders() => _loaderManager?.DoStart();

        internal void StopSupportLoaders() => _loaderManager?.DoStop();

        internal void DestroySupportLoaders() => _loaderManager?.DoDestroy();
    }

    public class Fragment : Java.Lang.Object, IManagedFragment
    {
        private readonly FragmentRecord _record = new FragmentRecord();
        private SupportLoaderManager _loaderManager;

        public Fragment()
        {
        }

        FragmentRecord IManagedFragment.Record => _record;

        public FragmentActivity Activity => _record.Activity as FragmentActivity;

        /// <summary>
        /// Settable at any time here; the support library throws once the fragment is active.
        /// </summary>
        public Bundle Arguments { get; set; }

        public FragmentManager FragmentManager => _record.Manager == null ? null : new FragmentManager(_record.Manager);

        public virtual LoaderManager LoaderManager => _loaderManager ?? (_loaderManager = new SupportLoaderManager(_record.State >= FragmentEngine.Started));

        public Resources Resources => (_record.Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity")).Resources;

        public View View => _record.View;

        public string Tag => _record.Tag;

        public int Id => _record.FragmentId;

        public bool IsAdded => _record.Added && _record.Activity != null;

        public bool IsDetached => _record.Detached;

        public bool IsHidden => _record.Hidden;

        public bool IsRemoving => _record.Removing;

        public bool IsResumed => _record.State == FragmentEngine.Resumed;

        /// <summary>
        /// There is no window-token check, unlike the support library, so a view that is not
        /// attached to a window still counts.
        /// </summary>
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// When detached this fails with a NullReferenceException; the support library throws
        /// IllegalStateException.
        /// </summary>
        public void StartActivity(Intent intent) => _record.Activity.StartActivity(intent);

        /// <summary>
        /// The result goes to the activity's OnActivityResult; the support library delivers it to
        /// this fragment's OnActivityResult.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => _record.Activity.StartActivityForResult(intent, requestCode);

        public virtual void OnAttach(Android.App.Activity activity)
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

        internal virtual View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => OnCreateView(inflater, container, savedInstanceState);

        internal virtual void Started() => OnStart();

        internal virtual void Stopped() => OnStop();

        internal virtual void ViewDestroyed() => OnDestroyView();

        internal virtual void ActivityCreated(Bundle savedInstanceState) => OnActivityCreated(savedInstanceState);

        void IManagedFragment.PerformAttach(Android.App.Activity activity) => OnAttach(activity);

        void IManagedFragment.PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        View IManagedFragment.PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => CreateView(inflater, container, savedInstanceState);

        void IManagedFragment.PerformViewCreated(View view, Bundle savedInstanceState) => OnViewCreated(view, savedInstanceState);

        void IManagedFragment.PerformActivityCreated(Bundle savedInstanceState) => ActivityCreated(savedInstanceState);

        void IManagedFragment.PerformStart()
        {
            Started();
            _loaderManager?.DoStart();
        }

        void IManagedFragment.PerformResume() => OnResume();

        void IManagedFragment.PerformPause() => OnPause();

        void IManagedFragment.PerformStop()
        {
            _loaderManager?.DoStop();
            Stopped();
        }

        void IManagedFragment.PerformDestroyView() => ViewDestroyed();

        void IManagedFragment.PerformDestroy()
        {
            _loaderManager?.DoDestroy();
            _loaderManager = null;
            OnDestroy();
        }

        void IManagedFragment.PerformDetach()
        {
            OnDetach();
            _record.Activity = null;
        }

        public override string ToString() => GetType().Name + (_record.Tag == null ? "" : " " + _record.Tag);
    }

    // Shows its dialog while started; dismissing the dialog removes the fragment, or pops the back-stack entry that showed it.
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        private bool _dismissed = true;
        private int _backStackId = -1;
        private bool _viewDestroyed;

        public virtual Dialog Dialog { get; private set; }

        public virtual bool Cancelable { get; set; } = true;

        public virtual bool ShowsDialog { get; set; } = true;

        public virtual void SetCancelable(bool cancelable) => Cancelable = cancelable;

        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            var transaction = manager.BeginTransaction();
            transaction.Add(this, tag);
            transaction.Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            transaction.Add(this, tag);
            return _backStackId = transaction.Commit();
        }

        public virtual void Dismiss() => DismissInternal();

        public virtual void DismissAllowingStateLoss() => DismissInternal();

        private void DismissInternal()
        {
            if (_dismissed)
                return;
            _dismissed = true;
            Dialog?.Dismiss();
            _viewDestroyed = true;
            if (_backStackId >= 0)
                FragmentManager?.Engine.PopBackStack(_backStackId);
            else if (FragmentManager is FragmentManager manager)
                manager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_viewDestroyed)
                DismissInternal();
        }

        internal override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.CreateView(inflater, container, savedInstanceState);
            if (!ShowsDialog)
                return view;
            _viewDestroyed = false;
            // Dialog is not yet set during OnCreateView here; the support library creates the
            // dialog before calling it.
            Dialog = OnCreateDialog(savedInstanceState);
            if (view != null)
                Dialog.SetContentView(view);
            return view;
        }

        internal override void ActivityCreated(Bundle savedInstanceState)
        {
            base.ActivityCreated(savedInstanceState);
            if (Dialog == null)
                return;
            Dialog.SetCancelable(Cancelable);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        internal override void Started()
        {
            base.Started();
            Dialog?.Show();
        }

        internal override void Stopped()
        {
            base.Stopped();
            Dialog?.Hide();
        }

        internal override void ViewDestroyed()
        {
            base.ViewDestroyed();
            if (Dialog != null)
            {
                _viewDestroyed = true;
                Dialog.DismissQuietly();
                Dialog = null;
            }
        }
    }

    // A list (android:id/list) filling the fragment; a row click reaches OnListItemClick.
    public class ListFragment : Fragment
    {
        private IListAdapter _adapter;
        private ListView _list;

        public virtual IListAdapter ListAdapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                if (_list != null)
                    _list.Adapter = value;
            }
        }

        public virtual ListView ListView
        {
            get
            {
                EnsureList();
                return _list;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = new FrameLayout(Activity);
            root.AddView(new ListView(Activity) { Id = Android.Resource.Id.List }, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            root.AddView(new TextView(Activity) { Id = Android.Resource.Id.Empty, Visibility = ViewStates.Gone });
            return root;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            EnsureList();
        }

        public virtual void OnListItemClick(ListView l, View v, int position, long id)
        {
        }

        internal override void ViewDestroyed()
        {
            base.ViewDestroyed();
            _list = null;
        }

        private void EnsureList()
        {
            if (_list != null)
                return;
            var root = View ?? throw new Java.Lang.IllegalStateException("Content view not yet created");
            _list = root as ListView ?? root.FindViewById(Android.Resource.Id.List) as ListView
                ?? throw new Java.Lang.RuntimeException("Your content must have a ListView whose id attribute is 'android.R.id.list'");
            // The empty view is never linked to the list here; the support library sets it as the
            // list's empty view.
            _list.OnItemClickListener = new ClickListener(this);
            if (_adapter != null)
                _list.Adapter = _adapter;
        }

        private sealed class ClickListener : Java.Lang.Object, AdapterView.IOnItemClickListener
        {
            private readonly ListFragment _fragment;

            public ClickListener(ListFragment fragment)
            {
                _fragment = fragment;
            }

            public void OnItemClick(AdapterView parent, View view, int position, long id) => _fragment.OnListItemClick((ListView)parent, view, position, id);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(FragmentEngine engine)
        {
            Engine = engine;
        }

        internal FragmentEngine Engine { get; }

        public virtual int BackStackEntryCount => Engine.BackStackEntryCount;

        public virtual IList<Fragment> Fragments => Engine.Added.OfType<Fragment>().ToList();

        public virtual FragmentTransaction BeginTransaction() => new FragmentTransaction(Engine);

        public virtual bool ExecutePendingTransactions() => Engine.ExecutePendingTransactions();

        public virtual Fragment FindFragmentByTag(string tag) => Engine.FindByTag(tag) as Fragment;

        public virtual Fragment FindFragmentById(int id) => Engine.FindById(id) as Fragment;

        public virtual void PopBackStack() => Engine.PopBackStack();

        public virtual bool PopBackStackImmediate() => Engine.PopBackStackImmediate();
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentEngine _engine;
        private readonly FragmentEngine.Transaction _transaction = new FragmentEngine.Transaction();

        internal FragmentTransaction(FragmentEngine engine)
        {
            _engine = engine;
        }

        private FragmentTransaction Op(string kind, Fragment fragment, int containerId = 0, string tag = null)
        {
            _transaction.Ops.Add(new FragmentEngine.Op { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
            return this;
        }

        public virtual FragmentTransaction Add(Fragment fragment, string tag) => Op("add", fragment, 0, tag);

        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment) => Op("add", fragment, containerViewId);

        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op("add", fragment, containerViewId, tag);

        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op("replace", fragment, containerViewId);

        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op("replace", fragment, containerViewId, tag);

        public virtual FragmentTransaction Remove(Fragment fragment) => Op("remove", fragment);

        public virtual FragmentTransaction Attach(Fragment fragment) => Op("attach", fragment);

        public virtual FragmentTransaction Detach(Fragment fragment) => Op("detach", fragment);

        public virtual FragmentTransaction Show(Fragment fragment) => Op("show", fragment);

        public virtual FragmentTransaction Hide(Fragment fragment) => Op("hide", fragment);

        public virtual FragmentTransaction AddToBackStack(string name)
        {
            _transaction.AddToBackStack = true;
            _transaction.Name = name;
            return this;
        }

        /// <summary>
        /// Animations and transitions are ignored here; the support library plays them.
        /// </summary>
        public virtual FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public virtual FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public virtual FragmentTransaction SetTransition(int transit) => this;

        /// <summary>
        /// This passes the same arguments as CommitAllowingStateLoss; in the support library,
        /// Commit throws once the activity's state is saved.
        /// </summary>
        public virtual int Commit() => _engine.Commit(_transaction, false);

        public virtual int CommitAllowingStateLoss() => _engine.Commit(_transaction, false);

        public virtual void CommitNow() => _engine.Commit(_transaction, true);

        public virtual void CommitNowAllowingStateLoss() => _engine.Commit(_transaction, true);
    }

    // Each page a fragment, kept once made: pages out of reach are detached, and found again by their tag "android:switcher:<pager id>:<position>".
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager _manager;
        private FragmentTransaction _current;
        private Fragment _primary;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        public override void StartUpdate(ViewGroup container)
        {
            if (container.Id == View.NoId)
                throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            _current = _current ?? _manager.BeginTransaction();
            var name = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = _manager.FindFragmentByTag(name);
            if (fragment != null)
            {
                _current.Attach(fragment);
            }
            else
            {
                fragment = GetItem(position);
                _current.Add(container.Id, fragment, name);
            }
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            _current = _current ?? _manager.BeginTransaction();
            _current.Detach((Fragment)@object);
        }

        /// <summary>
        /// This only records the page; the support library also sets menu visibility and the
        /// user-visible hint on the old and new page.
        /// </summary>
        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) => _primary = @object as Fragment;

        public override void FinishUpdate(ViewGroup container)
        {
            if (_current == null)
                return;
            _current.CommitNowAllowingStateLoss();
            _current = null;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    // Each page a fragment, made again when it comes back into reach; pages out of reach are removed.
    public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager _manager;
        private readonly List<Fragment> _fragments = new List<Fragment>();
        private FragmentTransaction _current;

        protected FragmentStatePagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (position < _fragments.Count && _fragments[position] != null)
                return _fragments[position];
            _current = _current ?? _manager.BeginTransaction();
            var fragment = GetItem(position);
            while (_fragments.Count <= position)
                _fragments.Add(null);
            _fragments[position] = fragment;
            _current.Add(container.Id, fragment);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            _current = _current ?? _manager.BeginTransaction();
            if (position < _fragments.Count)
                _fragments[position] = null;
            // No state is kept for the removed page; the support library saves it and hands it to
            // the page when it is made again.
            _current.Remove((Fragment)@object);
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (_current == null)
                return;
            _current.CommitNowAllowingStateLoss();
            _current = null;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    public abstract class LoaderManager : Java.Lang.Object
    {
        public abstract Loader InitLoader(int id, Bundle args, ILoaderCallbacks callback);

        public abstract Loader RestartLoader(int id, Bundle args, ILoaderCallbacks callback);

        public abstract void DestroyLoader(int id);

        public abstract Loader GetLoader(int id);

        public interface ILoaderCallbacks : IJavaObject
        {
            Loader OnCreateLoader(int id, Bundle args);

            void OnLoadFinished(Loader loader, Java.Lang.Object data);

            void OnLoaderReset(Loader loader);
        }
    }

    // The framework's loader manager runs the support loaders; the support callbacks are handed on to it.
    internal sealed class SupportLoaderManager : LoaderManager
    {
        private readonly Android.App.FrameworkLoaderManager _loaders;

        public SupportLoaderManager(bool started)
        {
            _loaders = new Android.App.FrameworkLoaderManager(started);
        }

        public override Loader InitLoader(int id, Bundle args, ILoaderCallbacks callback) => (Loader)_loaders.InitLoader(id, args, new Callbacks(callback));

        public override Loader RestartLoader(int id, Bundle args, ILoaderCallbacks callback) => (Loader)_loaders.RestartLoader(id, args, new Callbacks(callback));

        public override void DestroyLoader(int id) => _loaders.DestroyLoader(id);

        public override Loader GetLoader(int id) => (Loader)_loaders.GetLoader(id);

        public void DoStart() => _loaders.DoStart();

        public void DoStop() => _loaders.DoStop();

        public void DoDestroy() => _loaders.DoDestroy();

        private sealed class Callbacks : Java.Lang.Object, Android.App.LoaderManager.ILoaderCallbacks
        {
            private readonly ILoaderCallbacks _callbacks;

            public Callbacks(ILoaderCallbacks callbacks)
            {
                _callbacks = callbacks;
            }

            public Android.Content.Loader OnCreateLoader(int id, Bundle args) => _callbacks.OnCreateLoader(id, args);

            public void OnLoadFinished(Android.Content.Loader loader, Java.Lang.Object data) => _callbacks.OnLoadFinished((Loader)loader, data);

            public void OnLoaderReset(Android.Content.Loader loader) => _callbacks.OnLoaderReset((Loader)loader);
        }
    }
}
