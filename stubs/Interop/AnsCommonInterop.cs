// Stand-in for the interop runtime's object helpers: makes interop objects and turns the
// pointers that the host hands out back into the objects they stand for.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmedex.JIDL.Runtime.InteropServices
{
    public static class AnsCommonInterop
    {
        // A new object of T; for an interface, of the one class in T's assembly that implements it.
        public static T CreateComObject<T>() where T : class
        {
            var type = typeof(T);
            if (type.IsInterface)
            {
                type = type.Assembly.GetTypes().Single(t => t.IsClass && !t.IsAbstract && type.IsAssignableFrom(t));
            }

            return (T)Activator.CreateInstance(type);
        }

        // The pointer is a GCHandle made with GCHandle.ToIntPtr(GCHandle.Alloc(obj)).
        public static T GetComObject<T>(IntPtr pointer) where T : class
        {
            if (pointer == IntPtr.Zero)
            {
                throw new ArgumentException("The pointer is null.", nameof(pointer));
            }

            return (T)GCHandle.FromIntPtr(pointer).Target;
        }
    }
}
