// Stands in for the device's content providers as Android exposes them (Android.Provider, ContentResolver): the calendar provider with its
// calendars and events (added by the host, as another app would through ContentResolver.Insert), and the secure settings (the Android id).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Database;

namespace Android.Content
{
    public class ContentValues : Java.Lang.Object
    {
        internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void Put(string key, string value) => Values[key] = value;

        public void Put(string key, long value) => Values[key] = value;
    }

    // The device's content providers, each a table of rows by content URI.
    public class ContentResolver : Java.Lang.Object
    {
        static readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();

        internal static ContentResolver Device { get; } = new ContentResolver();

        internal static List<Dictionary<string, object>> Table(Android.Net.Uri uri)
        {
            // Any URI gets a table here, empty on first use, while Android has rows only for the
            // URIs of installed providers.
            lock (tables)
            {
                if (!tables.TryGetValue(uri.ToString(), out var rows))
                {
                    tables[uri.ToString()] = rows = new List<Dictionary<string, object>>();
                }
                return rows;
            }
        }

        // Adds a row and returns its URI (the table's URI and the row's _id).
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            var rows = Table(url);
            lock (rows)
            {
                var row = new Dictionary<string, object>(values.Values) { ["_id"] = (long)rows.Count + 1 };
                rows.Add(row);
                return Android.Net.Uri.Parse($"{url}/{row["_id"]}");
            }
        }

        // All the rows of the table, with the columns asked for.
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // selection, selectionArgs and sortOrder are ignored in this stub, while Android's
            // provider filters and orders the rows by them; a null projection gives every column
            // on Android, but here it gives a cursor whose GetColumnIndex throws.
            var rows = Table(uri);
            lock (rows)
            {
                return new Cursor(projection, rows.ToList());
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
    }

    class Cursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<Dictionary<string, object>> rows;
        int position = -1;

        public Cursor(string[] columns, List<Dictionary<string, object>> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public bool MoveToNext() => ++position < rows.Count;

        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

        object Value(int columnIndex) => rows[position].TryGetValue(columns[columnIndex], out var value) ? value : null;

        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();

        public long GetLong(int columnIndex) => Convert.ToInt64(Value(columnIndex) ?? 0L);

        public void Dispose() => position = rows.Count;
    }
}

namespace Android.Provider
{
    public static class CalendarContract
    {
        public static class Calendars
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/calendars");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarDisplayName = "calendar_displayName";
                public const string AccountName = "account_name";
                public const string AccountType = "account_type";
            }
        }

        public static class Events
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");

            public static class InterfaceConsts
            {
                public const string CalendarId = "calendar_id";
                public const string Title = "title";
                public const string EventLocation = "eventLocation";
                public const string Dtstart = "dtstart";
                public const string Dtend = "dtend";
            }
        }

        // The occurrences of events in a time range, in milliseconds since 1970 (UTC).
        public static class Instances
        {
            public const string Begin = "begin";
            public const string End = "end";

            public static ICursor Query(Content.ContentResolver cr, string[] projection, long begin, long end)
            {
                var events = Content.ContentResolver.Table(Events.ContentUri);
                lock (events)
                {
                    // Each event gives one instance here, while Android expands a repeating event
                    // into one instance per occurrence.
                    var instances = events
                        .Where(e => Convert.ToInt64(e[Events.InterfaceConsts.Dtstart]) < end && Convert.ToInt64(e[Events.InterfaceConsts.Dtend]) > begin)
                        .Select(e => new Dictionary<string, object>(e) { [Begin] = e[Events.InterfaceConsts.Dtstart], [End] = e[Events.InterfaceConsts.Dtend] })
                        .OrderBy(e => Convert.ToInt64(e[Begin])).ToList();
                    return new Cursor(projection, instances);
                }
            }
        }
    }

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The device's Android id: 16 hex digits, fixed for this machine.
            public static string GetString(Content.ContentResolver resolver, string name) =>
                name == AndroidId ? Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).Substring(0, 16).ToLowerInvariant() : null;
        }
    }
}
