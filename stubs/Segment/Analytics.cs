// Stands in for Segment's Analytics.Xamarin: Analytics, Config and Client. Nothing is kept, sent
// or printed.
using System.Collections.Generic;
using Segment.Model;

namespace Segment
{
    public static class Analytics
    {
        static Client client;

        public static void Initialize(string writeKey, Config config)
        {
            client = new Client(writeKey, config ?? new Config());
        }

        // The real library is null until Initialize; here an uninitialised client is made on first use.
        public static Client Client => client ?? (client = new Client(null, new Config()));
    }

    public class Config
    {
        public bool Async { get; private set; } = true;

        public Config SetAsync(bool async)
        {
            Async = async;
            return this;
        }
    }

    public class Client
    {
        public Client(string writeKey, Config config)
        {
            WriteKey = writeKey;
            Config = config;
        }

        public string WriteKey { get; }
        public Config Config { get; }

        public void Track(string userId, string eventName) { }
        public void Track(string userId, string eventName, IDictionary<string, object> properties) { }

        public void Screen(string userId, string name) { }
        public void Screen(string userId, string name, IDictionary<string, object> properties) { }

        public void Identify(string userId, IDictionary<string, object> traits) { }
        public void Identify(string userId, IDictionary<string, object> traits, Options options) { }
    }
}
