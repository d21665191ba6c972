// Stands in for Android.Runtime of Mono.Android: the linker's Preserve mark and JNI access to the fields of Java objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }

    public static class JNIEnv
    {
        // Classes and field ids handed out as JNI references; a reference is its index + 1.
        static readonly List<object> references = new List<object>();

        static IntPtr Reference(object value)
        {
            lock (references)
            {
                var index = references.IndexOf(value);
                if (index < 0)
                {
                    references.Add(value);
                    index = references.Count - 1;
                }
                return (IntPtr)(index + 1);
            }
        }

        static object Resolve(IntPtr reference)
        {
            lock (references)
            {
                return references[(int)reference - 1];
            }
        }

        public static IntPtr FindClass(Type type) => Reference(type);

        public static IntPtr GetFieldID(IntPtr jclass, string name, string sig)
        {
            var field = ((Type)Resolve(jclass)).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingFieldException(((Type)Resolve(jclass)).FullName, name);
            return Reference(field);
        }

        public static void SetField(IntPtr jobject, IntPtr jfieldID, int val) => ((FieldInfo)Resolve(jfieldID)).SetValue(GCHandle.FromIntPtr(jobject).Target, val);
    }
}
