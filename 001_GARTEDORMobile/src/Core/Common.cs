/*
 * Captures once, in the static constructor, the assembly returned by calling
 * Assembly.GetCallingAssembly through reflection, exposing it as CurrentAssembly.
 */
using System.Reflection;

namespace GARTEDOR.Mobile.Core
{
    public static class Common
    {
        public static Assembly CurrentAssembly { get; private set; }

        static Common()
        {
            CurrentAssembly = typeof(Assembly)
                .GetTypeInfo()
                .GetDeclaredMethod("GetCallingAssembly")
                .Invoke(null, new object[] { }) as Assembly;
        }
    }
}
