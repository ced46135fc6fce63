// Stands in for Segment's Analytics.Xamarin: Analytics, Config and Client. Calls are recorded in
// memory (Client.Calls) and nothing is sent or printed.
using System;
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

    /// <summary>One recorded call: Kind is "track", "screen" or "identify".</summary>
    public class SegmentCall
    {
        public string Kind { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public IDictionary<string, object> Properties { get; set; }
        public Options Options { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class Client
    {
        readonly List<SegmentCall> calls = new List<SegmentCall>();

        public Client(string writeKey, Config config)
        {
            WriteKey = writeKey;
            Config = config;
        }

        public string WriteKey { get; }
        public Config Config { get; }

        /// <summary>A copy of everything recorded so far.</summary>
        public IList<SegmentCall> Calls
        {
            get { lock (calls) return calls.ToArray(); }
        }

        public void Track(string userId, string eventName) => Record("track", userId, eventName, null, null);
        public void Track(string userId, string eventName, IDictionary<string, object> properties) => Record("track", userId, eventName, properties, null);
        public void Track(string userId, string eventName, IDictionary<string, object> properties, Options options) => Record("track", userId, eventName, properties, options);

        public void Screen(string userId, string name) => Record("screen", userId, name, null, null);
        public void Screen(string userId, string name, IDictionary<string, object> properties) => Record("screen", userId, name, properties, null);

        public void Identify(string userId, IDictionary<string, object> traits) => Record("identify", userId, null, traits, null);
        public void Identify(string userId, IDictionary<string, object> traits, Options options) => Record("identify", userId, null, traits, options);

        void Record(string kind, string userId, string name, IDictionary<string, object> props, Options options)
        {
            var call = new SegmentCall
            {
                Kind = kind,
                UserId = userId,
                Name = name,
                Properties = props == null ? null : new Dictionary<string, object>(props),
                Options = options,
                Timestamp = DateTime.Now
            };
            lock (calls) calls.Add(call);
        }
    }
}
