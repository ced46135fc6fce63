// Stands in for Microsoft.WindowsAzure.MobileServices.SQLiteStore.MobileServiceSQLiteStore:
// each defined table is a SQLite table (id TEXT PRIMARY KEY, json TEXT) in a database file in the
// app's data folder (CAREWORKER_DATA), through sqlite-net-pcl.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.WindowsAzure.MobileServices.Sync;
using SQLite;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    public class MobileServiceSQLiteStore : MobileServiceLocalStore, IDisposable
    {
        readonly object gate = new object();
        readonly HashSet<string> defined = new HashSet<string>();
        readonly HashSet<string> created = new HashSet<string>();
        SQLiteConnection connection;

        public MobileServiceSQLiteStore(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException(nameof(fileName));
            DatabasePath = Path.IsPathRooted(fileName) ? fileName : Path.Combine(DataDir(), fileName);
        }

        public string DatabasePath { get; }

        /// <summary>
        /// Only the type's name is recorded here, whereas the library's DefineTable&lt;T&gt; reads
        /// the type's members and makes one column for each; this stub keeps every item as one JSON
        /// text under its id.
        /// </summary>
        public void DefineTable<T>()
        {
            lock (gate)
                defined.Add(typeof(T).Name);
        }

        protected internal override void Initialize()
        {
            lock (gate)
                foreach (var name in defined.ToList())
                    EnsureTable(name);
        }

        protected internal override void EnsureTable(string tableName)
        {
            lock (gate)
            {
                if (created.Contains(tableName))
                    return;
                if (!defined.Contains(tableName))
                    throw new InvalidOperationException($"Table with name '{tableName}' is not defined.");
                Db.Execute($"CREATE TABLE IF NOT EXISTS {Quote(tableName)} (id TEXT PRIMARY KEY NOT NULL, json TEXT NOT NULL)");
                created.Add(tableName);
            }
        }

        protected internal override IList<string> ReadAll(string tableName)
        {
            lock (gate)
                return Db.Query<Row>($"SELECT id, json FROM {Quote(tableName)} ORDER BY rowid").Select(r => r.json).ToList();
        }

        protected internal override string Lookup(string tableName, string id)
        {
            lock (gate)
                return Db.Query<Row>($"SELECT id, json FROM {Quote(tableName)} WHERE id = ?", id).Select(r => r.json).FirstOrDefault();
        }

        protected internal override void Insert(string tableName, string id, string json)
        {
            lock (gate)
            {
                if (Lookup(tableName, id) != null)
                    throw new MobileServiceInvalidOperationException($"Insert failed: an item with id '{id}' already exists in table '{tableName}'.");
                Db.Execute($"INSERT INTO {Quote(tableName)} (id, json) VALUES (?, ?)", id, json);
            }
        }

        protected internal override void Upsert(string tableName, string id, string json)
        {
            lock (gate)
            {
                // UPDATE keeps the row's place, so reads keep the order of first insertion.
                if (Db.Execute($"UPDATE {Quote(tableName)} SET json = ? WHERE id = ?", json, id) == 0)
                    Db.Execute($"INSERT INTO {Quote(tableName)} (id, json) VALUES (?, ?)", id, json);
            }
        }

        protected internal override void Delete(string tableName, string id)
        {
            lock (gate)
                Db.Execute($"DELETE FROM {Quote(tableName)} WHERE id = ?", id);
        }

        public void Dispose()
        {
            lock (gate)
            {
                connection?.Dispose();
                connection = null;
                created.Clear();
            }
        }

        SQLiteConnection Db
        {
            get
            {
                if (connection == null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DatabasePath)));
                    connection = new SQLiteConnection(DatabasePath,
                        SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
                }
                return connection;
            }
        }

        static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        static string DataDir()
        {
            var dir = Environment.GetEnvironmentVariable("CAREWORKER_DATA");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CareWorker");
            Directory.CreateDirectory(dir);
            return dir;
        }

        class Row
        {
            public string id { get; set; }
            public string json { get; set; }
        }
    }
}
