// Stands in for Microsoft.WindowsAzure.MobileServices.Sync: the sync context, the local-store
// base class and the typed sync table. A table reads and writes its store directly (the library
// also queues the changes for a push to the server, which this app never does).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public abstract class MobileServiceLocalStore
    {
        protected internal abstract void EnsureTable(string tableName);
        protected internal abstract IList<string> ReadAll(string tableName);
        protected internal abstract string Lookup(string tableName, string id);
        protected internal abstract void Insert(string tableName, string id, string json);
        protected internal abstract void Upsert(string tableName, string id, string json);
        protected internal abstract void Delete(string tableName, string id);
        protected internal abstract void Initialize();
    }

    public class MobileServiceSyncContext
    {
        public MobileServiceLocalStore Store { get; private set; }

        public bool IsInitialized { get; private set; }

        // The store is taken at once, so tables work even when the returned task is not awaited.
        public Task InitializeAsync(MobileServiceLocalStore store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
            try
            {
                store.Initialize();
                IsInitialized = true;
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                var tcs = new TaskCompletionSource<bool>();
                tcs.SetException(ex);
                return tcs.Task;
            }
        }

        internal MobileServiceLocalStore RequireStore() =>
            Store ?? throw new InvalidOperationException("SyncContext is not yet initialized.");
    }

    public interface IMobileServiceSyncTable<T>
    {
        string TableName { get; }
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        Task InsertAsync(T instance);
        Task UpdateAsync(T instance);
        Task DeleteAsync(T instance);
    }

    internal class MobileServiceSyncTable<T> : IMobileServiceSyncTable<T>
    {
        readonly MobileServiceSyncContext context;
        readonly PropertyInfo idProperty;

        public MobileServiceSyncTable(MobileServiceSyncContext context, string tableName)
        {
            this.context = context;
            TableName = tableName;
            idProperty = typeof(T).GetRuntimeProperties()
                .FirstOrDefault(p => string.Equals(p.Name, "Id", StringComparison.OrdinalIgnoreCase) && p.PropertyType == typeof(string) && p.GetMethod != null && p.GetMethod.IsPublic);
        }

        public string TableName { get; }

        MobileServiceLocalStore Store
        {
            get
            {
                var store = context.RequireStore();
                store.EnsureTable(TableName);
                return store;
            }
        }

        internal IEnumerable<T> ReadAll() =>
            Store.ReadAll(TableName).Select(json => JsonConvert.DeserializeObject<T>(json)).ToList();

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) =>
            new Query(this, new List<Func<T, bool>>()).Where(predicate);

        public Task InsertAsync(T instance) => Run(() =>
        {
            var id = GetId(instance);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
                idProperty.SetValue(instance, id);
            }
            Store.Insert(TableName, id, JsonConvert.SerializeObject(instance));
            return true;
        });

        public Task UpdateAsync(T instance) => Run(() =>
        {
            var id = GetId(instance);
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("The item must have an id to be updated.", nameof(instance));
            Store.Upsert(TableName, id, JsonConvert.SerializeObject(instance));
            return true;
        });

        public Task DeleteAsync(T instance) => Run(() =>
        {
            var id = GetId(instance);
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("The item must have an id to be deleted.", nameof(instance));
            Store.Delete(TableName, id);
            return true;
        });

        string GetId(T instance)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));
            if (idProperty == null)
                throw new InvalidOperationException($"The type {typeof(T).Name} has no string Id property.");
            return (string)idProperty.GetValue(instance);
        }

        // The work is done at once; errors come back through the task, as from the library.
        static Task<TResult> Run<TResult>(Func<TResult> work)
        {
            try
            {
                return Task.FromResult(work());
            }
            catch (Exception ex)
            {
                var tcs = new TaskCompletionSource<TResult>();
                tcs.SetException(ex);
                return tcs.Task;
            }
        }

        class Query : IMobileServiceTableQuery<T>
        {
            readonly MobileServiceSyncTable<T> table;
            readonly List<Func<T, bool>> filters;

            public Query(MobileServiceSyncTable<T> table, List<Func<T, bool>> filters)
            {
                this.table = table;
                this.filters = filters;
            }

            /// <summary>
            /// The library turns the predicate into a query on the local store, so only expressions
            /// it can translate work there; this stub compiles the predicate and runs it in memory,
            /// so any C# expression passes.
            /// </summary>
            public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
            {
                if (predicate == null)
                    throw new ArgumentNullException(nameof(predicate));
                return new Query(table, new List<Func<T, bool>>(filters) { predicate.Compile() });
            }

            /// <summary>
            /// Every row of the table is read and deserialized before the filters run, rather than
            /// the filter being passed down to the store as in the library.
            /// </summary>
            public Task<IEnumerable<T>> ToEnumerableAsync() =>
                Run(() => (IEnumerable<T>)table.ReadAll().Where(item => filters.All(f => f(item))).ToList());
        }
    }
}
