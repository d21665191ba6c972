// Stands in for Java.Lang of Mono.Android: Java objects and exceptions as the device's runtime holds them, and its system properties; and the
// device's locale (Java.Util).
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Java.Lang
{
    public class Object
    {
        GCHandle handle;

        // The JNI reference of this object: the runtime finds the object again from it (Android.Runtime.JNIEnv).
        public System.IntPtr Handle
        {
            get
            {
                if (!handle.IsAllocated)
                {
                    handle = GCHandle.Alloc(this, GCHandleType.Weak);
                }
                return GCHandle.ToIntPtr(handle);
            }
        }

        public static explicit operator string(Object value) => value?.ToString();
    }

    public sealed class String : Object
    {
        readonly string value;

        public String(string value) { this.value = value; }

        public override string ToString() => value;
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }

        public StackTraceElement[] GetStackTrace() => stackTrace;

        public void SetStackTrace(StackTraceElement[] trace) => stackTrace = trace;

        StackTraceElement[] stackTrace = new StackTraceElement[0];
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }

    public sealed class StackTraceElement : Object
    {
        public StackTraceElement(string declaringClass, string methodName, string fileName, int lineNumber)
        {
            ClassName = declaringClass;
            MethodName = methodName;
            FileName = fileName;
            LineNumber = lineNumber;
        }

        public string ClassName { get; }
        public string MethodName { get; }
        public string FileName { get; }
        public int LineNumber { get; }

        public override string ToString() => $"{ClassName}.{MethodName}({FileName}:{LineNumber})";
    }

    public static class JavaSystem
    {
        // The VM's system properties; the device's network settings put a proxy here (http.proxyHost, http.proxyPort).
        public static IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public static string GetProperty(string key) => Properties.TryGetValue(key, out var value) ? value : null;
    }
}

namespace Java.Util
{
    // A language and region; the default is the device's, as set in its system settings: English (United States) unless the host sets another.
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public static Locale Default { get; set; } = new Locale("en", "US");

        public string Language { get; }
        public string Country { get; }

        public string ToLanguageTag() => Language + "-" + Country;
    }
}
