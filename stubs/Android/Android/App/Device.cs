// Part of the plain stand-in of the Android framework: the device itself, which starts the app, holds its screen and takes a user's input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Device
    {
        private static readonly object _lock = new object();
        private static readonly List<(long Due, long Order, Action Action)> _queue = new List<(long, long, Action)>();
        private static readonly List<Dialog> _dialogs = new List<Dialog>();
        private static readonly List<string> _toasts = new List<string>();
        private static readonly List<Intent> _externalIntents = new List<Intent>();
        private static long _clock;
        private static long _order;
        private static int _toastsTaken;
        private static int _externalTaken;
        private static int _uiThreadId = Thread.CurrentThread.ManagedThreadId;
        private static DisplayMetrics _metrics = CreateMetrics(480, 800, 1f);
        private static Type[] _appTypes = new Type[0];

        public static Assembly AppAssembly { get; private set; }

        // The app's project folder, holding Resources/, Assets/ and Properties/AndroidManifest.xml.
        public static string AppFolder { get; private set; }

        // The app's private folder: databases/, shared_prefs/ and sdcard/ live here.
        public static string DataFolder { get; private set; } = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        public static string PackageName { get; private set; } = "com.example.app";

        public static int ScreenWidth => _metrics.WidthPixels;

        public static int ScreenHeight => _metrics.HeightPixels;

        public static float Density => _metrics.Density;

        internal static DisplayMetrics Metrics => _metrics;

        internal static XDocument Manifest { get; private set; }

        private static DisplayMetrics CreateMetrics(int width, int height, float density) => new DisplayMetrics
        {
            WidthPixels = width,
            HeightPixels = height,
            Density = density,
            ScaledDensity = density,
            DensityDpi = (int)(160 * density),
            Xdpi = 160 * density,
            Ydpi = 160 * density
        };

        // Points the device at the app: its assembly (for the Resource class, activities, views and providers) and its project folder.
        public static void Configure(Assembly appAssembly, string appFolder, int screenWidth = 480, int screenHeight = 800, float density = 1f, string dataFolder = null)
        {
            AppAssembly = appAssembly;
            AppFolder = appFolder == null ? null : Path.GetFullPath(appFolder);
            if (dataFolder != null)
                DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            _metrics = CreateMetrics(screenWidth, screenHeight, density);
            _uiThreadId = Thread.CurrentThread.ManagedThreadId;
            try
            {
                _appTypes = appAssembly?.GetTypes() ?? new Type[0];
            }
            catch (ReflectionTypeLoadException e)
            {
                _appTypes = e.Types.Where(t => t != null).ToArray();
            }
            var manifestPath = AppFolder == null ? null : Path.Combine(AppFolder, "Properties", "AndroidManifest.xml");
            Manifest = manifestPath != null && File.Exists(manifestPath) ? XDocument.Load(manifestPath) : null;
            PackageName = (string)Manifest?.Root?.Attribute("package") ?? appAssembly?.GetName().Name ?? PackageName;
            var resourceClass = _appTypes.FirstOrDefault(t => t.Name == "Resource" && t.BaseType == typeof(object) && t.GetNestedType("Layout") != null);
            ResourceTable.Load(resourceClass, AppFolder == null ? null : Path.Combine(AppFolder, "Resources"));
            LayoutInflater.ClearTypeCache();
        }

        internal static IEnumerable<Type> AppTypes() => _appTypes;

        public static string DatabasePath(string name) => Path.IsPathRooted(name) ? name : Path.Combine(DataFolder, "databases", name);

        #region Start

        public static Application Application => Application.Context as Application;

        // Creates the app's [Application] class and runs its OnCreate, then launches the main activity and runs until idle.
        public static void Start()
        {
            _uiThreadId = Thread.CurrentThread.ManagedThreadId;
            var appType = _appTypes.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            Application application;
            if (appType == null)
                application = new Application();
            else if (appType.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }) is ConstructorInfo jni)
                application = (Application)Invoke(() => jni.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }));
            else
                application = (Application)Invoke(() => Activator.CreateInstance(appType));
            Application.Current = application;
            application.OnCreate();
            var main = _appTypes.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (main != null)
                Launch(new Intent(Intent.ActionMain).SetClass(application, main));
            RunUntilIdle();
        }

        internal static object Invoke(Func<object> create)
        {
            try
            {
                return create();
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // Starts an activity as the launcher would.
        public static void Launch(Intent intent) => ActivityManager.StartActivity(Application.Context, intent, -1);

        public static void RegisterProvider(string authority, ContentProvider provider) => ContentResolver.RegisterProvider(authority, provider);

        // Ends the app: activities are destroyed, dialogs, toasts, queued work and cached services dropped.
        public static void Shutdown()
        {
            ActivityManager.DestroyAll();
            lock (_lock)
            {
                _queue.Clear();
                _dialogs.Clear();
                _toasts.Clear();
                _externalIntents.Clear();
                _toastsTaken = _externalTaken = 0;
            }
            ContentResolver.Reset();
            SharedPreferences.Reset();
            Application.Current = null;
        }

        #endregion

        #region The UI thread

        public static bool IsUiThread => Thread.CurrentThread.ManagedThreadId == _uiThreadId;

        public static void Post(Action action) => PostDelayed(action, 0);

        // Delays pass on the device's own clock, which jumps ahead when nothing else is waiting.
        public static void PostDelayed(Action action, long delayMillis)
        {
            lock (_lock)
            {
                _queue.Add((_clock + Math.Max(0, delayMillis), _order++, action));
                Monitor.PulseAll(_lock);
            }
        }

        internal static void RunOnUiThread(Action action)
        {
            if (IsUiThread)
                action();
            else
                Post(action);
        }

        private static Action TakeNext(bool advanceClock)
        {
            lock (_lock)
            {
                if (_queue.Count == 0)
                    return null;
                var next = _queue.OrderBy(q => q.Due).ThenBy(q => q.Order).First();
                if (next.Due > _clock)
                {
                    if (!advanceClock)
                        return null;
                    _clock = next.Due;
                }
                _queue.Remove(next);
                return next.Action;
            }
        }

        // Runs the work that is due now; answers whether any ran.
        public static bool RunPending()
        {
            _uiThreadId = Thread.CurrentThread.ManagedThreadId;
            var ran = false;
            Action action;
            while ((action = TakeNext(false)) != null)
            {
                action();
                ran = true;
            }
            return ran;
        }

        // Runs queued work until the queue is empty and no background work of the app is running
        // (thread-pool workers busy besides the caller), delayed work included, for at most the given time.
        // Work the app keeps posting again and again (a repeating timer) runs until the time is up.
        public static void RunUntilIdle(int timeoutMilliseconds = 60000)
        {
            _uiThreadId = Thread.CurrentThread.ManagedThreadId;
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (DateTime.UtcNow <= deadline)
            {
                RunPending();
                if (BackgroundBusy())
                {
                    lock (_lock)
                        if (_queue.Count == 0)
                            Monitor.Wait(_lock, 10);
                    continue;
                }
                var action = TakeNext(true);
                if (action == null)
                {
                    if (QuietFor(25))
                        return;
                    continue;
                }
                action();
            }
        }

        // Work the app has just handed to the pool may not have started yet on a busy machine: the
        // app is idle once no background work runs and nothing is posted for a short while.
        private static bool QuietFor(int milliseconds)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < until)
            {
                Thread.Sleep(1);
                if (BackgroundBusy())
                    return false;
                lock (_lock)
                    if (_queue.Count > 0)
                        return false;
            }
            return true;
        }

        // Work the pool runs, or has queued and not yet handed to a worker (Mono's own list of them, as its debugger reads it).
        private static bool BackgroundBusy()
        {
            ThreadPool.GetMaxThreads(out var maxWorkers, out _);
            ThreadPool.GetAvailableThreads(out var freeWorkers, out _);
            var busy = maxWorkers - freeWorkers - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
            return busy > 0 || _queuedWork?.Invoke(null, null) is System.Collections.IEnumerable queued && queued.GetEnumerator().MoveNext();
        }

        private static readonly System.Reflection.MethodInfo _queuedWork =
            typeof(ThreadPool).GetMethod("GetQueuedWorkItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

        #endregion

        #region The screen

        public static Activity CurrentActivity => ActivityManager.Top;

        // Raised when a newly started activity has come to the front.
        public static event Action<Activity> ActivityShown;

        internal static void OnActivityShown(Activity activity) => ActivityShown?.Invoke(activity);

        // The back stack, bottom first.
        public static IReadOnlyList<Activity> Activities => ActivityManager.Stack;

        public static bool IsClosed => ActivityManager.Stack.Count == 0;

        // The top activity's content: what its SetContentView put in the window.
        public static View ContentView => CurrentActivity?.Window.ContentParent is ViewGroup content && content.ChildCount == 1 ? content.GetChildAt(0) : CurrentActivity?.Window.ContentParent;

        // Dialogs shown over the current activity, bottom first.
        public static IReadOnlyList<Dialog> Dialogs
        {
            get
            {
                var top = CurrentActivity;
                lock (_lock)
                    return _dialogs.Where(d => d.IsShowing && (d.Context.AsActivity() == null || d.Context.AsActivity() == top)).ToList();
            }
        }

        public static Dialog TopDialog => Dialogs.LastOrDefault();

        // What the user sees on top: the top dialog's window, else the activity's.
        public static View ScreenRoot => TopDialog?.Window.DecorView ?? CurrentActivity?.Window.DecorView;

        public static IReadOnlyList<string> Toasts
        {
            get
            {
                lock (_lock)
                    return _toasts.ToList();
            }
        }

        // The toasts shown since the last call.
        public static IList<string> TakeToasts()
        {
            lock (_lock)
            {
                var fresh = _toasts.Skip(_toastsTaken).ToList();
                _toastsTaken = _toasts.Count;
                return fresh;
            }
        }

        // Intents for other apps (camera, gallery, viewer, installer, broadcasts): the device shows them, it does not run them.
        public static IReadOnlyList<Intent> ExternalIntents
        {
            get
            {
                lock (_lock)
                    return _externalIntents.ToList();
            }
        }

        public static IList<Intent> TakeExternalIntents()
        {
            lock (_lock)
            {
                var fresh = _externalIntents.Skip(_externalTaken).ToList();
                _externalTaken = _externalIntents.Count;
                return fresh;
            }
        }

        internal static void AddToast(string text)
        {
            lock (_lock)
                _toasts.Add(text ?? "");
        }

        internal static void RecordExternalIntent(Intent intent)
        {
            lock (_lock)
                _externalIntents.Add(intent);
        }

        internal static void DialogShown(Dialog dialog)
        {
            lock (_lock)
            {
                _dialogs.Remove(dialog);
                _dialogs.Add(dialog);
            }
        }

        internal static void DialogGone(Dialog dialog)
        {
            lock (_lock)
                _dialogs.Remove(dialog);
        }

        internal static IList<Dialog> DialogsOf(Activity activity)
        {
            lock (_lock)
                return _dialogs.Where(d => d.Context.AsActivity() == activity).ToList();
        }

        // The visible items of the action mode's menu when one is active, else of the options menu.
        public static IList<IMenuItem> MenuItems()
        {
            var activity = CurrentActivity;
            if (activity == null)
                return new List<IMenuItem>();
            if (activity.CurrentActionMode is SimpleActionMode mode)
                return mode.Menu.VisibleItems.Cast<IMenuItem>().ToList();
            return activity.PreparedOptionsMenu().VisibleItems.Cast<IMenuItem>().ToList();
        }

        // The title of the current activity (the action bar's when the app set one), or of its action mode while one covers the bar.
        public static string Title => CurrentActivity?.CurrentActionMode?.Title ?? CurrentActivity?.CurrentTitle;

        // "name" of an app id, "android:name" of a framework id, null for none.
        public static string IdName(int id) => id == View.NoId ? null : ResourceTable.IdName(id);

        public static string MenuItemTitle(IMenuItem item) => item?.TitleFormatted?.ToString();

        // The text a view shows: its own text, or its shown children's texts joined.
        public static string TextOf(View view)
        {
            switch (view)
            {
                case null: return "";
                case TextView text: return text.Text;
                case Spinner spinner: return spinner.SelectedView == null ? "" : TextOf(spinner.SelectedView);
                case ViewGroup group:
                    return string.Join(" ", Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).Where(c => c.Visibility == ViewStates.Visible && group.IsChildShown(c)).Select(TextOf).Where(t => t.Length > 0));
                default: return "";
            }
        }

        // The views of a tree that are on the screen, parents before children.
        public static IEnumerable<View> ShownViews(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible)
                yield break;
            yield return root;
            if (root is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var child = group.GetChildAt(i);
                    if (group.IsChildShown(child))
                        foreach (var view in ShownViews(child))
                            yield return view;
                }
        }

        // A shown view of the top screen named by its id, else by its text (case and surrounding blanks ignored);
        // "ID#N" (or "TEXT#N") names the N-th shown view with that id (or text), where a screen repeats one (the
        // form controls); a view with no id (the signature pad) goes by its type's name.
        public static View FindView(string idOrText)
        {
            var views = ShownViews(ScreenRoot).ToList();
            var hash = idOrText.LastIndexOf('#');
            if (hash > 0 && int.TryParse(idOrText.Substring(hash + 1), out var nth))
                return views.Where(v => v.Id != View.NoId && IdName(v.Id) == idOrText.Substring(0, hash)
                    || v is TextView t && string.Equals(t.Text.Trim(), idOrText.Substring(0, hash), StringComparison.OrdinalIgnoreCase)).Skip(nth - 1).FirstOrDefault();
            return views.FirstOrDefault(v => v.Id != View.NoId && IdName(v.Id) == idOrText)
                ?? views.FirstOrDefault(v => v is TextView t && string.Equals(t.Text.Trim(), idOrText.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? views.FirstOrDefault(v => v.Id != View.NoId && string.Equals(IdName(v.Id), idOrText, StringComparison.OrdinalIgnoreCase))
                ?? views.FirstOrDefault(v => v.Id == View.NoId && v.GetType().Name == idOrText);
        }

        // The options a spinner offers, as its drop-down rows read.
        public static IList<string> SpinnerOptions(Spinner spinner) => spinner.DropDownViews().Select(TextOf).ToList();

        #endregion

        #region Input

        // A tap goes to the view, or the nearest clickable ancestor; a tap in a list row clicks the row.
        public static void Tap(View view)
        {
            RequireShown(view);
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (!v.Enabled)
                    break;
                if (v is EditText edit)
                {
                    edit.RequestFocus();
                    if (!edit.HasClickHandler)
                        break;
                }
                if (v.Clickable || v.HasClickHandler)
                {
                    v.PerformClick();
                    break;
                }
                if (v.Parent is AdapterView list && !(list is AbsSpinner))
                {
                    var position = list.GetPositionForView(v);
                    if (position >= 0)
                        list.PerformItemClick(v, position, list.GetItemIdAtPosition(position));
                    break;
                }
            }
            RunUntilIdle();
        }

        // A long press goes to the view's long-click handler, else to its list row, else to a context menu.
        public static void LongTap(View view)
        {
            RequireShown(view);
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.HasLongClickHandler || v.RegisteredForContextMenu)
                {
                    v.PerformLongClick();
                    break;
                }
                if (v.Parent is AdapterView list && !(list is AbsSpinner))
                {
                    var position = list.GetPositionForView(v);
                    if (position >= 0)
                        list.PerformItemLongClick(v, position, list.GetItemIdAtPosition(position));
                    break;
                }
            }
            RunUntilIdle();
        }

        // Types into an edit text (replacing its text), signs a signature pad with the text, or sets a date picker to a date ("2020-01-31").
        public static void Type(View view, string text)
        {
            RequireShown(view);
            switch (view)
            {
                case EditText edit:
                    edit.Type(text);
                    break;
                case SignaturePad.SignaturePadView pad:
                    pad.Sign(text);
                    break;
                case DatePicker picker:
                    var date = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                    picker.UpdateDate(date.Year, date.Month - 1, date.Day);
                    break;
                default:
                    throw new InvalidOperationException(view + " takes no typing");
            }
            RunUntilIdle();
        }

        // Picks a row: a spinner's option, a list's row (a click on it), a pager's page (a swipe to it), a recycler's item (a tap on it).
        public static void Pick(View view, int position)
        {
            RequireShown(view);
            switch (view)
            {
                case AbsSpinner spinner:
                    if (position < 0 || position >= spinner.Count)
                        throw new ArgumentOutOfRangeException(nameof(position), spinner + " has " + spinner.Count + " options");
                    spinner.SetSelection(position);
                    break;
                case AdapterView list:
                    var row = list.RowAt(position) ?? throw new ArgumentOutOfRangeException(nameof(position), list + " has " + list.Count + " rows");
                    // A row its adapter disables takes no click, as on Android.
                    if (!(list.RawAdapter is IListAdapter rows) || rows.IsEnabled(position))
                        list.PerformItemClick(row, position, list.GetItemIdAtPosition(position));
                    break;
                case Android.Support.V4.View.ViewPager pager:
                    if (pager.Adapter == null || position < 0 || position >= pager.Adapter.Count)
                        throw new ArgumentOutOfRangeException(nameof(position), pager + " has " + (pager.Adapter?.Count ?? 0) + " pages");
                    pager.SetCurrentItem(position, true);
                    break;
                case ViewGroup group when position >= 0 && position < group.ChildCount:
                    Tap(group.GetChildAt(position));
                    return;
                default:
                    throw new InvalidOperationException(view + " has no rows to pick");
            }
            RunUntilIdle();
        }

        // Picks an item of the top dialog's list by position or by its text.
        public static void PickDialogItem(int index)
        {
            var list = DialogList() ?? throw new InvalidOperationException("The top dialog has no items");
            Pick(list, index);
        }

        public static void PickDialogItem(string text)
        {
            var list = DialogList() ?? throw new InvalidOperationException("The top dialog has no items");
            for (int i = 0; i < list.ChildCount; i++)
            {
                if (string.Equals(TextOf(list.GetChildAt(i)).Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    Pick(list, i);
                    return;
                }
            }
            throw new InvalidOperationException("The top dialog has no item \"" + text + "\"");
        }

        private static ListView DialogList() => ShownViews(TopDialog?.Window.DecorView).OfType<ListView>().FirstOrDefault();

        // Chooses a visible, enabled item of the options menu (or of the action mode's menu) by its title; "Up" is the home button.
        public static bool ChooseMenuItem(string title)
        {
            var activity = CurrentActivity ?? throw new InvalidOperationException("No activity");
            var items = MenuItems();
            var item = items.FirstOrDefault(i => string.Equals(MenuItemTitle(i)?.Trim(), title.Trim(), StringComparison.OrdinalIgnoreCase));
            bool handled;
            if (item == null && string.Equals(title, "up", StringComparison.OrdinalIgnoreCase) && activity.HomeAsUp)
                handled = activity.OnOptionsItemSelected(new SimpleMenu().Add(Menu.None, Android.Resource.Id.Home, Menu.None, "Up"));
            else if (item == null)
                throw new InvalidOperationException("The menu has no item \"" + title + "\"");
            else if (!item.IsEnabled)
                handled = false;
            else if (activity.CurrentActionMode is SimpleActionMode mode)
                handled = mode.Click(item);
            else
                handled = activity.MenuItemSelected(item);
            RunUntilIdle();
            return handled;
        }

        // Back: the top dialog is cancelled (if it may be), an action mode ends, else the activity hears OnBackPressed.
        public static void Back()
        {
            var dialog = TopDialog;
            if (dialog != null)
                dialog.OnBackPressed();
            else if (CurrentActivity?.CurrentActionMode is ActionMode mode)
                mode.Finish();
            else
                CurrentActivity?.OnBackPressed();
            RunUntilIdle();
        }

        private static void RequireShown(View view)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            if (!view.IsShown)
                throw new InvalidOperationException(view + " is not on the screen");
            if (!view.Enabled)
                throw new InvalidOperationException(view + " is disabled");
        }

        #endregion
    }
}
