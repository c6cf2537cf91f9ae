using System;
using System.IO;
using System.Reflection;

namespace Rain.Live
{
    /// <summary>
    /// Loads the vendor SDK wrapper assembly (Rain.LiveSDK.dll) beside Rain.Live.dll, once.
    /// </summary>
    internal static class RainLiveUtils
    {
        private const string ASSEMBLYFILE = "Rain.LiveSDK.dll";
        private static readonly object _lock = new object();
        private static bool _loaded;
        private static Assembly _reflectedAssembly;

        /// <summary>
        /// The SDK wrapper assembly; null when the file is absent or won't load.
        /// </summary>
        internal static Assembly ReflectedAssembly
        {
            get
            {
                // The lock makes the first load happen once when several threads read at the same
                // time.
                lock (_lock)
                {
                    // _loaded is set before the attempt, so an absent file or failed load is never
                    // retried. Every later read returns null for the life of the process.
                    if (!_loaded)
                    {
                        _loaded = true;
                        try
                        {
                            // CodeBase, not Location: a host may run a shadow copy of Rain.Live.dll
                            string dir = Path.GetDirectoryName(new Uri(typeof(RainLiveUtils).Assembly.CodeBase).LocalPath);
                            string file = Path.Combine(dir, ASSEMBLYFILE);
                            // An absent file is not an error; ReflectedAssembly then stays null.
                            if (File.Exists(file))
                            {
                                _reflectedAssembly = Assembly.LoadFrom(file);
                            }
                        }
                        catch
                        {
                            _reflectedAssembly = null;
                        }
                    }
                    return _reflectedAssembly;
                }
            }
        }

        /// <summary>
        /// The SDK wrapper assembly's type of that full name, or null.
        /// </summary>
        internal static Type GetReflectedType(string name)
        {
            Assembly assembly = ReflectedAssembly;
            // Assembly.GetType returns null rather than throwing when no type has that name.
            return assembly == null ? null : assembly.GetType(name);
        }
    }
}
