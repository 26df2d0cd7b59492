/*
 * Small extension helpers: searching an exception tree for a type, display names for processor
 * architectures, a subclass test that can include the type itself, copying a struct into unmanaged
 * memory, and adding a sequence to any collection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace System
{
    /// <summary>
    /// Never hides these classes from editor completion lists, but the extension methods still
    /// bind.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ExceptionExtensions
    {
        /// <summary>
        /// True when the exception or any exception inside it is a T.
        /// </summary>
        public static bool Has<T>(this Exception exception) where T : Exception
        {
            // Walks the InnerException chain. An AggregateException also has each of its inner
            // exceptions searched recursively, so an aggregate holding an IOException and a
            // TimeoutException answers true for either type.
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (e is T)
                {
                    return true;
                }
                if (e is AggregateException aggregate)
                {
                    foreach (Exception inner in aggregate.InnerExceptions)
                    {
                        if (inner.Has<T>())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ArchitectureExtensions
    {
        public static string ToDisplayName(this Architecture architecture)
        {
            // Any other value falls back to its enum name from ToString.
            return architecture switch
            {
                Architecture.X86 => "x86",
                Architecture.X64 => "x64",
                Architecture.Arm => "ARM",
                Architecture.Arm64 => "ARM64",
                _ => architecture.ToString(),
            };
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TypeExtensions
    {
        /// <summary>
        /// With inclusive true, T itself also counts.
        /// </summary>
        public static bool IsSubclassOf<T>(this Type type, bool inclusive)
        {
            // && binds tighter than ||. Type.IsSubclassOf is false for the type itself, so for
            // Control, IsSubclassOf<Control>(false) is false and IsSubclassOf<Control>(true) is
            // true.
            return type.IsSubclassOf(typeof(T)) || inclusive && type == typeof(T);
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class StructureExtensions
    {
        /// <summary>
        /// Copies the structure into newly allocated global memory; the caller owns the handle.
        /// </summary>
        public static IntPtr ToGlobalPointer<T>(this T structure, bool deleteOld) where T : struct
        {
            // The caller frees this block with Marshal.FreeHGlobal.
            IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
            Marshal.StructureToPtr(structure, pointer, deleteOld);
            return pointer;
        }
    }
}

namespace System.Collections.Generic
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ICollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            // Items are added one at a time in order; if Add throws, the items added before it
            // stay.
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
