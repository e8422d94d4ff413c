using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides a method for resolving assemblies by reading them from the resources of this assembly.
    /// </summary>
    static class AssemblyLoader
    {
        /// <summary>
        /// Assemblies are cached by simple name, so each embedded assembly is loaded only once per
        /// domain. A second load would create a separate assembly whose types do not match the
        /// first.
        /// </summary>
        private static Dictionary<String, Assembly> loadedAssemblies = new Dictionary<string, Assembly>();

        /// <summary>
        /// Reads assembly bytes from resources, and returns a corresponding assembly.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ResolveEventArgs"/> instance containing the event data.</param>
        /// <returns>The requested assembly.</returns>
        internal static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Only the simple name is used, so version, culture and public key token are ignored
            // when matching.
            var assemblyName = new AssemblyName(args.Name).Name;
            // Locked, so two threads resolving the same name load it only once.
            lock (loadedAssemblies)
            {
                if (loadedAssemblies.ContainsKey(assemblyName))
                {
                    return loadedAssemblies[assemblyName];
                }
                // The resource must be named exactly after the simple assembly name plus ".dll".
                using (Stream sourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyName + ".dll"))
                {
                    if (sourceStream == null)
                    {
                        // Returning null lets the runtime keep looking elsewhere or fail the load as
                        // usual.
                        return null;
                    }
                    // Cast to int, so a resource must stay under 2 GB.
                    Assembly assembly = Assembly.Load(new BinaryReader(sourceStream).ReadBytes((int)(sourceStream.Length)));
                    loadedAssemblies[assemblyName] = assembly;
                    return assembly;
                }
            }
        }
    }
}
