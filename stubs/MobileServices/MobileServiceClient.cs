// Stands in for Microsoft.WindowsAzure.MobileServices' MobileServiceClient, the query type
// returned by Where, and MobileServiceInvalidOperationException. Only the offline sync tables
// are served; nothing goes to the network.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        public MobileServiceClient(string mobileAppUri)
        {
            MobileAppUri = new Uri(mobileAppUri, UriKind.Absolute);
            SyncContext = new MobileServiceSyncContext();
        }

        public Uri MobileAppUri { get; }

        public MobileServiceSyncContext SyncContext { get; }

        public IMobileServiceSyncTable<T> GetSyncTable<T>() => new MobileServiceSyncTable<T>(SyncContext, typeof(T).Name);
    }

    public interface IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        Task<IEnumerable<T>> ToEnumerableAsync();
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message) : base(message)
        {
        }
    }
}
