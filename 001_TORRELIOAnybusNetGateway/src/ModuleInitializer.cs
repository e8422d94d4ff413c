using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides a method for attaching an assembly loader to the current domain.
    /// </summary>
    static class ModuleInitializer
    {
        /// <summary>
        /// Runs the module initializer code.
        /// </summary>
        /// <remarks>
        /// The runtime calls this method when the module is loaded. It sets up an event handler
        /// that handles assembly resolving in the current domain.
        /// </remarks>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Run()
        {
            // Every call adds the handler again, so calling Run more than once runs the resolver
            // several times per failed load.
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyLoader.CurrentDomain_AssemblyResolve;
        }
    }
}
