// Stands in for the Java base types of Mono.Android: Java.Lang.Object (root of every bound
// Java type) and Java.IO.File (a path on the device, here a path on this machine).
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose() { }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }
        public File(File parent, string child) : this(parent.AbsolutePath, child) { }

        public string AbsolutePath { get; }
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(AbsolutePath); return true; }
        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Lang
{
    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message) { }
    }
}
