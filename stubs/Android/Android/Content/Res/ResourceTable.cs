// Part of the plain stand-in of the Android framework: the resource table (ids of the app's Resource class, values XML, resource files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android.Content.Res
{
    internal static class ResourceTable
    {
        private static readonly Dictionary<string, string> _classKinds = new Dictionary<string, string>
        {
            { "Attribute", "attr" }, { "Id", "id" }, { "Layout", "layout" }, { "String", "string" }, { "Drawable", "drawable" },
            { "Animation", "anim" }, { "Animator", "animator" }, { "Menu", "menu" }, { "Style", "style" }, { "Color", "color" },
            { "Dimension", "dimen" }, { "Array", "array" }, { "Styleable", "styleable" }, { "Xml", "xml" }, { "Raw", "raw" },
            { "Integer", "integer" }, { "Boolean", "bool" }
        };

        private static readonly Dictionary<string, string> _frameworkLayouts = new Dictionary<string, string>
        {
            { "SelectDialogItem", "select_dialog_item" }, { "SelectDialogMultiChoice", "select_dialog_multichoice" },
            { "SelectDialogSingleChoice", "select_dialog_singlechoice" }, { "SimpleDropDownItem1Line", "simple_dropdown_item_1line" },
            { "SimpleListItem1", "simple_list_item_1" }, { "SimpleListItem2", "simple_list_item_2" },
            { "SimpleListItemChecked", "simple_list_item_checked" }, { "SimpleListItemMultipleChoice", "simple_list_item_multiple_choice" },
            { "SimpleListItemSingleChoice", "simple_list_item_single_choice" }, { "SimpleSpinnerDropDownItem", "simple_spinner_dropdown_item" },
            { "SimpleSpinnerItem", "simple_spinner_item" }
        };

        private static readonly Dictionary<string, string> _frameworkStrings = new Dictionary<string, string>
        {
            { "cancel", "Cancel" }, { "ok", "OK" }, { "yes", "Yes" }, { "no", "No" }
        };

        private static readonly object _lock = new object();
        private static Dictionary<string, Dictionary<string, int>> _app = new Dictionary<string, Dictionary<string, int>>();
        private static Dictionary<string, Dictionary<string, int>> _framework;
        private static Dictionary<int, (string Kind, string Name, bool Framework)> _names = new Dictionary<int, (string, string, bool)>();
        private static Dictionary<string, int[]> _styleables = new Dictionary<string, int[]>();
        private static readonly Dictionary<string, XElement> _values = new Dictionary<string, XElement>();
        private static readonly Dictionary<string, string> _files = new Dictionary<string, string>();
        private static readonly Dictionary<string, XElement> _documents = new Dictionary<string, XElement>();
        private static string _resDir;

        public static void Load(Type resourceClass, string resDir)
        {
            lock (_lock)
            {
                LoadFramework();
                _app = new Dictionary<string, Dictionary<string, int>>();
                _names = _names.Where(p => p.Value.Framework).ToDictionary(p => p.Key, p => p.Value);
                _styleables = new Dictionary<string, int[]>();
                if (resourceClass != null)
                {
                    foreach (var nested in resourceClass.GetNestedTypes())
                    {
                        if (!_classKinds.TryGetValue(nested.Name, out var kind))
                            continue;
                        if (!_app.TryGetValue(kind, out var map))
                            _app[kind] = map = new Dictionary<string, int>();
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
                        {
                            if (field.FieldType == typeof(int))
                            {
                                var value = (int)field.GetValue(null);
                                map[field.Name] = value;
                                if (kind != "styleable" && !_names.ContainsKey(value))
                                    _names[value] = (kind, field.Name, false);
                            }
                            else if (field.FieldType == typeof(int[]))
                            {
                                _styleables[field.Name] = (int[])field.GetValue(null);
                            }
                        }
                    }
                }
                _resDir = resDir;
                _values.Clear();
                _files.Clear();
                _documents.Clear();
                LoadValues();
            }
        }

        private static void LoadFramework()
        {
            if (_framework != null)
                return;
            _framework = new Dictionary<string, Dictionary<string, int>>();
            foreach (var nested in typeof(Android.Resource).GetNestedTypes())
            {
                var kind = _classKinds[nested.Name];
                var map = _framework[kind] = new Dictionary<string, int>();
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var name = FrameworkName(kind, field.Name);
                    var value = (int)field.GetValue(null);
                    map[name] = value;
                    _names[value] = (kind, name, true);
                }
            }
        }

        private static string FrameworkName(string kind, string csName)
        {
            switch (kind)
            {
                case "layout": return _frameworkLayouts[csName];
                case "id":
                case "string":
                case "color": return csName.ToLowerInvariant();
                case "attr": return char.ToLowerInvariant(csName[0]) + csName.Substring(1);
                case "style": return Regex.Replace(csName, "(?<=[a-z])(?=[A-Z])", ".");
                default: return Regex.Replace(csName, "(?<=[a-z0-9])(?=[A-Z])", "_").ToLowerInvariant();
            }
        }

        // Values of the default values folder: strings, arrays, colors, dimens, integers, bools.
        private static void LoadValues()
        {
            var dir = _resDir == null ? null : Path.Combine(_resDir, "values");
            if (dir == null || !Directory.Exists(dir))
                return;
            foreach (var file in Directory.GetFiles(dir, "*.xml"))
            {
                XDocument doc;
                try
                {
                    doc = XDocument.Load(file);
                }
                catch (Exception e)
                {
                    Android.Util.Log.Warn("Resources", "Cannot read {0}: {1}", file, e.Message);
                    continue;
                }
                foreach (var element in doc.Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    if (name == null)
                        continue;
                    var kind = element.Name.LocalName;
                    if (kind == "item" && (string)element.Attribute("type") is string type)
                        kind = type;
                    else if (kind == "string-array" || kind == "integer-array")
                        kind = "array";
                    else if (kind == "declare-styleable" || kind == "attr")
                        continue;
                    _values[kind + "/" + name] = element;
                }
            }
        }

        public static bool IsLoaded => _resDir != null;

        public static int GetIdentifier(string kind, string name, bool framework = false)
        {
            lock (_lock)
            {
                LoadFramework();
                var table = framework ? _framework : _app;
                if (table.TryGetValue(kind, out var map))
                {
                    if (map.TryGetValue(name, out var id))
                        return id;
                    // Resource.Anim and file names keep their case; aapt matches them in lower case.
                    var match = map.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
                    if (match.Key != null)
                        return match.Value;
                }
                return 0;
            }
        }

        public static bool TryGetName(int id, out string kind, out string name, out bool framework)
        {
            lock (_lock)
            {
                LoadFramework();
                if (_names.TryGetValue(id, out var entry))
                {
                    kind = entry.Kind;
                    name = entry.Name;
                    framework = entry.Framework;
                    return true;
                }
                kind = name = null;
                framework = false;
                return false;
            }
        }

        // "name" for the app's ids, "android:name" for the framework's, null when unknown.
        public static string IdName(int id) => TryGetName(id, out _, out var name, out var framework) ? (framework ? "android:" + name : name) : null;

        public static string NameOf(int id) => TryGetName(id, out _, out var name, out _) ? name : null;

        public static int[] GetStyleable(string name) => _styleables.TryGetValue(name, out var attrs) ? attrs : null;

        // "@+id/name", "@id/name", "@android:id/name", "@drawable/x"... to the id; 0 when unknown.
        public static int ResolveReference(string raw)
        {
            if (string.IsNullOrEmpty(raw) || (raw[0] != '@' && raw[0] != '?'))
                return 0;
            var text = raw.Substring(1).TrimStart('+');
            var framework = false;
            if (text.StartsWith("android:"))
            {
                framework = true;
                text = text.Substring("android:".Length);
            }
            else if (text.StartsWith("*android:"))
            {
                framework = true;
                text = text.Substring("*android:".Length);
            }
            var slash = text.IndexOf('/');
            if (slash < 0)
                return 0;
            var kind = text.Substring(0, slash);
            var name = text.Substring(slash + 1);
            if (kind == "+id")
                kind = "id";
            var id = GetIdentifier(kind, name, framework);
            if (id == 0 && !framework && kind == "id")
                id = RegisterDynamicId(name);
            return id;
        }

        // An id named in a layout but missing from the Resource class still gets a stable number.
        private static int RegisterDynamicId(string name)
        {
            lock (_lock)
            {
                if (!_app.TryGetValue("id", out var map))
                    _app["id"] = map = new Dictionary<string, int>();
                if (map.TryGetValue(name, out var existing))
                    return existing;
                var id = 0x7e000000 + map.Count + 1;
                while (_names.ContainsKey(id))
                    id++;
                map[name] = id;
                _names[id] = ("id", name, false);
                return id;
            }
        }

        // A text attribute: "@string/x" is looked up, anything else is the literal text.
        public static string ResolveString(string raw)
        {
            if (raw == null)
                return null;
            if (raw.StartsWith("@string/") || raw.StartsWith("@android:string/"))
            {
                var id = ResolveReference(raw);
                return id == 0 ? raw : GetString(id);
            }
            if (raw.StartsWith("\\@") || raw.StartsWith("\\?"))
                return raw.Substring(1);
            return raw;
        }

        public static string GetString(int id)
        {
            if (!TryGetName(id, out var kind, out var name, out var framework) || kind != "string")
                throw new Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            if (framework)
                return _frameworkStrings.TryGetValue(name, out var text) ? text : name;
            return _values.TryGetValue("string/" + name, out var element) ? ValueText(element) : "";
        }

        public static string[] GetStringArray(int id)
        {
            if (!TryGetName(id, out var kind, out var name, out _) || kind != "array" || !_values.TryGetValue("array/" + name, out var element))
                throw new Resources.NotFoundException("Array resource ID #0x" + id.ToString("x"));
            return element.Elements("item").Select(item => ResolveString(ValueText(item))).ToArray();
        }

        public static string GetValue(string kind, int id)
        {
            if (!TryGetName(id, out var actualKind, out var name, out var framework) || actualKind != kind)
                throw new Resources.NotFoundException(kind + " resource ID #0x" + id.ToString("x"));
            if (framework)
                return kind == "color" ? FrameworkColor(name) : null;
            return _values.TryGetValue(kind + "/" + name, out var element) ? ValueText(element) : throw new Resources.NotFoundException(kind + " resource " + name);
        }

        private static string FrameworkColor(string name)
        {
            switch (name)
            {
                case "black": return "#ff000000";
                case "white": return "#ffffffff";
                default: return "#00000000";
            }
        }

        public static Android.Graphics.Color ParseColor(string raw)
        {
            if (raw != null && raw.StartsWith("@"))
                return ParseColor(GetValue("color", ResolveReference(raw)));
            return Android.Graphics.Color.ParseColor(raw);
        }

        // A dimension in pixels: "16dp", "14sp", "3px", or a reference to one.
        public static float ParseDimension(string raw)
        {
            if (string.IsNullOrEmpty(raw))
                return 0;
            if (raw.StartsWith("@"))
                return ParseDimension(GetValue("dimen", ResolveReference(raw)));
            var match = Regex.Match(raw.Trim(), @"^(-?[0-9.]+)\s*([a-z]*)$");
            if (!match.Success)
                return 0;
            var value = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            var metrics = Android.App.Device.Metrics;
            switch (match.Groups[2].Value)
            {
                case "dp":
                case "dip": return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, value, metrics);
                case "sp": return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Sp, value, metrics);
                case "pt": return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Pt, value, metrics);
                case "in": return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.In, value, metrics);
                case "mm": return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Mm, value, metrics);
                default: return value;
            }
        }

        // The text of a values element as aapt reads it: quotes keep spaces, backslash escapes, other white space collapses.
        private static string ValueText(XElement element)
        {
            var raw = string.Concat(element.Nodes().Select(n => n is XText t ? t.Value : n is XElement e ? e.Value : ""));
            var sb = new StringBuilder();
            var quoted = false;
            var lastSpace = false;
            for (int i = 0; i < raw.Length; i++)
            {
                var c = raw[i];
                if (c == '\\' && i + 1 < raw.Length)
                {
                    var next = raw[++i];
                    sb.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                    lastSpace = false;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (!lastSpace)
                        sb.Append(' ');
                    lastSpace = true;
                }
                else
                {
                    sb.Append(c);
                    lastSpace = false;
                }
            }
            return quoted ? sb.ToString() : sb.ToString().Trim();
        }

        // The file of a layout, menu, anim or drawable resource, choosing the folder whose qualifiers fit the screen best.
        public static string FindFile(string kind, int id)
        {
            if (!TryGetName(id, out var actualKind, out var name, out var framework) || framework)
                return null;
            if (actualKind == "anim" && kind == "anim" || actualKind == kind)
                return FindFile(kind, name);
            return null;
        }

        public static string FindFile(string kind, string name)
        {
            lock (_lock)
            {
                var key = kind + "/" + name.ToLowerInvariant();
                if (!_files.TryGetValue(key, out var path))
                    _files[key] = path = SearchFile(kind, name);
                return path;
            }
        }

        // The root element of a resource XML file, read once.
        public static XElement LoadXml(string path)
        {
            lock (_lock)
            {
                if (!_documents.TryGetValue(path, out var root))
                    _documents[path] = root = XDocument.Load(path).Root;
                return root;
            }
        }

        private static string SearchFile(string kind, string name)
        {
            if (_resDir == null || !Directory.Exists(_resDir))
                return null;
            string best = null;
            var bestScore = -1;
            foreach (var dir in Directory.GetDirectories(_resDir))
            {
                var parts = Path.GetFileName(dir).Split('-');
                if (!string.Equals(parts[0], kind, StringComparison.OrdinalIgnoreCase))
                    continue;
                var score = QualifierScore(parts.Skip(1));
                if (score <= bestScore)
                    continue;
                var file = Directory.GetFiles(dir).FirstOrDefault(f =>
                {
                    var bare = Path.GetFileName(f);
                    var dot = bare.IndexOf('.');
                    return string.Equals(dot < 0 ? bare : bare.Substring(0, dot), name, StringComparison.OrdinalIgnoreCase);
                });
                if (file != null)
                {
                    best = file;
                    bestScore = score;
                }
            }
            return best;
        }

        private static int QualifierScore(IEnumerable<string> qualifiers)
        {
            var metrics = Android.App.Device.Metrics;
            var widthDp = metrics.WidthPixels / metrics.Density;
            var heightDp = metrics.HeightPixels / metrics.Density;
            var smallest = Math.Min(widthDp, heightDp);
            var score = 0;
            foreach (var q in qualifiers)
            {
                Match m;
                if (q == "land" || q == "port")
                {
                    if ((q == "land") != (widthDp > heightDp))
                        return -1;
                }
                else if (q == "small" || q == "normal" || q == "large" || q == "xlarge")
                {
                    var needed = q == "xlarge" ? 3 : q == "large" ? 2 : q == "normal" ? 1 : 0;
                    if (Configuration.SizeClass(widthDp, heightDp) < needed)
                        return -1;
                    score += 10 + needed;
                    continue;
                }
                else if ((m = Regex.Match(q, @"^(sw|w|h)(\d+)dp$")).Success)
                {
                    var limit = int.Parse(m.Groups[2].Value);
                    var actual = m.Groups[1].Value == "sw" ? smallest : m.Groups[1].Value == "w" ? widthDp : heightDp;
                    if (actual < limit)
                        return -1;
                    score += 20;
                    continue;
                }
                else if ((m = Regex.Match(q, @"^v(\d+)$")).Success)
                {
                    if (int.Parse(m.Groups[1].Value) > (int)Android.OS.Build.VERSION.SdkInt)
                        return -1;
                }
                else if (q.EndsWith("dpi") || q == "notouch" || q == "finger" || q == "keysexposed" || q == "nokeys")
                {
                }
                else
                {
                    // Any other qualifier, such as a locale or night, rules the folder out, unlike
                    // Android, which weighs it against the configuration.
                    return -1;
                }
                score++;
            }
            return score;
        }
    }
}
