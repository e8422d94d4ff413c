using System;
using System.Reflection;

namespace NormeTra.UaBase
{
    /// <summary>
    /// UA specified Security Profiles and recieve function.
    /// </summary>
    public static class SecurityProfiles
    {
        #region Public Fields
        /// <summary>Base security policy Uri</summary>
        public const string BaseUri = "http://opcfoundation.org/UA/SecurityPolicy#";
        /// <summary>The uri for none.</summary>
        public const string None = BaseUri + "None";
        /// <summary>The uri for basic 128 rsa 15.</summary>
        public const string Basic128Rsa15 = BaseUri + "Basic128Rsa15";
        /// <summary>The uri for basic 256.</summary>
        public const string Basic256 = BaseUri + "Basic256";
        /// <summary>The uri for https.</summary>
        public const string Https = BaseUri + "Https";
        /// <summary>The uri for basic 256 SHA256.</summary>
        public const string Basic256Sha256 = BaseUri + "Basic256Sha256";
        /// <summary>The uri for AES 128 SHA256</summary>
        public const string Aes128Sha256RsaOaep = BaseUri + "Aes128_Sha256_RsaOaep";
        /// <summary>The uri for AES 256 SHA256</summary>
        public const string Aes256Sha256RsaPss = BaseUri + "Aes256_Sha256_RsaPss";
        /// <summary>The uri for pubsub Aes 256</summary>
        public const string PubSubAes256Ctr = BaseUri + "PubSub-Aes256-CTR";
        /// <summary>The uri for pubsub Aes 128</summary>
        public const string PubSubAes128Ctr = BaseUri + "PubSub-Aes128-CTR";
        #endregion
        #region Public Methods
        /// <summary>
        /// Finds the Uri to the policy name.
        /// </summary>
        /// <param name="displayName">Name of the security policy.</param>
        /// <returns>Uri of the matching Security policy.</returns>
        public static string GetUri(string displayName)
        {
            // Lookup is by exact field name, so it also matches BaseUri and returns the bare
            // prefix.
            FieldInfo[] fields = typeof(SecurityProfiles).GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (FieldInfo field in fields)
            {
                // The comparison is case-sensitive; an unknown name yields null.
                if (field.Name == displayName)
                {
                    return (string)field.GetValue(typeof(SecurityProfiles));
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the name of the security policy matching the policy URI.
        /// </summary>
        /// <param name="policyUri">Uri of the policy</param>
        /// <returns>Returns The Name of the Uri as string if a security profile can be found, null otherwise.</returns>
        public static string GetDisplayName(string policyUri)
        {
            var fields = typeof(SecurityProfiles).GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (var field in fields)
            {
                // BaseUri is a field too, but no policy URI equals it unless the prefix itself is
                // passed in.
                if (policyUri == (string)field.GetValue(typeof(SecurityProfiles)))
                {
                    return field.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Get an array with all security profile names.
        /// </summary>
        /// <returns>string array with Security Profiles.</returns>
        public static string[] GetDisplayNames()
        {
            // The result includes BaseUri alongside the policy names, since every public static
            // field is listed.
            var fields = typeof(SecurityProfiles).GetFields(BindingFlags.Public | BindingFlags.Static);
            int ii = 0;
            var results = new string[fields.Length];

            foreach (var fi in fields)
            {
                results[ii++] = fi.Name;
            }

            return results;
        }

        /// <summary>
        /// Check if the policy is a rsa security policy.
        /// </summary>
        /// <param name="policy">Policy to check.</param>
        /// <returns>True if rsa policy.</returns>
        internal static bool IsRsaSecurityPolicy(string policy)
        {
            // Only these RSA-based policies can produce an EncryptedSecret; None, Https and the
            // PubSub policies are refused.
            if (policy == Basic128Rsa15 ||
                policy == Basic256 ||
                policy == Basic256Sha256 ||
                policy == Aes128Sha256RsaOaep ||
                policy == Aes256Sha256RsaPss)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
