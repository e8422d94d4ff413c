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
        /// This method has to be called explicitly, and will set up an event handler
        /// that handles assembly resolving in the current domain.
        /// </remarks>
        internal static void Run()
        {
            // Every call adds the handler again, so calling Run more than once runs the resolver
            // several times per failed load.
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyLoader.CurrentDomain_AssemblyResolve;
        }
    }
}
