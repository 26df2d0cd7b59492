// Stand-in for CefSharp.JavascriptBinding: the repository that holds the .NET objects bound to a page under a name; nothing is ever exposed to script, as there is no engine.
using System.Collections.Generic;

namespace CefSharp.JavascriptBinding
{
    /// <summary>Names and the .NET objects registered under them for one browser.</summary>
    public sealed class JavascriptObjectRepository
    {
        private readonly Dictionary<string, (object Value, bool Flag)> objects = new(StringComparer.Ordinal);

        /// <summary>Binds <paramref name="value"/> under <paramref name="name"/>, replacing an earlier object of that name.</summary>
        public void Register(string name, object value, bool flag)
        {
            ArgumentNullException.ThrowIfNull(name);
            ArgumentNullException.ThrowIfNull(value);
            lock (objects)
            {
                objects[name] = (value, flag);
            }
        }

        /// <summary>Removes the object bound under <paramref name="name"/>; false when none was.</summary>
        public bool UnRegister(string name)
        {
            lock (objects)
            {
                return objects.Remove(name);
            }
        }

        /// <summary>Whether an object is bound under <paramref name="name"/>.</summary>
        public bool IsBound(string name)
        {
            lock (objects)
            {
                return objects.ContainsKey(name);
            }
        }
    }
}
