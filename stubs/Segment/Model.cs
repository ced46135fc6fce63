// Stands in for Segment.Model of Segment's Analytics.Xamarin: Dict with its fluent Add,
// Properties, Traits, Context and Options.
using System.Collections.Generic;

namespace Segment.Model
{
    public class Dict : Dictionary<string, object>
    {
        public new Dict Add(string key, object val)
        {
            base.Add(key, val);
            return this;
        }
    }

    public class Properties : Dict
    {
        public new Properties Add(string key, object val)
        {
            base.Add(key, val);
            return this;
        }
    }

    public class Traits : Dict
    {
        public new Traits Add(string key, object val)
        {
            base.Add(key, val);
            return this;
        }
    }

    public class Context : Dict
    {
        public new Context Add(string key, object val)
        {
            base.Add(key, val);
            return this;
        }
    }

    /// <summary>
    /// Segment's Options also sets integrations, timestamp and anonymous id; only the context
    /// exists here.
    /// </summary>
    public class Options
    {
        public Context Context { get; private set; }

        public Options SetContext(Context context)
        {
            Context = context;
            return this;
        }
    }
}
