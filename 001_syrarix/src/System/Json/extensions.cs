using System;

using Android.Util;
using Android.Content;


using System.Collections.Generic;
using Android.Content.Res;
using Android.Widget;
using Android.Views;
using Android.OS;
using System.Linq;
using System.Json;
using SyraRix;

namespace System.Json
{
    public static class JsonValueEx
    {
        /// <summary>
        /// The default is only used when the key is absent. A key that is present with a null value
        /// yields null.
        /// </summary>
        public static JsonValue Get(this JsonValue source, string key, JsonValue defaultValue)
        {
            if (source.ContainsKey(key))
            {
                return source[key];        
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Walks keypath, creating an empty JsonObject for each missing key, then sets the last key
        /// to endValue. For example, Apply on {} with "a","b" gives {"a":{"b":endValue}}. An empty
        /// keypath throws at Last().
        /// </summary>
        public static void Apply(this JsonValue source, JsonValue endValue, params string[] keypath)
        {
            JsonValue current = source;
            var previous = source;

            foreach (var child in keypath) 
            {
                if (!current.ContainsKey(child))
                {
                    current[child] = new JsonObject();
                }
                
                previous = current;
                current = current[child];
            }

            // previous is the parent of the last key, so the placeholder object created for it is
            // replaced.
            previous[keypath.Last()] = endValue;
        }
    }
}

namespace System
{
	public static class EventHandlerEx 
    {
		public static void RaiseIfNotNull<T>(this EventHandler<T> handler, Object sender, T args) where T: EventArgs 
        {
			// The handler is a parameter copy, so the null check and the call use the same
			// delegate even if subscribers change meanwhile.
			if (handler != null) 
            {
				handler(sender, args);
			}
		}
		
		public static void RaiseIfNotNull(this EventHandler handler, Object sender, EventArgs args) 
        {
			if (handler != null) 
            {
				handler(sender, args);
			}
		}
	}
}

namespace System
{
    /// <summary>
    /// A class for Android-esque logging based on Debug.WriteLine
    /// </summary>
    public class Logger : PelvoFen.ILogger
    {
        /// <summary>
        /// The default tag supplied to each log messag>
        /// </summary>
        public readonly string DefaultTag;

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        /// <param name="defaultTag">Default tag.</param>
        public Logger(string defaultTag)
        {
            this.DefaultTag = defaultTag;
        }

        #region error

        public void Error(string error)
        {
            Android.Util.Log.Error(DefaultTag, error);
        }

        public void Error(string tag, string error)
        {
            Android.Util.Log.Error(tag, error);
        }

        /// <summary>
        /// Displays a formatted error message and value
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="errorFormat">Error format.</param>
        /// <param name="objects">Objects.</param>
        public void Error(string tag, string errorFormat, params object[] objects)
        {
            Android.Util.Log.Error(tag, errorFormat, objects);
        }

        #endregion

        #region debug

        /// <summary>
        /// Logs a debug message with the default tag
        /// </summary>
        /// <param name="msg">Message.</param>
        public void Debug(string msg)
        {
            Android.Util.Log.Debug(DefaultTag, msg);
        }

        /// <summary>
        /// Logs a debug message using the specified tag
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="msg">Message.</param>
        public void Debug(string tag, string error)
        {
            Android.Util.Log.Debug(tag, error);
        }

        /// <summary>
        /// Logs a debug message using the specified tag and format
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="msgFormat">Msg text/format.</param>
        /// <param name="objects">Objects.</param>
        public void Debug(string tag, string msgFormat, params object[] objects)
        {
            Android.Util.Log.Debug(tag, msgFormat, objects);
        }

        #endregion

        #region info

        /// <summary>
        /// Logs an info message with the default tag
        /// </summary>
        /// <param name="msg">Message.</param>
        public void Info(string msg)
        {
            Android.Util.Log.Info(DefaultTag, msg);
        }

        /// <summary>
        /// Logs an info message using the specified tag
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="msg">Message.</param>
        public void Info(string tag, string error)
        {
            Android.Util.Log.Info(tag, error);
        }

        /// <summary>
        /// Logs an info message using the specified tag and format
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="msgFormat">Message format.</param>
        /// <param name="objects">Objects.</param>
        public void Info(string tag, string msgFormat, params object[] objects)
        {
            Android.Util.Log.Info(tag, msgFormat, objects);
        }

        #endregion

        /// <summary>
        /// 'renrelio' is the internal logger
        /// </summary>
        public static readonly Logger i = new Logger("renrelio");
    }
}

namespace System
{
 	public static class TabHostExtension {
		/// <summary>
		/// Sets the tab text color.
		/// </summary>
		/// <param name="tabHost">Tab host.</param>
		/// <param name="colorStateList">Color state list.</param>
		public static void SetTabTextColor(this TabHost tabHost, ColorStateList colorStateList) {
			for (int i = 0; i < tabHost.TabWidget.ChildCount; i++) {
                // Every tab indicator must contain a view with the Android title id. Otherwise tv
                // is null and SetTextColor throws.
                var tv = (TextView)tabHost.TabWidget.GetChildAt(i).FindViewById(Android.Resource.Id.Title);

				tv.SetTextColor(colorStateList);
			}
		}

		/// <summary>
		/// Adds the tab.
		/// </summary>
		/// <param name="tabHost">Tab host.</param>
		/// <param name="tabTitle">Tab title.</param>
		/// <param name="tabContentId">Tab content identifier.</param>
		public static void AddTab(this TabHost tabHost, string tabTitle, int tabContentId) {
			// The title is also the tab's tag, so tag lookups need unique titles.
			var tabSpec = tabHost.NewTabSpec(tabTitle);

			var tv = (TextView)LayoutInflater.From(tabHost.Context.ApplicationContext).Inflate(Resource.Layout.custom_tab, null).FindViewById(Resource.Id.tabText);
			tv.Text = tabTitle;

			tabSpec.SetIndicator(tv);
			tabSpec.SetContent(tabContentId);

			tabHost.AddTab(tabSpec);
		}
	}
}
namespace System
{
	public static class IntentEx {
		public static int? GetIntExtraNullable(this Intent intent, string key)
		{
			if (intent.HasExtra(key)) {
				// HasExtra was checked first, so -1 only comes back when the extra exists but is
				// not stored as an int.
				return intent.GetIntExtra(key, -1);
			} else {
				return null;
			}
		}
	}
}
namespace System
{
    public static class BundleEx
    {
        public static Dictionary<string, object> ToDictionary(this Bundle b)
        {
            // Keys come from a set, so ToDictionary cannot hit duplicates.
            return b.KeySet().ToDictionary(key => key, key => b.Get(key));
        }
        
        public static Bundle ToBundle(this Dictionary<string, object> dict)
        {
            var b = new Bundle();
            b.FromDictionary(dict);
            return b;
        }

		public static void FromDictionary(this Bundle b, Dictionary<string, object> dict)
        {
            foreach (var item in dict)
            {
                // Only int, string, double and bool are supported. Any other type, including a
                // null value, throws NotImplementedException after earlier entries have already
                // been put into the bundle.
                if (item.Value is int)
                {
                    b.PutInt(item.Key, (int) item.Value);
                }
                else if (item.Value is string)
                {
                    b.PutString(item.Key, (string)item.Value);
                }
                else if (item.Value is double)
                {
                    b.PutDouble(item.Key, (double)item.Value);
                }
                else if (item.Value is bool)
                {
                    b.PutBoolean(item.Key, (bool)item.Value);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }
    }
}
