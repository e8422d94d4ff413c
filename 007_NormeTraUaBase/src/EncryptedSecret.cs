using System;
using System.Linq;
using NormeTra.Security;
using NormeTra.Encoding;
using NormeTra.Utils;

namespace NormeTra.UaBase
{
    /// <summary>
    /// UA specified class EncryptedSecret to encrypt sensitive data, such as passwords. 
    /// </summary>
    public class EncryptedSecret
    {
        #region Public Members
        /// <summary>
        /// Nodeid of the EncryptedSecret object.
        /// </summary>
        public NodeId TypeId { get; private set; }

        /// <summary>
        /// SecurityPolicyUri of the security policy used to encrypt.
        /// </summary>
        public string SecurityPolicyUri { get; set; }

        /// <summary>
        /// A sha1 hash of the certificate used to encrypt the data
        /// </summary>
        public byte[] CertificateHash { get; private set; }

        /// <summary>
        /// The length of the next data segment in byte that contains 
        /// an EncryptedData instance encoded by the Specified AsymmetricEncryptionAlgorithm.
        /// </summary>
        public ushort KeyDataLength { get; private set; }
        
        /// <summary>
        /// The date and time SigningTime  contains the date and time the certificate 
        /// owning the signing key was signed, expressed as Coordinated Universal Time
        /// (UTC). This value  is optional, unspecified if missing. A SigningTime 
        /// that specifies a future time using a value of UTC is valid. The minimum value
        /// is 0:00:00 January 1, 1601 in UTC.
        /// </summary>
        public DateTime SigningTime { get; set; }

        /// <summary>
        /// Nonce of the Encryptedsecret object.
        /// </summary>
        public byte[] Nonce { get; set; }

        /// <summary>
        /// Secret of the secretEncryptedsecret object.
        /// </summary>
        public byte[] Secret { get; set; }
        #endregion
        #region Fields
        /// <summary>
        /// Single byte that from c# send as 0x01.
        /// </summary>
        public readonly byte EncodingMask = 0x01;
        #endregion
        #region Ctor
        /// <summary>
        /// Creates an EncryptedSecret object.
        /// </summary>
        public EncryptedSecret()
        {
        }
        #endregion
        #region Encryption
        /// <summary>
        /// Encrypt the secret and certificate data
        /// </summary>
        /// <param name="securityProvider">SecurityProvider encrypt object.</param>
        /// <param name="certificate">Certificate to encrypt the secret</param>
        /// <param name="context">Encode/Decode context.</param>
        /// <returns>EncryptedSecret Data as Serialized byte array.</returns>
        public byte[] Encrypt(ISecurityProvider securityProvider, ICertificate certificate, MessageContext context = null)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> EncryptedSecretFormat.Encrypt");
            }

