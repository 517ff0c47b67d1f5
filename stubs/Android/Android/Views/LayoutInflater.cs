// Part of the plain stand-in of the Android framework: LayoutInflater, building view trees from the app's layout XML.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }

        public InflateException(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly ConcurrentDictionary<string, Type> _viewTypes = new ConcurrentDictionary<string, Type>();

        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public virtual Context Context { get; }

        public static LayoutInflater From(Context context) => (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // When root is given and attachToRoot is false, Android sets layout parameters from
            // root; this framework view gets none.
            if (FrameworkLayouts.Create(resource, Context) is View framework)
                return Attach(framework, root, attachToRoot);
            var path = ResourceTable.FindFile("layout", resource) ?? throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " (layout " + ResourceTable.NameOf(resource) + ")");
            XElement element;
            try
            {
                element = ResourceTable.LoadXml(path);
            }
            catch (System.Xml.XmlException e)
            {
                throw new InflateException("Binary XML file " + path + ": " + e.Message, e);
            }
            return Inflate(element, root, attachToRoot);
        }

        private static View Attach(View view, ViewGroup root, bool attachToRoot)
        {
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }
            var attrs = new XmlAttributeSet(element);
            var view = CreateView(element, attrs);
            var lp = root?.GenerateLayoutParamsFrom(attrs);
            if (root != null && !attachToRoot)
                view.LayoutParameters = lp;
            InflateChildren(element, view as ViewGroup);
            view.PerformFinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(view, lp);
                return root;
            }
            return view;
        }

        private void InflateChildren(XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                var attrs = new XmlAttributeSet(child);
                switch (child.Name.LocalName)
                {
                    // Skipped here, while Android gives the parent view focus.
                    case "requestFocus":
                        continue;
                    case "include":
                        Include(child, attrs, parent);
                        continue;
                    case "merge":
                        throw new InflateException("<merge /> must be the root element");
                }
                if (parent == null)
                    throw new InflateException("Binary XML file line: " + element.Name.LocalName + " cannot hold child views");
                if (child.Name.LocalName == "fragment")
                {
                    var fragmentView = Android.App.FragmentEngine.InflateFragment(Context, attrs, parent);
                    if (fragmentView != null && fragmentView.Parent == null)
                        parent.AddView(fragmentView, parent.GenerateLayoutParamsFrom(attrs));
                    continue;
                }
                var view = CreateView(child, attrs);
                var lp = parent.GenerateLayoutParamsFrom(attrs);
                InflateChildren(child, view as ViewGroup);
                view.PerformFinishInflate();
                parent.AddView(view, lp);
            }
        }

        // <include layout="@layout/x"/>: the layout's views, with the include's id, visibility and size when it gives them.
        private void Include(XElement element, XmlAttributeSet attrs, ViewGroup parent)
        {
            var layout = ResourceTable.ResolveReference((string)element.Attribute("layout"));
            var path = ResourceTable.FindFile("layout", layout) ?? throw new InflateException("You must specify a valid layout reference in <include>: " + (string)element.Attribute("layout"));
            var root = ResourceTable.LoadXml(path);
            if (root.Name.LocalName == "merge")
            {
                InflateChildren(root, parent);
                return;
            }
            var view = Inflate(root, parent, false);
            if (attrs.GetRaw("id") != null)
                view.Id = attrs.GetId("id", View.NoId);
            switch (attrs.GetRaw("visibility"))
            {
                case "visible": view.Visibility = ViewStates.Visible; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            var lp = attrs.GetRaw("layout_width") != null && attrs.GetRaw("layout_height") != null ? parent.GenerateLayoutParamsFrom(attrs) : view.LayoutParameters;
            view.LayoutParameters = null;
            parent.AddView(view, lp ?? parent.GenerateLayoutParamsFrom(new XmlAttributeSet(root)));
        }

        private View CreateView(XElement element, XmlAttributeSet attrs)
        {
            var tag = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var type = ResolveViewType(tag);
            if (type == null)
            {
                // Android throws an InflateException for a class it cannot find; here the element
                // becomes a plain View or LinearLayout.
                Log.Warn("LayoutInflater", "Unknown view <{0}>: shown as a plain {1}", tag, element.HasElements ? "LinearLayout" : "View");
                type = element.HasElements ? typeof(LinearLayout) : typeof(View);
            }
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (ctor != null)
                    return (View)ctor.Invoke(new object[] { Context, attrs });
                // Android requires the (Context, IAttributeSet) constructor; here a (Context) one
                // is taken as well.
                ctor = type.GetConstructor(new[] { typeof(Context) });
                if (ctor != null)
                    return (View)ctor.Invoke(new object[] { Context });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            throw new InflateException("Binary XML file: Error inflating class " + tag + " (no constructor (Context, IAttributeSet))");
        }

        // A simple name is a framework widget; a dotted name is the app's class or a framework class written the Java way.
        private static Type ResolveViewType(string tag)
        {
            return _viewTypes.GetOrAdd(tag, name =>
            {
                var own = typeof(View).Assembly;
                if (!name.Contains("."))
                {
                    foreach (var ns in new[] { "Android.Widget.", "Android.Views." })
                        if (own.GetType(ns + name) is Type framework && typeof(View).IsAssignableFrom(framework))
                            return framework;
                    return null;
                }
                var app = Android.App.Device.AppTypes();
                var match = app.FirstOrDefault(t => t.FullName == name)
                    ?? app.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                    ?? own.GetTypes().FirstOrDefault(t => t.IsPublic && string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
                return match != null && typeof(View).IsAssignableFrom(match) ? match : null;
            });
        }

        internal static void ClearTypeCache() => _viewTypes.Clear();
    }

    // The framework's simple item layouts: a text view (android:id/text1), checkable where the layout is.
    internal static class FrameworkLayouts
    {
        public static View Create(int layout, Context context)
        {
            switch (layout)
            {
                case Android.Resource.Layout.SimpleListItem1:
                case Android.Resource.Layout.SimpleSpinnerItem:
                case Android.Resource.Layout.SimpleSpinnerDropDownItem:
                case Android.Resource.Layout.SimpleDropDownItem1Line:
                case Android.Resource.Layout.SelectDialogItem:
                    return new TextView(context) { Id = Android.Resource.Id.Text1 };
                case Android.Resource.Layout.SimpleListItemMultipleChoice:
                case Android.Resource.Layout.SimpleListItemSingleChoice:
                case Android.Resource.Layout.SimpleListItemChecked:
                case Android.Resource.Layout.SelectDialogSingleChoice:
                case Android.Resource.Layout.SelectDialogMultiChoice:
                    return new CheckedTextView(context) { Id = Android.Resource.Id.Text1 };
                case Android.Resource.Layout.SimpleListItem2:
                    var two = new LinearLayout(context) { Orientation = Orientation.Vertical };
                    two.AddView(new TextView(context) { Id = Android.Resource.Id.Text1 });
                    two.AddView(new TextView(context) { Id = Android.Resource.Id.Text2 });
                    return two;
                default:
                    return null;
            }
        }
    }

    // The attributes of one XML element; android: attributes are read by their local name, the app's by theirs.
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";

        private readonly List<(string Ns, string Name, string Value)> _attributes;

        public XmlAttributeSet(XElement element)
        {
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration)
                .Select(a => (a.Name.NamespaceName, QualifiedName(element, a), a.Value)).ToList();
        }

        private static string QualifiedName(XElement element, XAttribute attribute)
        {
            if (attribute.Name.Namespace == XNamespace.None)
                return attribute.Name.LocalName;
            var prefix = attribute.Name.NamespaceName == AndroidNs ? "android" : element.GetPrefixOfNamespace(attribute.Name.Namespace) ?? "app";
            return prefix + ":" + attribute.Name.LocalName;
        }

        public int AttributeCount => _attributes.Count;

        public string GetAttributeName(int index) => _attributes[index].Name;

        public string GetAttributeValue(int index) => _attributes[index].Value;

        public string GetAttributeValue(string namespaceUri, string name)
        {
            // A non-android namespace matches any non-android namespaced attribute here; Android
            // matches the namespace exactly.
            foreach (var a in _attributes)
                if (LocalName(a.Name) == name && (namespaceUri == null ? a.Ns == "" : a.Ns == namespaceUri || namespaceUri != AndroidNs && a.Ns != AndroidNs && a.Ns != ""))
                    return a.Value;
            return null;
        }

        public bool GetAttributeBooleanValue(string namespaceUri, string name, bool defaultValue) =>
            GetAttributeValue(namespaceUri, name) is string value ? ParseBool(value, defaultValue) : defaultValue;

        public int GetAttributeIntValue(string namespaceUri, string name, int defaultValue) =>
            int.TryParse(GetAttributeValue(namespaceUri, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public int GetAttributeResourceValue(string namespaceUri, string name, int defaultValue) =>
            GetAttributeValue(namespaceUri, name) is string value && ResourceTable.ResolveReference(value) is int id && id != 0 ? id : defaultValue;

        private static string LocalName(string qualified) => qualified.Substring(qualified.IndexOf(':') + 1);

        // An android: attribute, or an unqualified one (layout, class, style).
        public string GetRaw(string name)
        {
            foreach (var a in _attributes)
                if (a.Ns == AndroidNs && LocalName(a.Name) == name)
                    return a.Value;
            foreach (var a in _attributes)
                if (a.Ns == "" && a.Name == name)
                    return a.Value;
            return null;
        }

        public string GetString(string name) => ResourceTable.ResolveString(GetRaw(name));

        public int GetId(string name, int defaultValue)
        {
            var raw = GetRaw(name);
            return raw == null ? defaultValue : ResourceTable.ResolveReference(raw) is int id && id != 0 ? id : defaultValue;
        }

        public int GetReference(string name) => ResourceTable.ResolveReference(GetRaw(name));

        public bool GetBoolean(string name, bool defaultValue) => GetRaw(name) is string raw ? ParseBool(raw, defaultValue) : defaultValue;

        private static bool ParseBool(string raw, bool defaultValue)
        {
            if (raw.StartsWith("@"))
                raw = ResourceTable.GetValue("bool", ResourceTable.ResolveReference(raw));
            return bool.TryParse(raw, out var value) ? value : defaultValue;
        }

        public int GetInt(string name, int defaultValue)
        {
            var raw = GetRaw(name);
            if (raw != null && raw.StartsWith("@"))
                raw = ResourceTable.GetValue("integer", ResourceTable.ResolveReference(raw));
            return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public float GetFloat(string name, float defaultValue) =>
            float.TryParse(GetRaw(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        // A layout size: match_parent/fill_parent, wrap_content or a dimension in pixels.
        public int GetLayoutSize(string name, int defaultValue)
        {
            switch (GetRaw(name))
            {
                case null: return defaultValue;
                case "match_parent":
                case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
                case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
                case string raw: return (int)Math.Round(ResourceTable.ParseDimension(raw));
            }
        }

        public int GetDimension(string name, int defaultValue) => GetRaw(name) is string raw ? (int)Math.Round(ResourceTable.ParseDimension(raw)) : defaultValue;
    }
}
