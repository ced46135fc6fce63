// Stands in for Android.Database (cursors) and Android.Provider of Mono.Android: the media store
// (images kept under DataDir/media/images, added by the gallery answer) and the contacts
// provider (the device's contact list file, contacts.json, readable once READ_CONTACTS is granted).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Database;
using Android.Graphics;
using CareWorker.Host;
using Uri = Android.Net.Uri;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Position { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }

    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows = new List<object[]>();

        public MatrixCursor(string[] columnNames) { columns = columnNames; }
        public void AddRow(object[] columnValues) => rows.Add(columnValues);

        public int Position { get; private set; } = -1;
        public bool MoveToFirst() { Position = 0; return rows.Count > 0; }
        public bool MoveToNext() { if (Position < rows.Count) Position++; return Position < rows.Count; }
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        public int GetColumnIndexOrThrow(string columnName)
        {
            var index = GetColumnIndex(columnName);
            if (index < 0) throw new ArgumentException("column '" + columnName + "' does not exist");
            return index;
        }
        object Value(int column)
        {
            if (Position < 0 || Position >= rows.Count) throw new IndexOutOfRangeException("cursor index " + Position + " of " + rows.Count);
            return rows[Position][column];
        }
        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();
        public long GetLong(int columnIndex) => Convert.ToInt64(Value(columnIndex) ?? 0L);
        /// <summary>
        /// Close does nothing, so the cursor keeps working after it; an Android cursor cannot be
        /// read once closed.
        /// </summary>
        public void Close() { }
        public override void Dispose() => Close();

        /// <summary>The rows matching "column = ?" terms (joined by AND), with the projection's columns.</summary>
        internal MatrixCursor Select(string[] projection, string selection, string[] selectionArgs)
        {
            // Only "column = ?" terms are read, paired in order with selectionArgs and all
            // required, so "mimetype = ? AND contact_id = ?" with a type and "3" keeps rows
            // matching both; OR is treated as AND and other operators are skipped, unlike SQL
            // selections on Android.
            var terms = selection == null ? new List<string>() : Regex.Matches(selection, @"(\w+)\s*=\s*\?").Select(m => m.Groups[1].Value).ToList();
            var wanted = projection ?? columns;
            var result = new MatrixCursor(wanted);
            foreach (var row in rows)
            {
                bool match = true;
                for (int i = 0; i < terms.Count; i++)
                    match &= string.Equals(row[GetColumnIndexOrThrow(terms[i])]?.ToString(), selectionArgs?[i]);
                if (match) result.AddRow(wanted.Select(c => row[GetColumnIndexOrThrow(c)]).ToArray());
            }
            return result;
        }
    }
}

namespace Android.Provider
{
    public sealed class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static readonly Uri ExternalContentUri = Uri.Parse("content://media/external/images/media");

                public static Bitmap GetBitmap(ContentResolver cr, Uri url)
                {
                    var path = cr.PathOf(url);
                    if (path == null || !File.Exists(path)) throw new FileNotFoundException("No content at " + url);
                    return BitmapFactory.DecodeFile(path);
                }

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                }
            }
        }

        static readonly string[] Columns = { "_id", "_data", "_display_name", "mime_type" };

        internal static MatrixCursor Query(Uri uri)
        {
            var cursor = new MatrixCursor(Columns);
            var itemId = uri.ToString() == Images.Media.ExternalContentUri.ToString() ? null : uri.LastPathSegment;
            // The display name drops the id prefix, so for id 12 the file 12_photo.jpg gives
            // photo.jpg; the MIME type is always image/jpeg.
            foreach (var image in AndroidHost.Images().OrderBy(i => i.Id))
                if (itemId == null || itemId == image.Id.ToString())
                    cursor.AddRow(new object[] { image.Id, image.Path, System.IO.Path.GetFileName(image.Path).Substring(image.Id.ToString().Length + 1), "image/jpeg" });
            return cursor;
        }

        internal static MatrixCursor FileRow(string path)
        {
            var cursor = new MatrixCursor(Columns);
            if (File.Exists(path)) cursor.AddRow(new object[] { 0L, path, System.IO.Path.GetFileName(path), "image/jpeg" });
            return cursor;
        }
    }

    public sealed class ContactsContract
    {
        public const string Authority = "com.android.contacts";

        public sealed class Data
        {
            public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/data");
            public static class InterfaceConsts
            {
                public const string ContactId = "contact_id";
                public const string Mimetype = "mimetype";
                public const string Data1 = "data1";
                public const string Data2 = "data2";
                public const string Data3 = "data3";
            }
        }

        public sealed class CommonDataKinds
        {
            public sealed class StructuredName
            {
                public const string ContentItemType = "vnd.android.cursor.item/name";
            }

            public sealed class Phone
            {
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
            }

            public sealed class Email
            {
                public const string ContentItemType = "vnd.android.cursor.item/email_v2";
            }
        }

        class ContactEntry
        {
            public string givenName { get; set; }
            public string familyName { get; set; }
            public List<string> phones { get; set; }
            public List<string> emails { get; set; }
        }

        internal static MatrixCursor Query(Uri uri)
        {
            if (!AndroidHost.IsGranted(Android.Manifest.Permission.ReadContacts))
                throw new Java.Lang.SecurityException("Permission Denial: reading contacts requires android.permission.READ_CONTACTS");
            var file = AndroidHost.ContactsFile;
            var contacts = File.Exists(file) ? JsonSerializer.Deserialize<List<ContactEntry>>(File.ReadAllText(file)) : new List<ContactEntry>();
            if (uri.Path == "/contacts")
            {
                var list = new MatrixCursor(new[] { "_id", "display_name" });
                // Contact ids are list positions plus one, so the first entry of contacts.json is
                // id 1, and ids shift when entries are removed or reordered.
                for (int i = 0; i < contacts.Count; i++) list.AddRow(new object[] { (long)i + 1, (contacts[i].givenName + " " + contacts[i].familyName).Trim() });
                return list;
            }
            var cursor = new MatrixCursor(new[] { "_id", "contact_id", "display_name", "mimetype", "data1", "data2", "data3" });
            long rowId = 0;
            for (int i = 0; i < contacts.Count; i++)
            {
                var c = contacts[i];
                var display = (c.givenName + " " + c.familyName).Trim();
                void Row(string mimetype, string data1, string data2, string data3) => cursor.AddRow(new object[] { ++rowId, (long)i + 1, display, mimetype, data1, data2, data3 });
                if (uri.Path == "/data") Row(CommonDataKinds.StructuredName.ContentItemType, display, c.givenName, c.familyName);
                // Every phone gets type 2 and every email type 1, whatever the contact list holds;
                // any path but /contacts, /data, /data/phones and /data/emails gives an empty
                // cursor.
                if (uri.Path == "/data" || uri.Path == "/data/phones") foreach (var p in c.phones ?? new List<string>()) Row(CommonDataKinds.Phone.ContentItemType, p, "2", null);
                if (uri.Path == "/data" || uri.Path == "/data/emails") foreach (var e in c.emails ?? new List<string>()) Row(CommonDataKinds.Email.ContentItemType, e, "1", null);
            }
            return cursor;
        }
    }
}
