/*
 * Builds named load contexts that resolve managed and native dependencies for one component
 * assembly, usually found under bin/<component>/<x64 or x86> beside the application. Each instance
 * also subscribes to the default context's resolving events, so assemblies the default context
 * cannot find are looked up through this instance's resolver. Those subscriptions are removed when
 * the context raises Unloading. When the resolver has no path, Load defers to the base context and
 * LoadUnmanagedDll reports no library. The static Unload method unloads every live context with a
 * given name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace AlriRa.Runtime.Loader
{
    public sealed class AssemblyLoader : AssemblyLoadContext
    {
        public static string Platform { get; } = Environment.Is64BitProcess ? "x64" : "x86";

        public static string Binaries { get; } = Path.Combine(AppContext.BaseDirectory, "bin");

        private readonly AssemblyDependencyResolver resolver;

        public AssemblyLoader(string name, string componentAssemblyPath, bool isCollectible = false) : base(name, isCollectible)
        {
            resolver = new AssemblyDependencyResolver(componentAssemblyPath);
            Unloading += AssemblyLoader_Unloading;

            #region Resolving Default AssemblyLoadContext Dependencies

            // From here on, the default context's failed lookups are routed to this instance's
            // Load and LoadUnmanagedDll.
            Default.Resolving += Default_Resolving;
            Default.ResolvingUnmanagedDll += Default_ResolvingUnmanagedDll;

            #endregion
        }

        protected override Assembly Load(AssemblyName assemblyName)
        {
            string assemblyPath = resolver.ResolveAssemblyToPath(assemblyName);
            if (assemblyPath == null)
            {
                return base.Load(assemblyName);
            }
            else
            {
                return LoadFromAssemblyPath(assemblyPath);
            }
        }

        protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
        {
            string dllPath = resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
            if (dllPath == null)
            {
                // Returning zero tells the runtime this context did not load the library, so its
                // normal probing continues.
                return 0;
            }
            else
            {
                return LoadUnmanagedDllFromPath(dllPath);
            }
        }

        private void AssemblyLoader_Unloading(AssemblyLoadContext context)
        {
            // Removing these handlers undoes the constructor's subscriptions, so the default
            // context stops routing lookups to an unloading context.
            Unloading -= AssemblyLoader_Unloading;

            #region Unresolving Default AssemblyLoadContext Dependencies

            Default.Resolving -= Default_Resolving;
            Default.ResolvingUnmanagedDll -= Default_ResolvingUnmanagedDll;

            #endregion
        }

        private Assembly Default_Resolving(AssemblyLoadContext context, AssemblyName assemblyName)
        {
            return Load(assemblyName);
        }


        private IntPtr Default_ResolvingUnmanagedDll(Assembly assembly, string unmanagedDllName)
        {
            return LoadUnmanagedDll(unmanagedDllName);
        }

        public static string GetComponentDirectory(string component) => Path.Combine(Binaries, component, Platform);

        /// <summary>
        /// Example: component "Foo" and assembly "Foo.dll" in a 64-bit process give
        /// &lt;base&gt;/bin/Foo/x64/Foo.dll, whose dependency manifest the resolver reads.
        /// </summary>
        public static AssemblyLoader Create(string name, string component, string assemblyName, bool isCollectible = false) => new AssemblyLoader(name, Path.Combine(Binaries, component, Platform, assemblyName), isCollectible);

        public static AssemblyLoader Create(string name, string componentAssemblyPath, bool isCollectible = false) => new AssemblyLoader(name, componentAssemblyPath, isCollectible);

        /// <summary>
        /// Matching is by name only, so every context with that name is unloaded; Unload throws for
        /// a context created as non-collectible.
        /// </summary>
        public static void Unload(string name)
        {
            foreach (AssemblyLoadContext assemblyLoadContext in All)
            {
                if (assemblyLoadContext.Name == name)
                {
                    assemblyLoadContext.Unload();
                }
            }
        }
    }
}
