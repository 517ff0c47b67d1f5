// Part of the plain stand-in of the Android framework: Android.Net.Uri over the URI's text.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, IComparable, IParcelable
    {
        public abstract string Scheme { get; }

        public abstract string Authority { get; }

        public abstract string Path { get; }

        public abstract string Query { get; }

        public abstract string Fragment { get; }

        public abstract IList<string> PathSegments { get; }

        public virtual string LastPathSegment => PathSegments.LastOrDefault();

        /// <summary>
        /// This gives the decoded path; Android gives it still encoded.
        /// </summary>
        public virtual string EncodedPath => Path;

        public virtual string GetQueryParameter(string key)
        {
            // Android throws for a null key or an opaque URI; this does not.
            if (Query == null)
                return null;
            foreach (var part in Query.Split('&'))
            {
                var eq = part.IndexOf('=');
                var name = eq < 0 ? part : part.Substring(0, eq);
                if (System.Uri.UnescapeDataString(name) == key)
                    return eq < 0 ? "" : System.Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }

        public static Uri Parse(string uriString) => new StringUri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);

        // Appends an encoded segment to the path, keeping any query.
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            var text = baseUri.ToString();
            var queryStart = text.IndexOfAny(new[] { '?', '#' });
            var head = queryStart < 0 ? text : text.Substring(0, queryStart);
            var tail = queryStart < 0 ? "" : text.Substring(queryStart);
            // Android treats the segment as already encoded; here it is escaped, so '/' and '%'
            // come out differently.
            return new StringUri(head.TrimEnd('/') + "/" + System.Uri.EscapeDataString(pathSegment) + tail);
        }

        public int CompareTo(object obj) => string.CompareOrdinal(ToString(), obj?.ToString());

        public override bool Equals(object obj) => obj is Uri other && other.ToString() == ToString();

        public override int GetHashCode() => ToString().GetHashCode();

        private sealed class StringUri : Uri
        {
            private readonly string _text;
            private readonly string _scheme;
            private readonly string _authority;
            private readonly string _path;
            private readonly string _query;
            private readonly string _fragment;

            public StringUri(string text)
            {
                _text = text;
                var rest = text;
                var hash = rest.IndexOf('#');
                if (hash >= 0)
                {
                    _fragment = rest.Substring(hash + 1);
                    rest = rest.Substring(0, hash);
                }
                var colon = rest.IndexOf(':');
                var slash = rest.IndexOf('/');
                if (colon > 0 && (slash < 0 || colon < slash))
                {
                    _scheme = rest.Substring(0, colon);
                    rest = rest.Substring(colon + 1);
                }
                var question = rest.IndexOf('?');
                if (question >= 0)
                {
                    _query = rest.Substring(question + 1);
                    rest = rest.Substring(0, question);
                }
                if (rest.StartsWith("//"))
                {
                    var end = rest.IndexOf('/', 2);
                    _authority = end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2);
                    rest = end < 0 ? "" : rest.Substring(end);
                }
                _path = rest.Length == 0 ? null : System.Uri.UnescapeDataString(rest);
            }

            public override string Scheme => _scheme;

            public override string Authority => _authority;

            public override string Path => _path;

            public override string Query => _query;

            public override string Fragment => _fragment;

            public override IList<string> PathSegments =>
                (_path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList().AsReadOnly();

            public override string ToString() => _text;
        }
    }
}
