// Stands in for the app's storage on the device: Java.IO.File and the shared preferences (Android.Content.ISharedPreferences), kept as
// Android keeps them, an XML map per name in the app's data folder (shared_prefs/<name>.xml), so a later start reads what an earlier wrote.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname) { AbsolutePath = Path.GetFullPath(pathname); }

        public string AbsolutePath { get; }
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> opened = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, string> values;
        readonly string file;

        SharedPreferences(string file)
        {
            this.file = file;
            // Only the string entries of the file are read, and a commit rewrites the file with
            // those alone, so int or boolean entries are lost; Android keeps every typed entry.
            values = System.IO.File.Exists(file)
                ? XDocument.Load(file).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }

        // One instance per name and data folder, as the OS caches them.
        internal static SharedPreferences Open(string name)
        {
            var file = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "shared_prefs", name + ".xml");
            lock (opened)
            {
                if (!opened.TryGetValue(file, out var preferences))
                {
                    opened[file] = preferences = new SharedPreferences(file);
                }
                return preferences;
            }
        }

        public IDictionary<string, object> All
        {
            get { lock (values) return values.ToDictionary(v => v.Key, v => (object)v.Value); }
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public string GetString(string key, string defValue)
        {
            lock (values) return values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        // Changes made through an editor reach the preferences together when it commits or applies them.
        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences preferences;
            readonly List<System.Action<Dictionary<string, string>>> changes = new List<System.Action<Dictionary<string, string>>>();

            public Editor(SharedPreferences preferences) { this.preferences = preferences; }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes.Add(values => values[key] = value);
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Add(values => values.Remove(key));
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                changes.Insert(0, values => values.Clear());
                return this;
            }

            public bool Commit()
            {
                lock (preferences.values)
                {
                    changes.ForEach(change => change(preferences.values));
                    changes.Clear();
                    Directory.CreateDirectory(Path.GetDirectoryName(preferences.file));
                    new XDocument(new XElement("map", preferences.values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value)))).Save(preferences.file);
                }
                return true;
            }

            /// <summary>
            /// Apply writes the file at once, as Commit does; Android updates memory at once and
            /// writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