            try
            {
                // validate input.
                if (this.Secret == null)
                {
                    throw new ArgumentNullException("Secret");
                }

                if (string.IsNullOrEmpty(this.SecurityPolicyUri))
                {
                    throw new ArgumentNullException("SecurityPolicyUri");
                }

                if (securityProvider == null)
                {
                    throw new ArgumentNullException("SecurityProvider");
                }

                if (certificate == null)
                {
                    throw new ArgumentNullException("Certificate");
                }

                // check that the policy is supported.
                if (!securityProvider.IsSupportedPolicy(this.SecurityPolicyUri))
                {
                    throw new Exception(this.SecurityPolicyUri + " is not supported by the SecurityProvider.");
                }

                if (!SecurityProfiles.IsRsaSecurityPolicy(this.SecurityPolicyUri))
                {
                    throw new Exception(this.SecurityPolicyUri + " is not supported by EncryptedSecret format.");
                }

                this.TypeId = DataTypeIds.RsaEncryptedSecret;

                // initialize crypto provider.
                using (ICryptoProvider cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings{SecurityProfileUri = this.SecurityPolicyUri}))
                {
                    // generate nonce.
                    if (this.Nonce == null)
                    {
                        // A missing nonce is filled with random bytes of the policy's secure
                        // channel nonce length; a supplied nonce must match that length exactly.
                        int length = cryptoProvider.SecureChannelNonceLength;
                        byte[] bytes = new byte[length];
                        cryptoProvider.GetRandomBytes(bytes, 0, length);
                        this.Nonce = bytes;
                    }

                    if (this.Nonce.Length != cryptoProvider.SecureChannelNonceLength)
                    {
                        throw new Exception("Provided nonce length invalid.");
                    }

                    // check certificate.
                    if (!cryptoProvider.IsCertificateAllowed(certificate))
                    {
                        throw new Exception("The configured security policy is not compatible with the used certificate.");
                    }

                    
                    // initialize certificate hash.
                    this.CertificateHash = certificate.InternalCertificate.GetCertHash();

                    // create context.
                    context = context ?? new MessageContext();

                    // An unset SigningTime is treated as absent and replaced by the current UTC
                    // time.
                    if (this.SigningTime == DateTime.MinValue)
                    {
                        this.SigningTime = DateTime.UtcNow;
                    }

                    // generate keys.
                    GetKeys(cryptoProvider, out byte[] signingKey, out byte[] encryptingKey, out byte[] initializationVector);
                    // Produces the complete layout with placeholders; the segments returned point
                    // into the same buffer, so nothing may be reallocated before the three crypto
                    // steps below.
                    SerializeBuffer(
                        context, 
                        cryptoProvider, 
                        certificate, 
                        signingKey, 
                        encryptingKey, 
                        initializationVector, 
                        out byte[] buffer, 
                        out ArraySegment<byte> keyDataSegment, 
                        out ArraySegment<byte> encryptedKeyDataSegment, 
                        out ArraySegment<byte> payloadSegment, 
                        out ArraySegment<byte> signatureSegment);
                    // Order matters: keys are encrypted first, then the payload, and the signature
                    // is computed last over the header and both ciphertexts.
                    EncryptKeydata(cryptoProvider, certificate, keyDataSegment, encryptedKeyDataSegment);
                    EncryptPayload(cryptoProvider, payloadSegment, payloadSegment, encryptingKey, initializationVector);
                    Sign(buffer, cryptoProvider, signingKey, signatureSegment);

                    return buffer;
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= EncryptedSecretFormat.Encrypt");
                }
            }
        }

        /// <summary>
        /// Serializes the secret into a buffer.
        /// </summary>
        /// <param name="messageContext">MessageContext.</param>
        /// <param name="cryptoProvider">Crypto provider.</param>
        /// <param name="certificate">Encrypting certificate.</param>
        /// <param name="signingKey">Signing key of the encrypting secure channel session.</param>
        /// <param name="encryptingKey">Encrypting key of the encrypting secure channel session.</param>
        /// <param name="initializationVector">Initialization vector of the encrypting secure channel session.</param>
        /// <param name="buffer">Buffer to encrypt.</param>
        /// <param name="keyDataSegment">Segment of the keydata.</param>
        /// <param name="encryptedKeyDataSegment">Encrypted segment of the keydata.</param>
        /// <param name="payloadSegment">Segment of the payload.</param>
        /// <param name="signatureSegment">Segment of the signature.</param>
        internal void SerializeBuffer(
            MessageContext messageContext,
            ICryptoProvider cryptoProvider,
            ICertificate certificate,
            byte[] signingKey,
            byte[] encryptingKey,
            byte[] initializationVector,
            out byte[] buffer,
            out ArraySegment<byte> keyDataSegment,
            out ArraySegment<byte> encryptedKeyDataSegment,
            out ArraySegment<byte> payloadSegment,
            out ArraySegment<byte> signatureSegment)
        {
            // create buffer.
            using (BinaryEncoder encoder = new BinaryEncoder(messageContext))
            {
                // write header.
                encoder.WriteNodeId("TypeId", this.TypeId);
                encoder.WriteByte("EncodingMask", this.EncodingMask);
                int lengthPosition = encoder.Position;
                encoder.WriteUInt32("Length", 0);
                encoder.WriteString("SecurityPolicyUri", this.SecurityPolicyUri);
                encoder.WriteByteString("Certificate", this.CertificateHash);
                encoder.WriteDateTime("SigningTime", this.SigningTime);

                int keyLengthPosition = encoder.Position;
                encoder.WriteUInt16("KeyDataLength", 0);
                int keyStart = encoder.Position;

                // write encrypting keys and initialization vector.
                encoder.WriteByteString("SigningKey", signingKey);
                encoder.WriteByteString("EncryptingKey", encryptingKey);
                encoder.WriteByteString("InitializationVector", initializationVector);

                int keyLength = encoder.Position - keyStart;
                int encKeyLength = cryptoProvider.GetAsymmetricEncryptedDataSize(certificate, keyLength);
                // The stream is grown to hold the asymmetric ciphertext, which is larger than the
                // plain key block, so later writes start past the encrypted key region.
                encoder.BaseStream.SetLength(encoder.Position + (encKeyLength - keyLength));

                int encKeyPayloadOffset = encoder.Position;
                int encKeyEnd = keyStart + encKeyLength;

                // Skipping to the end of the encrypted key region leaves room that the asymmetric
                // encryption overwrites in place, starting at keyStart.
                encoder.Position = encKeyEnd;
                // write nonce and secret
                encoder.WriteByteArray("Nonce", Nonce);
                encoder.WriteByteArray("Secret", Secret);

                // write up to two paddings bytes of the signature size.
                // Note the specs are wrong here. The UA .NET stack is the default implementation.
                ushort paddingSize = (ushort)cryptoProvider.GetSymmetricPadding(encoder.Position - encKeyEnd + 2);

                if (paddingSize > 0)
                {
                    // Each padding byte carries the padding count, which DeserializePayload checks
                    // byte by byte; the cast relies on the padding never exceeding 255.
                    byte paddingSizebyte = (byte)paddingSize;
                    for (int ii = 0; ii < paddingSize; ii++)
                    {
                        encoder.WriteByte(null, paddingSizebyte);
                    }
                }

                encoder.WriteUInt16("PayloadPaddingSize", paddingSize);

                int encPayloadStart = encoder.Position;
                // Space for the symmetric signature is reserved at the end without being written;
                // Sign fills it once the rest of the buffer is final.
                encoder.BaseStream.SetLength(encPayloadStart + cryptoProvider.GetSymmetricSignatureSize());

                // KeyDataLength is back-patched with the encrypted size, not the plain key size,
                // because the receiver uses it to locate the payload.
                encoder.Position = keyLengthPosition;
                encoder.WriteUInt16("KeyDataLength", (ushort)(encKeyEnd - keyStart));

                // Length counts every byte after the 4-byte Length field itself, including the
                // reserved signature; for a 300-byte buffer with Length at offset 5 it is 300 - 9
                // = 291.
                encoder.Position = lengthPosition;
                encoder.WriteUInt32("Length", (uint)(encoder.BaseStream.Length - (lengthPosition + 4)));

                buffer = encoder.CloseAndReturnBuffer();

                encryptedKeyDataSegment = new ArraySegment<byte>(buffer, keyStart, encKeyEnd - keyStart);
                // The plain key block and its encrypted form share the same start, so encrypting
                // overwrites the plain keys in the buffer.
                keyDataSegment = new ArraySegment<byte>(buffer, keyStart, encKeyPayloadOffset - keyStart);
                // The payload segment covers nonce, secret, padding and the padding-size field,
                // and is encrypted in place.
                payloadSegment = new ArraySegment<byte>(buffer, encKeyEnd, encPayloadStart - encKeyEnd); // to be encrypted
                // The signature segment is the reserved tail; Sign covers every byte before it.
                signatureSegment = new ArraySegment<byte>(buffer, encPayloadStart, buffer.Length - encPayloadStart); // to be signed
            }
        }

        /// <summary>
        /// Encrypt the User identity payload with the issued secure channel session keys.
        /// </summary>
        /// <param name="cryptoProvider">Settings of the provider should match the security policy used in the apporpriate channel.</param>
        /// <param name="decryptedPayloadSegment">The decrypted payload with user identity data.</param>
        /// <param name="encryptedPayloadSegment">The encrypted payload segment.</param>
        /// <param name="encryptingKey">Encrypting key.</param>
        /// <param name="initializationVector">Initialization vector.</param>
        internal static void EncryptPayload(ICryptoProvider cryptoProvider, ArraySegment<byte> decryptedPayloadSegment, ArraySegment<byte> encryptedPayloadSegment,
            byte[] encryptingKey, byte[] initializationVector)
        {
            try
            {
                cryptoProvider.SymmetricEncrypt(encryptingKey, initializationVector, decryptedPayloadSegment, encryptedPayloadSegment);
            }
            catch (Exception e)
            {
                // Wraps any provider failure so callers see one message while the original stays
                // as inner exception.
                throw new Exception("Encrypt secret failed.", e);
            }
        }

        /// <summary>
        /// Encrypt the key block using the servers public key.
        /// </summary>
        /// <param name="cryptoProvider">Settings of the provider should match the security policy used in the secret.</param>
        /// <param name="certificate">Certificate to use.</param>
        /// <param name="keyDataSegment">Keydata with offending data. (remaining byte are set to zero, for padding)</param>
        /// <param name="encryptedKeyDataSegment">Encrypted keys data.</param>
        internal static void EncryptKeydata(
            ICryptoProvider cryptoProvider,
            ICertificate certificate,
            ArraySegment<byte> keyDataSegment,
            ArraySegment<byte> encryptedKeyDataSegment)
        {
            try
            {
                // The key segment is shorter than the encrypted key segment; the provider writes
                // the ciphertext over the full reserved region.
                cryptoProvider.AsymmetricEncrypt(certificate, keyDataSegment, encryptedKeyDataSegment);
            }
            catch (Exception e)
            {
                throw new Exception("Encrypt keys failed.", e);
            }
        }
        #endregion
        #region Decryption
        /// <summary>
        /// Decrypts the secret.
        /// </summary>
        /// <param name="encryptedBytes">byte representation of the encrypted secret.</param>
        /// <param name="securityProvider">Security Provider to use.</param>
        /// <param name="certificate">Certificate to decrypt the secret</param>
        /// <param name="context">Context for decoding/encoding.</param>
        /// <param name="decryptedSecret">Returns the decrypted and deserialized data.</param>
        /// <returns></returns>
        public static bool TryDecrypt(
            byte[] encryptedBytes,
            ISecurityProvider securityProvider,
            ICertificate certificate,
            MessageContext context,
            out EncryptedSecret decryptedSecret)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> EncryptedSecretFormat.TryDecrypt");
            }

            try
            {
                // create context.
                context = context ?? new MessageContext();

                // deserialize header.
                int headerLength;
                // A false return means the bytes are not an RSA secret or could not be parsed;
                // rejected formats throw instead.
                if (!TryDeserializeHeader(encryptedBytes, context, out headerLength, out decryptedSecret))
                {
                    return false;
                }

                // From here on every failure, including a hash mismatch or bad signature, becomes
                // a StatusException with BadIdentityTokenInvalid rather than a false return.
                try
                {
                    // verify thumbprint.
                    byte[] certificateThumbprint = certificate.InternalCertificate.GetCertHash();

                    // throw exception on invalid certificate thumbprint.
                    if (!decryptedSecret.CertificateHash.SequenceEqual(certificateThumbprint))
                    {
                        throw new Exception("CertificateHash does not match decrypting certificate");
                    }

                    // initialize crypto provider.
                    using (ICryptoProvider cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings
                    { SecurityProfileUri = decryptedSecret.SecurityPolicyUri }))
                    {
                        // extract the different parts from buffer.
                        SplitBuffer(encryptedBytes, headerLength, decryptedSecret, cryptoProvider,
                            out ArraySegment<byte> encryptedKeyDataSegment,
                            out ArraySegment<byte> payloadSegment,
                            out ArraySegment<byte> signatureSegment);

                        // decrypt the keys.
                        DecryptKeydata(cryptoProvider, certificate, encryptedKeyDataSegment, out ArraySegment<byte> keyDataSegment);

                        // extract the encoding keys.
                        DeserializeKeyData(context, keyDataSegment, out byte[] signingKey, out byte[] encryptingKey,
                            out byte[] initializationVector);

                        // verify the signature.
                        if (!VerifySigning(encryptedBytes, cryptoProvider, signingKey, signatureSegment))
                        {
                            throw new Exception("Verify Signature failed");
                        }

                        // decrypt the payload.
                        DecryptPayload(cryptoProvider, payloadSegment, encryptingKey, initializationVector, out ArraySegment<byte> decryptedPayloadSegment);

                        // extract the data.
                        DeserializePayload(cryptoProvider, context, decryptedSecret, decryptedPayloadSegment);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "Decrypt secret failed!");
                    }
                    // for internal use only.
                    throw new StatusException(StatusCodes.BadIdentityTokenInvalid, e.Message);
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= EncryptedSecretFormat.TryDecrypt");
                }
            }
        }

        /// <summary>
        /// Extracts the non encrypted part of the secret.
        /// </summary>
        /// <param name="encryptedBytes">Encrypted data bytes.</param>
        /// <param name="context">Context for encoding/decoding</param>
        /// <param name="headerLength">Returns the extracted header length.</param>
        /// <param name="decryptedSecret">Returns the decrypted secret.</param>
        internal static bool TryDeserializeHeader(byte[] encryptedBytes, MessageContext context, out int headerLength, out EncryptedSecret decryptedSecret)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> EncryptedSecretFormat.TryDeserializeHeader");
            }

            try
            {
                headerLength = 0;
                decryptedSecret = null;

                // check if buffer exists.
                if (encryptedBytes == null || encryptedBytes.Length == 0)
                {
                    return false;
                }

                try
                {
                    using (BinaryDecoder decoder = new BinaryDecoder(encryptedBytes, context))
                    {
                        // find the type id.
                        NodeId typeId = decoder.ReadNodeId("TypeId");

                        // check if secret is an elliptic encrypted secret.
                        if (typeId == DataTypeIds.EccEncryptedSecret)
                            throw new StatusException(StatusCodes.BadIdentityTokenRejected, "Secret Type not supported."); // for internal use only.
                        // not an rsa encrypted secret
                        if (typeId != DataTypeIds.RsaEncryptedSecret)
                        {
                            return false;
                        }
                        // check the encoding mask
                        if (decoder.ReadByte("EncodingMask") != (byte)0x01)
                            throw new StatusException(StatusCodes.BadIdentityTokenRejected, "Wrong EncodingMask.");// for internal use only.
                        // validate length.
                        if (decoder.ReadUInt32("Length") != (encryptedBytes.Length - decoder.Position))
                        {
                            throw new StatusException(StatusCodes.BadIdentityTokenRejected, "Invalid length."); // for internal use only.
                        }

                        // deserialize header.
                        decryptedSecret = new EncryptedSecret
                        {
                            TypeId = typeId,
                            SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri"),
                            CertificateHash = decoder.ReadByteString("Certificate"),
                            SigningTime = decoder.ReadDateTime("SigningTime"),
                            KeyDataLength = decoder.ReadUInt16("KeyDataLength")
                        };

                        headerLength = decoder.Position;

                        return true;
                    }
                }
                catch (StatusException e)
                {
                    // Only rejections are rethrown; other status errors and any decoding exception
                    // just mean the header could not be read.
                    if (e.StatusCode == StatusCodes.BadIdentityTokenRejected)
                    {
                        if (TraceBase<TraceStackModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceStackModuleInfo>.Error(e, "Decode header failed!");
                        }
                        throw;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= EncryptedSecretFormat.TryDeserializeHeader");
                }
            }
        }

        /// <summary>
        /// Splits the buffer into the different bodies where the encryptedBytes should match
        /// </summary>
        /// <param name="buffer">Buffer with encoded data</param>
        /// <param name="headerLength">Length of the header.</param>
        /// <param name="decryptedSecret">Decrypted Body object.</param>
        /// <param name="cryptoProvider">Crypt provider for calculation settings</param>
        /// <param name="encryptedKeyDataSegment">Body of the encrypted keydata</param>
        /// <param name="payloadSegment">Body of the payload data</param>
        /// <param name="signatureSegment">Body of the signature data</param>
        internal static void SplitBuffer(
            byte[] buffer,
            int headerLength,
            EncryptedSecret decryptedSecret,
            ICryptoProvider cryptoProvider,
            out ArraySegment<byte> encryptedKeyDataSegment,
            out ArraySegment<byte> payloadSegment,
            out ArraySegment<byte> signatureSegment)
        {
            encryptedKeyDataSegment = new ArraySegment<byte>(buffer, headerLength, decryptedSecret.KeyDataLength);
            int signatureSize = cryptoProvider.GetSymmetricSignatureSize();
            // The payload is everything between the encrypted keys and the trailing signature, so
            // its size follows from the total length.
            payloadSegment = new ArraySegment<byte>(
                buffer,
                headerLength + decryptedSecret.KeyDataLength,
                buffer.Length - (headerLength + decryptedSecret.KeyDataLength + signatureSize)); // encrypted payload
            signatureSegment = new ArraySegment<byte>(
                buffer,
                headerLength + decryptedSecret.KeyDataLength + payloadSegment.Count,
                signatureSize);
        }

        /// <summary>
        /// Decrypt the key block using servers private key.
        /// </summary>
        /// <param name="cryptoProvider">Crypto provider with all relevant setting for computation</param>
        /// <param name="certificate">Servers certificate.</param>
        /// <param name="encryptedKeyDataSegment">Encrypted keydata</param>
        /// <param name="keyDataSegment">Decrypted key data.</param>
        internal static void DecryptKeydata(
            ICryptoProvider cryptoProvider,
            ICertificate certificate,
            ArraySegment<byte> encryptedKeyDataSegment,
            out ArraySegment<byte> keyDataSegment)
        {
            try
            {
                // determine the key buffer size.
                int keyBufferSize = 0;
                // Each key is encoded as a byte string with a 4-byte length prefix, hence the
                // extra 4 bytes per key.
                keyBufferSize += cryptoProvider.SymmetricSigningKeySize + 4;
                keyBufferSize += cryptoProvider.SymmetricEncryptingKeySize + 4;
                keyBufferSize += cryptoProvider.SymmetricInitializationVectorSize + 4;

                // allocate the keydata segment.
                keyDataSegment = new ArraySegment<byte>(new byte[keyBufferSize]);

                cryptoProvider.AsymmetricDecrypt(certificate, encryptedKeyDataSegment, keyDataSegment);
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Decrypt keys failed.");
                }
                throw new Exception("Decrypt keys failed.", e);
            }
        }

        /// <summary>
        /// Deserialize KeyData
        /// </summary>
        /// <param name="messageContext">Message context.</param>
        /// <param name="keyDataSegment">Encoded KeyData</param>
        /// <param name="signingKey">Decoded Signing key</param>
        /// <param name="encryptingKey">Decoded encryption key</param>
        /// <param name="initializationVector">Decoded initialization vector key</param>
        internal static void DeserializeKeyData(
            MessageContext messageContext,
            ArraySegment<byte> keyDataSegment,
            out byte[] signingKey,
            out byte[] encryptingKey,
            out byte[] initializationVector)
        {
            try
            {
                using (BinaryDecoder decoder = new BinaryDecoder(keyDataSegment, messageContext))
                {
                    signingKey = decoder.ReadByteString("SigningKey");
                    encryptingKey = decoder.ReadByteString("EncryptingKey");
                    initializationVector = decoder.ReadByteString("InitializationVector");

                    // The decoded keys must consume the whole key buffer exactly; leftover or
                    // missing bytes mean the key block is malformed.
                    if (decoder.Position != keyDataSegment.Count)
                    {
                        throw new StatusException(StatusCodes.BadIdentityTokenInvalid);
                    }
                }
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Deserialize keys failed.");
                }
                throw new Exception("Deserialize keys failed.", e);
            }
        }

        /// <summary>
        /// Decrypt the payload.
        /// </summary>
        /// <param name="cryptoProvider">Crypto provider to use.</param>
        /// <param name="encryptedPayloadSegment">The encrypted user identity payload bytes.</param>
        /// <param name="encryptingKey">Encrypting key of the channel.</param>
        /// <param name="initializationVector">Initialization vector of the channel.</param>
        /// <param name="decryptedPayloadSegment">The decrypted userIdentity payload bytes.</param>
        internal static void DecryptPayload(
            ICryptoProvider cryptoProvider,
            ArraySegment<byte> encryptedPayloadSegment,
            byte[] encryptingKey,
            byte[] initializationVector,
            out ArraySegment<byte> decryptedPayloadSegment
            )
        {
            try
            {
                // The plaintext buffer is sized from the ciphertext length by the provider, since
                // padding is checked separately afterwards.
                decryptedPayloadSegment = new ArraySegment<byte>(
                    new byte[cryptoProvider.GetSymmetricPlainTextDataSize(encryptedPayloadSegment.Count)]);

                cryptoProvider.SymmetricDecrypt(encryptingKey, initializationVector, encryptedPayloadSegment, decryptedPayloadSegment);
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Decrypt secret failed.");
                }
                throw new Exception("Decrypt secret failed.", e);
            }
        }


        /// <summary>
        /// Deserialize decrypted payload.
        /// </summary>
        /// <param name="cryptoProvider">Crypto provider to use.</param>
        /// <param name="messageContext">Message context to use.</param>
        /// <param name="decryptedSecret">Deserialized secret.</param>
        /// <param name="decryptedPayloadSegment">Encoded decrypted payload.</param>
        internal static void DeserializePayload(
            ICryptoProvider cryptoProvider,
            MessageContext messageContext,
            EncryptedSecret decryptedSecret,
            ArraySegment<byte> decryptedPayloadSegment)
        {
            // deserialize the tokendata.
            using (BinaryDecoder decoder = new BinaryDecoder(decryptedPayloadSegment, messageContext))
            {
                try
                {
                    // extract the nonce and secret.
                    decryptedSecret.Nonce = (byte[])decoder.ReadByteArray("Nonce");
                    decryptedSecret.Secret = (byte[])decoder.ReadByteArray("Secret");

                    // verify the padding.
                    int paddingSize = cryptoProvider.GetSymmetricPadding(decoder.Position + 2);

                    for (int ii = 0; ii < paddingSize; ii++)
                    {
                        // Every padding byte must equal the padding count, mirroring how
                        // SerializeBuffer writes it.
                        if (decoder.ReadByte("Padding") != (byte)paddingSize)
                        {
                            throw new StatusException(StatusCodes.BadIdentityTokenInvalid);
                        }
                    }

                    if (paddingSize != decoder.ReadUInt16("PaddingSize"))
                    {
                        throw new StatusException(StatusCodes.BadIdentityTokenInvalid);
                    }
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "Deserialize secret failed.");
                    }
                    throw new Exception("Deserialize secret failed.", e);
                }
            }
        }

        /// <summary>
        /// Sign the decrypted payload with the signing key of the issurer.
        /// </summary>
        /// <param name="buffer">Buffer to sign.</param>
        /// <param name="cryptoProvider">Crypto provider to use.</param>
        /// <param name="signingKey">Signing key.</param>
        /// <param name="signatureSegment">Receives the encrypted user identity payload.</param>
        internal static void Sign(byte[] buffer, ICryptoProvider cryptoProvider, byte[] signingKey,ArraySegment<byte> signatureSegment)
        {
            // The signed range is the whole buffer up to the signature, which includes header,
            // encrypted keys and encrypted payload.
            cryptoProvider.SymmetricSign(
                signingKey,
                new ArraySegment<byte>(buffer, 0, buffer.Length - signatureSegment.Count), 
                signatureSegment);
        }

        /// <summary>
        /// Verify the signature of the decrypted payload.
        /// </summary>
        /// <param name="buffer">Buffer to sign.</param>
        /// <param name="cryptoProvider">Crypto provider to use.</param>
        /// <param name="signingKey">Signing key.</param>
        /// <param name="signatureSegment">Receives the encrypted user identity payload.</param>
        /// <returns></returns>
        internal static bool VerifySigning(byte[] buffer, ICryptoProvider cryptoProvider, byte[] signingKey, ArraySegment<byte> signatureSegment)
        {
            // Verifies over the same range that Sign covered, so sender and receiver must agree on
            // the signature size.
            return cryptoProvider.SymmetricVerify(
                signingKey,
                new ArraySegment<byte>(buffer, 0, buffer.Length - signatureSegment.Count),
                signatureSegment);
        }
        #endregion
        #region General
        /// <summary>
        /// Generate Client Keys for a secure channel.
        /// </summary>
        /// <param name="cryptoProvider">Crypto provider settings to use.</param>
        /// <param name="SigningKey">Returns the generated signature key</param>
        /// <param name="EncryptingKey">Returns the generated encrypting key</param>
        /// <param name="InitializationVector">Returns the generated initialization vector key</param>
        internal static void GetKeys(ICryptoProvider cryptoProvider,
            out byte[] SigningKey,
            out byte[] EncryptingKey,
            out byte[] InitializationVector)
        {
            int[] keySizes = new int[3];
            SigningKey = null;
            EncryptingKey = null;
            InitializationVector = null;

            if (cryptoProvider == null)
            {
                throw new ArgumentNullException("cryptoProvider");
            }
            keySizes[0] = cryptoProvider.SymmetricSigningKeySize;
            keySizes[1] = cryptoProvider.SymmetricEncryptingKeySize;
            keySizes[2] = cryptoProvider.SymmetricInitializationVectorSize;

            byte[][] secrets;
            try
            {
                // generate encryption keys
                byte[] clientNonce = new byte[cryptoProvider.SecureChannelNonceLength];
                cryptoProvider.GetRandomBytes(clientNonce, 0, clientNonce.Length);
                byte[] serverNonce = new byte[cryptoProvider.SecureChannelNonceLength];
                cryptoProvider.GetRandomBytes(serverNonce, 0, serverNonce.Length);
                // Result order follows keySizes: signing key, encrypting key, then initialization
                // vector.
                secrets = cryptoProvider.DerviveKeys(clientNonce, serverNonce, keySizes);
            }
            catch (Exception e)
            {
                throw new Exception("Generate encryption keys failed.", e);
            }
            SigningKey = secrets[0];
            EncryptingKey = secrets[1];
            InitializationVector = secrets[2];
        }

        /// <summary>
        /// Sets the plain text secret using utf8 encoding 
        /// </summary>
        /// <param name="secret">Secret string to encode.</param>
        public void SetPlainTextSecret(string secret)
        {
            // A null secret leaves the current Secret unchanged rather than clearing it.
            if (secret != null)
            {
                Secret = TypeUtils.UTF8.GetBytes(secret);
            }
        }

        /// <summary>
        /// Gets the plaintext secret decoding using utf8.
        /// </summary>
        /// <returns>The decoded UTF8 secret string.</returns>
        public string GetPlainTextSecret()
        {
            return Secret != null ? TypeUtils.UTF8.GetString(Secret) : null;
        }
        #endregion
    }
}
