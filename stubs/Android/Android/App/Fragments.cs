// Part of the plain stand-in of the Android framework: the framework fragments (Android.App.Fragment, DialogFragment, FragmentManager) and their loader manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object, IManagedFragment
    {
        private readonly FragmentRecord _record = new FragmentRecord();
        private FrameworkLoaderManager _loaderManager;

        public Fragment()
        {
        }

        FragmentRecord IManagedFragment.Record => _record;

        public Activity Activity => _record.Activity;

        /// <summary>
        /// Setting arguments is never refused here, while Android throws IllegalStateException once
        /// the fragment is active.
        /// </summary>
        public Bundle Arguments { get; set; }

        public FragmentManager FragmentManager => _record.Manager == null ? null : new FragmentManager(_record.Manager);

        public virtual LoaderManager LoaderManager => _loaderManager ?? (_loaderManager = new FrameworkLoaderManager(_record.State >= FragmentEngine.Started));

        public Resources Resources => (Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity")).Resources;

        public View View => _record.View;

        public string Tag => _record.Tag;

        public int Id => _record.FragmentId;

        public bool IsAdded => _record.Added && _record.Activity != null;

        public bool IsDetached => _record.Detached;

        public bool IsHidden => _record.Hidden;

        public bool IsRemoving => _record.Removing;

        public bool IsResumed => _record.State == FragmentEngine.Resumed;

        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// With no activity attached this throws NullReferenceException here, while Android throws
        /// IllegalStateException.
        /// </summary>
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);

        public virtual void OnAttach(Activity activity)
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

        void IManagedFragment.PerformAttach(Activity activity) => OnAttach(activity);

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

        /// <summary>
        /// This does the same as Dismiss here, while Android's Dismiss commits with Commit and only
        /// this one commits allowing state loss.
        /// </summary>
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

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(FragmentEngine engine)
        {
            Engine = engine;
        }

        internal FragmentEngine Engine { get; }

        public virtual int BackStackEntryCount => Engine.BackStackEntryCount;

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
        /// These take their animation and transition arguments and ignore them, while Android
        /// stores them on the transaction.
        /// </summary>
        public virtual FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public virtual FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public virtual FragmentTransaction SetTransition(int transit) => this;

        public virtual int Commit() => _engine.Commit(_transaction, false);

        /// <summary>
        /// This makes the same call as Commit, while in Android only Commit throws once the
        /// activity's state is saved.
        /// </summary>
        public virtual int CommitAllowingStateLoss() => _engine.Commit(_transaction, false);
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

    // Loaders run while their activity or fragment is started; each finished load reaches the callbacks.
    internal sealed class FrameworkLoaderManager : LoaderManager
    {
        private sealed class Info
        {
            public Loader Loader;
            public ILoaderCallbacks Callbacks;
            public bool HaveData;
            public Java.Lang.Object Data;
        }

        private readonly Dictionary<int, Info> _loaders = new Dictionary<int, Info>();
        private bool _started;

        public FrameworkLoaderManager(bool started)
        {
            _started = started;
        }

        public override Loader InitLoader(int id, Bundle args, ILoaderCallbacks callback)
        {
            if (_loaders.TryGetValue(id, out var existing))
            {
                existing.Callbacks = callback;
                if (existing.HaveData && _started)
                    callback.OnLoadFinished(existing.Loader, existing.Data);
                return existing.Loader;
            }
            return Create(id, args, callback);
        }

        public override Loader RestartLoader(int id, Bundle args, ILoaderCallbacks callback)
        {
            DestroyLoader(id);
            return Create(id, args, callback);
        }

        private Loader Create(int id, Bundle args, ILoaderCallbacks callback)
        {
            var loader = callback.OnCreateLoader(id, args) ?? throw new Java.Lang.IllegalArgumentException("Object returned from onCreateLoader must not be null");
            var info = new Info { Loader = loader, Callbacks = callback };
            _loaders[id] = info;
            loader.RegisterListener(id, (l, data) =>
            {
                info.HaveData = true;
                info.Data = data;
                if (_started)
                    info.Callbacks.OnLoadFinished(l, data);
            });
            if (_started)
                loader.StartLoading();
            return loader;
        }

        public override void DestroyLoader(int id)
        {
            if (!_loaders.TryGetValue(id, out var info))
                return;
            _loaders.Remove(id);
            if (info.HaveData)
                info.Callbacks.OnLoaderReset(info.Loader);
            info.Loader.UnregisterListener();
            info.Loader.Reset();
        }

        public override Loader GetLoader(int id) => _loaders.TryGetValue(id, out var info) ? info.Loader : null;

        public void DoStart()
        {
            if (_started)
                return;
            _started = true;
            foreach (var info in _loaders.Values.ToList())
                if (!info.Loader.IsStarted)
                    info.Loader.StartLoading();
        }

        public void DoStop()
        {
            if (!_started)
                return;
            _started = false;
            foreach (var info in _loaders.Values.ToList())
                info.Loader.StopLoading();
        }

        public void DoDestroy()
        {
            foreach (var id in _loaders.Keys.ToList())
                DestroyLoader(id);
        }
    }
}
