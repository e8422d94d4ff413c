/*
 * Specializes Remote with the fixed object id 0x04, and lets callers create instances only through
 * NewInstance.
 */
using System;
using JetBrains.Annotations;
using postit.abcc;
using postit.remote;

namespace postit.networkconfig
{
    public class NetworkConfiguration : Remote
    {
        public static readonly byte OBJECT_ID = 0x04;

        private NetworkConfiguration([NotNull] Abcc abcc)
            : base(OBJECT_ID, abcc)
        {
        }

        /// <summary>
        /// Rejects a null abcc before the private constructor passes it to the Remote base
        /// constructor.
        /// </summary>
        [NotNull]
        public static NetworkConfiguration NewInstance([NotNull] Abcc abcc)
        {
            #region Code Contracts

            if (abcc == null) throw new ArgumentNullException("abcc", "abcc != null");

            #endregion

            return new NetworkConfiguration(abcc);
        }
    }
}
