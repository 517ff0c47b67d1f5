// Part of the plain stand-in of the Android framework: Android.App.Activity, run by the device's activity manager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        private readonly Dictionary<int, Dialog> _managedDialogs = new Dictionary<int, Dialog>();
        private Window _window;
        private SimpleMenu _optionsMenu;
        private bool _optionsMenuInvalid = true;
        private FragmentEngine _fragments;
        private FragmentEngine _supportFragments;
        private LoaderManager _loaderManager;
        private string _title;

        public Activity()
        {
        }

        internal ActivityState State { get; private set; }

        internal Activity Caller { get; private set; }

        internal int RequestCode { get; private set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        internal List<(int RequestCode, Result ResultCode, Intent Data)> PendingResults { get; } = new List<(int, Result, Intent)>();

        internal ActionMode CurrentActionMode { get; private set; }

        internal virtual bool HomeAsUp => false;

        internal virtual string CurrentTitle => Title;

        internal FragmentEngine Fragments => _fragments ?? (_fragments = new FragmentEngine(this));

        internal FragmentEngine SupportFragments => _supportFragments ?? (_supportFragments = new FragmentEngine(this));

        internal void Attach(Intent intent, Activity caller, int requestCode)
        {
            Intent = intent;
            Caller = caller;
            RequestCode = requestCode;
            var label = GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
            _title = label == null ? null : ResourceTable.ResolveString(label);
        }

        public virtual Intent Intent { get; set; }

        public virtual bool IsFinishing { get; internal set; }

        public virtual bool IsDestroyed => State == ActivityState.Destroyed;

        public virtual string Title
        {
            get => _title;
            set => _title = value;
        }

        public virtual void SetTitle(int titleId) => Title = GetString(titleId);

        public virtual Window Window => _window ?? (_window = new Window(this));

        public virtual IWindowManager WindowManager => new WindowManager();

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public virtual FragmentManager FragmentManager => new FragmentManager(Fragments);

        public virtual LoaderManager LoaderManager => _loaderManager ?? (_loaderManager = new FrameworkLoaderManager(State >= ActivityState.Started && State <= ActivityState.Paused));

        public virtual View CurrentFocus => Window.DecorView.Descendants().FirstOrDefault(v => v.IsFocused);

        #region Lifecycle

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>
        /// An override of OnCreate, OnStart or another lifecycle method that never calls the base
        /// version goes unnoticed in this stub, unlike Android, which throws
        /// SuperNotCalledException.
        /// </summary>
        internal void PerformCreate(Bundle savedInstanceState)
        {
            State = ActivityState.Created;
            OnCreate(savedInstanceState);
            _fragments?.DispatchState(FragmentEngine.ActivityCreated);
            _supportFragments?.DispatchState(FragmentEngine.ActivityCreated);
        }

        internal void PerformStart()
        {
            State = ActivityState.Started;
            OnStart();
            _fragments?.DispatchState(FragmentEngine.Started);
            _supportFragments?.DispatchState(FragmentEngine.Started);
            (_loaderManager as FrameworkLoaderManager)?.DoStart();
            (this as Android.Support.V4.App.FragmentActivity)?.StartSupportLoaders();
        }

        internal void PerformRestart() => OnRestart();

        internal void PerformResume()
        {
            State = ActivityState.Resumed;
            OnResume();
            _fragments?.DispatchState(FragmentEngine.Resumed);
            _supportFragments?.DispatchState(FragmentEngine.Resumed);
        }

        internal void PerformPause()
        {
            _fragments?.DispatchState(FragmentEngine.Started);
            _supportFragments?.DispatchState(FragmentEngine.Started);
            OnPause();
            State = ActivityState.Paused;
        }

        internal void PerformStop()
        {
            _fragments?.DispatchState(FragmentEngine.ActivityCreated);
            _supportFragments?.DispatchState(FragmentEngine.ActivityCreated);
            (_loaderManager as FrameworkLoaderManager)?.DoStop();
            (this as Android.Support.V4.App.FragmentActivity)?.StopSupportLoaders();
            OnStop();
            State = ActivityState.Stopped;
        }

        // Its fragments, loaders and dialogs go with it.
        internal void PerformDestroy()
        {
            _fragments?.DispatchState(FragmentEngine.Initializing);
            _supportFragments?.DispatchState(FragmentEngine.Initializing);
            (_loaderManager as FrameworkLoaderManager)?.DoDestroy();
            (this as Android.Support.V4.App.FragmentActivity)?.DestroySupportLoaders();
            foreach (var dialog in Device.DialogsOf(this))
                dialog.DismissQuietly();
            OnDestroy();
            State = ActivityState.Destroyed;
        }

        internal void DeliverPendingResults()
        {
            var results = PendingResults.ToList();
            PendingResults.Clear();
            foreach (var result in results)
                OnActivityResult(result.RequestCode, result.ResultCode, result.Data);
        }

        #endregion

        #region Content

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => Window.AddContentView(view, @params);

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        #endregion

        #region Activities and results

        public override void StartActivity(Intent intent) => ActivityManager.StartActivity(this, intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityManager.StartActivity(this, intent, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish() => ActivityManager.Finish(this);

        // Finishes the activities this one started for a result with the request code.
        public virtual void FinishActivity(int requestCode) => ActivityManager.FinishStartedBy(this, requestCode);

        public virtual void OnBackPressed()
        {
            if (_supportFragments != null && _supportFragments.PopBackStackImmediate())
                return;
            if (_fragments != null && _fragments.PopBackStackImmediate())
                return;
            Finish();
        }

        public void RunOnUiThread(Action action) => Device.RunOnUiThread(action);

        /// <summary>
        /// The cursor comes straight from the content resolver and is not tied to the activity's
        /// lifecycle in this stub, unlike Android, where managedQuery passes it to
        /// startManagingCursor.
        /// </summary>
        public ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);

        #endregion

        #region Menus

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void InvalidateOptionsMenu() => _optionsMenuInvalid = true;

        // The options menu as the action bar would show it: created once (again after InvalidateOptionsMenu), prepared each time.
        internal SimpleMenu PreparedOptionsMenu()
        {
            if (_optionsMenu == null || _optionsMenuInvalid)
            {
                _optionsMenuInvalid = false;
                var menu = new SimpleMenu();
                _optionsMenu = OnCreateOptionsMenu(menu) ? menu : new SimpleMenu();
            }
            if (!OnPrepareOptionsMenu(_optionsMenu))
                return new SimpleMenu();
            return _optionsMenu;
        }

        internal bool MenuItemSelected(IMenuItem item) => OnOptionsItemSelected(item);

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        public virtual void OnContextMenuClosed(IMenu menu)
        {
        }

        public virtual void RegisterForContextMenu(View view)
        {
            view.RegisteredForContextMenu = true;
            view.LongClickable = true;
        }

        public virtual void UnregisterForContextMenu(View view) => view.RegisteredForContextMenu = false;

        public virtual void OpenContextMenu(View view) => view.ShowContextMenu();

        // The context menu shows as a dialog of its items; picking one reaches OnContextItemSelected.
        internal void OpenContextMenuFor(View view, IContextMenuContextMenuInfo menuInfo)
        {
            var menu = new SimpleMenu(menuInfo);
            OnCreateContextMenu(menu, view, menuInfo);
            var items = menu.VisibleItems.ToList();
            if (items.Count == 0)
                return;
            var dialog = new AlertDialog.Builder(this)
                .SetTitle(menu.HeaderTitle)
                .SetItems(items.Select(i => i.Title).ToArray(), (s, e) => OnContextItemSelected(items[e.Which]))
                .Create();
            dialog.DismissEvent += (s, e) => OnContextMenuClosed(menu);
            dialog.Show();
        }

        internal void ActionModeStarted(ActionMode mode) => CurrentActionMode = mode;

        internal void ActionModeFinished(ActionMode mode)
        {
            if (CurrentActionMode == mode)
                CurrentActionMode = null;
        }

        #endregion

        #region Managed dialogs

        protected virtual Dialog OnCreateDialog(int id) => null;

        protected virtual Dialog OnCreateDialog(int id, Bundle args) => OnCreateDialog(id);

        protected virtual void OnPrepareDialog(int id, Dialog dialog)
        {
        }

        protected virtual void OnPrepareDialog(int id, Dialog dialog, Bundle args) => OnPrepareDialog(id, dialog);

        public void ShowDialog(int id) => ShowDialog(id, null);

        public bool ShowDialog(int id, Bundle args)
        {
            if (!_managedDialogs.TryGetValue(id, out var dialog))
            {
                dialog = OnCreateDialog(id, args);
                if (dialog == null)
                    return false;
                _managedDialogs[id] = dialog;
            }
            OnPrepareDialog(id, dialog, args);
            dialog.Show();
            return true;
        }

        public void DismissDialog(int id)
        {
            if (!_managedDialogs.TryGetValue(id, out var dialog))
                throw new Java.Lang.IllegalArgumentException("no dialog with id " + id + " was ever shown via Activity#showDialog");
            dialog.Dismiss();
        }

        public void RemoveDialog(int id)
        {
            if (_managedDialogs.TryGetValue(id, out var dialog))
            {
                dialog.Dismiss();
                _managedDialogs.Remove(id);
            }
        }

        #endregion

        public override string ToString() => GetType().Name;
    }
}
