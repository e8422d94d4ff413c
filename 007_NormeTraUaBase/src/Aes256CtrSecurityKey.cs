using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The key and nonce for Aes256-CTR encryption within the given time window.
    /// </summary>
    public class Aes256CtrSecurityKey : AesCtrSecurityKey
    {
        /// <summary>
        /// Url of the securityPolicy.
        /// </summary>
        public override string SecurityPolicyUri => "http://opcfoundation.org/UA/SecurityPolicy#PubSub-Aes256-CTR";

        /// <summary>
        /// The signature length for security policy Aes256-CTR.
        /// </summary>
        public override int SignatureLength => 32;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public Aes256CtrSecurityKey(uint securityTokenId, DateTime validFrom, DateTime validTo, DateTime? unplannedKeyExchangeDate, byte[] key) : base(securityTokenId, validFrom, validTo, unplannedKeyExchangeDate, key, 32, 32)
        {
        }
    }
}
