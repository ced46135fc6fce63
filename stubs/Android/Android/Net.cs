// Stands in for Android.Net.Uri of Mono.Android (file://, content://, market://, tel: ...).
using System;
using Android.OS;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, IParcelable
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri FromFile(Java.IO.File file) => new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public abstract string Scheme { get; }
        public abstract string Authority { get; }
        public abstract string Path { get; }
        public abstract string LastPathSegment { get; }

        public override bool Equals(object obj) => obj is Uri other && other.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
    }

    sealed class StringUri : Uri
    {
        readonly string text;
        readonly System.Uri parsed;

        public StringUri(string text)
        {
            this.text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out parsed);
        }

        public override string Scheme => parsed?.Scheme ?? (text.Contains(":") ? text.Substring(0, text.IndexOf(':')) : null);
        public override string Authority => parsed?.Authority;
        /// <summary>
        /// Strings System.Uri cannot parse as absolute give a null Path, Authority and
        /// LastPathSegment, unlike Android, which parses relative strings too.
        /// </summary>
        public override string Path => parsed == null ? null : System.Uri.UnescapeDataString(parsed.AbsolutePath);
        public override string LastPathSegment
        {
            get
            {
                var path = Path?.TrimEnd('/');
                return string.IsNullOrEmpty(path) ? null : path.Substring(path.LastIndexOf('/') + 1);
            }
        }

        public override string ToString() => text;
    }
}
