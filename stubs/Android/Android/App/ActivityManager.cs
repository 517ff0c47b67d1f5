// Part of the plain stand-in of the Android framework: the device's activity manager (the back stack, activity lifecycles, results, other apps' intents).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Graphics;
using Android.Provider;

namespace Android.App
{
    internal static class ActivityManager
    {
        private static readonly List<Activity> _stack = new List<Activity>();

        public static IReadOnlyList<Activity> Stack
        {
            get
            {
                lock (_stack)
                    return _stack.ToList();
            }
        }

        public static Activity Top
        {
            get
            {
                lock (_stack)
                    return _stack.LastOrDefault();
            }
        }

        // An explicit intent starts the activity from the UI queue; an implicit one goes to the device's other apps.
        public static void StartActivity(Context from, Intent intent, int requestCode)
        {
            var caller = from?.AsActivity();
            var type = intent.ComponentType;
            if (type == null)
            {
                StartExternal(caller, intent, requestCode);
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(type))
                throw new ActivityNotFoundException("Unable to find explicit activity class {" + type.FullName + "}");
            Device.Post(() => Launch(type, intent, caller, requestCode));
        }

        private static void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var previous = Top;
            var activity = (Activity)Device.Invoke(() => Activator.CreateInstance(type));
            activity.Attach(intent, caller, requestCode);
            if (previous != null && previous.State == ActivityState.Resumed)
                previous.PerformPause();
            lock (_stack)
                _stack.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing)
                return;
            activity.PerformStart();
            activity.PerformResume();
            if (previous != null && !previous.IsFinishing && previous.State == ActivityState.Paused)
                previous.PerformStop();
            Device.OnActivityShown(activity);
        }

        public static void FinishStartedBy(Activity caller, int requestCode)
        {
            foreach (var activity in Stack.Where(a => a.Caller == caller && a.RequestCode == requestCode))
                Finish(activity);
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            Device.Post(() => Destroy(activity));
        }

        // The finished activity leaves the stack; its caller gets the result before it resumes, if it is the new top.
        private static void Destroy(Activity activity)
        {
            bool wasTop;
            lock (_stack)
            {
                if (!_stack.Contains(activity))
                    return;
                wasTop = _stack.Last() == activity;
            }
            if (activity.State == ActivityState.Resumed)
                activity.PerformPause();
            lock (_stack)
                _stack.Remove(activity);
            if (activity.Caller != null && activity.RequestCode >= 0)
                activity.Caller.PendingResults.Add((activity.RequestCode, activity.ResultCode, activity.ResultData));
            if (wasTop && Top is Activity top)
                BringToFront(top);
            if (activity.State == ActivityState.Started || activity.State == ActivityState.Paused || activity.State == ActivityState.Created)
                activity.PerformStop();
            activity.PerformDestroy();
        }

        private static void BringToFront(Activity activity)
        {
            if (activity.State == ActivityState.Stopped)
            {
                activity.PerformRestart();
                activity.PerformStart();
            }
            activity.DeliverPendingResults();
            if (activity.State != ActivityState.Resumed)
                activity.PerformResume();
        }

        public static void DestroyAll()
        {
            foreach (var activity in Stack.Reverse())
            {
                activity.IsFinishing = true;
                if (activity.State == ActivityState.Resumed)
                    activity.PerformPause();
                if (activity.State != ActivityState.Stopped && activity.State != ActivityState.Destroyed)
                    activity.PerformStop();
                activity.PerformDestroy();
                lock (_stack)
                    _stack.Remove(activity);
            }
        }

        // The device's own apps: a camera, a gallery, a viewer and a package installer.
        public static string ExternalHandler(Intent intent)
        {
            switch (intent.Action)
            {
                case MediaStore.ActionImageCapture: return "camera";
                case Intent.ActionGetContent: return intent.Type == null || intent.Type.StartsWith("image/") || intent.Type == "*/*" ? "gallery" : null;
                case Intent.ActionView: return intent.Type == "application/vnd.android.package-archive" ? "installer" : "viewer";
                default: return null;
            }
        }

        // Other apps are not run: the intent is listed on the screen and, when a result is asked for, answered from the UI queue.
        private static void StartExternal(Activity caller, Intent intent, int requestCode)
        {
            var handler = ExternalHandler(intent);
            if (handler == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Device.RecordExternalIntent(intent);
            if (requestCode < 0 || caller == null)
                return;
            var result = Result.Canceled;
            Intent data = null;
            switch (handler)
            {
                case "camera":
                    // Without an output Uri the result is Canceled with no data in this stub,
                    // unlike Android's image capture contract, where the camera returns a small
                    // Bitmap in the "data" extra.
                    if (intent.GetParcelableExtra(MediaStore.ExtraOutput) is Android.Net.Uri output && output.Path != null)
                    {
                        WritePhoto(output.Path);
                        result = Result.Ok;
                    }
                    break;
                case "gallery":
                    var dir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).Path;
                    var file = Java.IO.File.CreateTempFile("gallery_", ".png", new Java.IO.File(dir));
                    WritePhoto(file.Path);
                    data = new Intent().SetData(Android.Net.Uri.FromFile(file));
                    result = Result.Ok;
                    break;
            }
            if (caller.State == ActivityState.Resumed)
                caller.PerformPause();
            Device.Post(() =>
            {
                caller.PendingResults.Add((requestCode, result, data));
                if (Top == caller)
                    BringToFront(caller);
            });
        }

        // The device's camera takes a 640x480 picture of a grey card.
        private static void WritePhoto(string path)
        {
            var bitmap = Bitmap.CreateBitmap(640, 480, Bitmap.Config.Argb8888);
            bitmap.EraseColor(unchecked((int)0xff9e9e9e));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            using (var stream = new FileStream(path, FileMode.Create))
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
        }
    }

    internal enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }
}
