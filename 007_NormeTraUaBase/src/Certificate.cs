using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Represents a X509 certificate.
    /// </summary>
    public class Certificate : ICertificate, IFormattable
    {
        private readonly X509Certificate2 m_certificate;
        private string m_commonName;
        private bool? m_isSelfSigned;

        /// <summary>
        /// Cache of re-imported certificates keyed by thumbprint, shared by all callers of
        /// LoadPrivateKey and guarded by locking on itself.
        /// </summary>
        private static readonly Dictionary<string, Certificate> s_certificates = new Dictionary<string, Certificate>();
        #region public Properties
        /// <summary>
        /// Common name of certificate subject
        /// </summary>
        public string CommonName
        {
            get
            {
                // The common name is resolved lazily and cached; "(unknown)" is stored first so a
                // subject without a CN yields that text instead of an empty value.
                if (string.IsNullOrEmpty(m_commonName))
                {
                    m_commonName = "(unknown)";
                    if (SecurityUtils.TryGetCommonName(SecurityUtils.ParseDistinguishedName(m_certificate.Subject), out var commonName))
                    {
                        m_commonName = commonName;
                    }
                }
                return m_commonName;
            }
        }
        /// <summary>
        /// Thumbprint of certificate
        /// </summary>
        public string Thumbprint => m_certificate.Thumbprint;

        /// <summary>
        /// Distinguished name of Subject
        /// </summary>
        public string SubjectName => m_certificate.Subject;

        /// <summary>
        /// Distinguished name of certificate issuer
        /// </summary>
        public string IssuerName => m_certificate.Issuer;

        /// <summary>
        /// Subject name parsed X500DistinguishedName
        /// </summary>
        public X500DistinguishedName Subject => m_certificate.SubjectName;

        /// <summary>
        /// Issuer name parsed X500DistinguishedName
        /// </summary>
        public X500DistinguishedName Issuer => m_certificate.IssuerName;

        /// <summary>
        /// The time when the certificate will expire
        /// </summary>
        public DateTime ValidTo => m_certificate.NotAfter;

        /// <summary>
        /// The time when the certificate becomes valid
        /// </summary>
        public DateTime ValidFrom => m_certificate.NotBefore;

        /// <summary>
        /// Size of hash in bits
        /// </summary>
        public ushort HashSize => SecurityUtils.GetHashSize(this);

        /// <summary>
        /// Size of public key in bits
        /// </summary>
        public ushort PublicKeySize => SecurityUtils.GetPublicKeySize(this);

        /// <summary>
        /// Serial number of certificate
        /// </summary>
        public string SerialNumber => m_certificate.SerialNumber;

        /// <summary>
        /// Flag indicating if it the certificate contains a private key
        /// </summary>
        public bool HasPrivateKey => m_certificate.HasPrivateKey;

        /// <summary>
        /// Flag indicating if the certificate belongs to a certificate authority.
        /// </summary>
        public bool IsCertificateAuthority
        {
            get
            {
                // Only the first basic constraints extension is read; a certificate without one is
                // treated as not being an authority.
                var enumerator = m_certificate.Extensions.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is X509BasicConstraintsExtension basicConstraintsExtension)
                    {
                        return basicConstraintsExtension.CertificateAuthority;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Gets whether the certificate belongs to an application or not (based on the ApplicationURI)
        /// </summary>
        public bool IsApplicationCertificate => !string.IsNullOrEmpty(SecurityUtils.GetApplicationUriFromCertficate(m_certificate));

        /// <summary>
        /// Flag that determines if the certificate is self signed
        /// </summary>
        public bool IsSelfSigned
        {
            get
            {
                // The comparison of subject and issuer names is done once and cached, since the
                // wrapped certificate never changes.
                if (!m_isSelfSigned.HasValue)
                {
                    m_isSelfSigned = SecurityUtils.CompareDistinguishedName(m_certificate.Subject, m_certificate.Issuer);
                }
                return m_isSelfSigned.Value;
            }
        }

        /// <summary>
        /// Key extensions of the certificate
        /// </summary>
        public X509ExtensionCollection Extensions => m_certificate.Extensions;

        /// <summary>
        /// Application URI of the certificate, if it contains one
        /// </summary>
        public string ApplicationUri => SecurityUtils.GetApplicationUriFromCertficate(m_certificate);

        /// <summary>
        /// List of domains that the certificate has as the subject or subject alternative name
        /// </summary>
        public IEnumerable<string> DomainNames => SecurityUtils.GetDomainsFromCertficate(m_certificate);

        /// <summary>
        /// Returns the raw data associated with a given certificate
        /// </summary>
        /// <param name="includeChain">Specifies whether the issuer certificates should be appended after the application certificate</param>
        /// <returns></returns>
        public byte[] GetRawData(bool includeChain = false)
        {
            // Reading Issuers creates an empty list when none exists, so an empty chain falls
            // through to the plain certificate bytes.
            if (includeChain && Issuers != null && Issuers.Count > 0)
            {
                MemoryStream writer;
                using (writer = new MemoryStream())
                {
                    // write server cert
                    var rawData = m_certificate.RawData;
                    // The leaf certificate comes first, followed by each issuer in list order,
                    // giving one concatenated DER sequence.
                    writer.Write(rawData, 0, rawData.Length);

                    // write issuer chain
                    for (var i = 0; i < Issuers.Count; i++)
                    {
                        // Issuers are written without their own chains so that nested issuer lists
                        // are not repeated.
                        rawData = Issuers[i].GetRawData(false);
                        writer.Write(rawData, 0, rawData.Length);
                    }
                }

                // ToArray still returns the written bytes after the stream is disposed.
                return writer.ToArray();
            }

            return m_certificate.RawData;
        }

        /// <summary>
        /// Get the public key
        /// </summary>
        public object PublicKey => PlatformUtils.GetPublicKey(this);

        /// <summary>
        /// Gets the Private key of the certificate if it has one.
        /// </summary>
        public object PrivateKey => PlatformUtils.GetPrivateKey(this);

        /// <summary>
        /// List of issuer certificates
        /// </summary>
        public IList<ICertificate> Issuers
        {
            get
            {
                // The list is created on first access, so Issuers never returns null and callers
                // may add to it directly.
                if (m_issuers == null)
                {
                    m_issuers = new List<ICertificate>();
                }

                return m_issuers;
            }
        }

        /// <summary>
        /// Key usages of the certificate
        /// </summary>
        public X509KeyUsageFlags KeyUsages
        {
            get
            {
                var enumerator = m_certificate.Extensions.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is X509KeyUsageExtension keyUsage)
                    {
                        return keyUsage.KeyUsages;
                    }
                }
                // A certificate without a key usage extension reports None rather than all usages.
                return X509KeyUsageFlags.None;
            }
        }

        /// <summary>
        /// A list of oids specifying the different usages along with their human-readable forms.
        /// </summary>
        public OidCollection EnhancedKeyUsages
        {
            get
            {
                var enumerator = m_certificate.Extensions.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is X509EnhancedKeyUsageExtension enhancedKeyUsage)
                    {
                        return enhancedKeyUsage.EnhancedKeyUsages;
                    }
                }
                // Null, not an empty collection, means the certificate has no enhanced key usage
                // extension.
                return null;
            }
        }

        /// <summary>
        /// The file name where the certificate was loaded from. 
        /// For internal use only. This API may changed without notice.
        /// </summary>
        public string StorePath { get; set; }

        /// <summary>
        /// The internal certificate.
        /// </summary>
        public X509Certificate2 InternalCertificate => m_certificate;

        /// <summary>
        /// The internal certificate.
        /// </summary>
        public static explicit operator X509Certificate2(Certificate certificate) => certificate?.m_certificate;
        #endregion

        #region Private stuff
        private IList<ICertificate> m_issuers;

        private static string FormatPassword(string password)
        {
            // A null password is turned into an empty string before it is passed to the
            // X509Certificate2 constructors.
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }

            return password;
        }
        #endregion


        #region Constructors
        /// <summary>
        /// Load cert from file in pkcs#12 format
        /// </summary>
        /// <param name="fileName">Path of the pkcs#12 file</param>
        public Certificate(string fileName)
        {
            m_certificate = new X509Certificate2(fileName);
        }

        /// <summary>
        /// Load cert from a byte array in pkcs#12 format protected by password.
        /// </summary>
        /// <param name="privateKey">A byte array containing the pkcs#12 encoded certificate</param>
        /// <param name="password">String containing the password for the certificate (required for pkcs#12 cert)</param>
        public Certificate(byte[] privateKey, string password)
        {
            // Exportable lets the private key be exported again later, for example when
            // re-imported as PFX.
            m_certificate = new X509Certificate2(privateKey, FormatPassword(password), X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// Load cert from file in pkcs#12 format protected by password.
        /// </summary>
        /// <param name="fileName">Path of the pkcs#12 file</param>
        /// <param name="password">String containing the password for the filename certificate (required for pkcs#12 cert)</param>
        public Certificate(string fileName, string password)
        {
            m_certificate = new X509Certificate2(fileName, FormatPassword(password), X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// Loads the certificate from a byte array in DER format.
        /// </summary>
        /// <param name="bytes">The byte array in DER format.</param>
        /// <param name="extractIssuers">Extract issuers, true by default.</param>
        public Certificate(byte[] bytes, bool extractIssuers = true)
        {
            // The issuer chain is read from the same bytes before the leaf certificate is
            // constructed from them.
            if (extractIssuers)
            {
                // initialize with chain
                m_issuers = SecurityUtils.LoadCertificateChain(bytes);
            }

            m_certificate = new X509Certificate2(bytes);
        }

        /// <summary>
        /// Initializes a cert that wraps an existing X509Certificate2.
        /// </summary>
        /// <param name="certificate">The certificate to wrap</param>
        public Certificate(X509Certificate2 certificate)
        {
            m_certificate = certificate;
        }

        /// <summary>
        /// Initializes a cert from its native handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        public Certificate(IntPtr handle)
        {
            m_certificate = new X509Certificate2(handle);
        }

        private Certificate()
        {
        }
        #endregion

        /// <summary>
        /// Create a certificate with private key from file
        /// </summary>
        public static Certificate LoadPrivateKey(string filePath, string password)
        {
            // The flags are tried in order and the first combination that loads a usable private
            // key wins.
            X509KeyStorageFlags[] storageFlags =
            {
                    // try USER storage first (does not require special permissions)
                    X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable,

                    // next try MACHINE storage but don't persist the keys (no special permissions required) need this if the private key is actually used because
                    // the CRT that holds the key internally only persists the key when it is loaded with MachineKeySet.
                    X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable,

                    // next try MACHINE storage and persist the keys (i.e running with special permissions to support backwards compatibility.)
                    X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet,
                    
                    // next try USER storage (even if it is going to fail in the end) to get the exception from this storage location
                    X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet,
                    
                    // if nothing worked: Do not use Exportable for certs that cannot be exported - this causes security exceptions
                    X509KeyStorageFlags.Exportable
            };

            // Locking on the cache serializes key-set imports as well as cache lookups for all
            // callers.
            lock (s_certificates)
            {
                var isMachineStore = false;
                X509Certificate2 untypedCert = null;
                Exception loadEx = null;
                var errorCounter = 0;

                foreach (var curStorageFlag in storageFlags)
                {
                    try
                    {
                        untypedCert = new X509Certificate2(filePath, password, curStorageFlag);

                        // check for private key
                        var privateKey = PlatformUtils.GetPrivateKey(untypedCert);
                        // Reading the key size forces the private key to be accessed, so a key
                        // that loads but cannot be used throws here and the next flag set is
                        // tried.
                        var rsaPrivateKeySize = privateKey.KeySize;

                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info(string.Format("Loaded private key from certificate at {0} using X509KeyStorageFlags {1}", filePath, curStorageFlag));
                        }

                        // remember that the key was loaded into the machine key set
                        if ((curStorageFlag & X509KeyStorageFlags.MachineKeySet) != 0)
                        {
                            // Any flag set with MachineKeySet marks the key as living in the
                            // machine key store, which enables the re-import below.
                            isMachineStore = true;
                        }

                        break; // exit loop on success
                    }
                    catch (Exception ex)
                    {
                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info(string.Format("Could not load private key from certificate at {0} using X509KeyStorageFlags {1} ({2})", filePath, curStorageFlag, ex));
                        }

                        // A certificate whose private key can't be used is not returned.
                        untypedCert = null;

                        // Only the exception from the second attempt is kept as the one rethrown
                        // when nothing loads.
                        if (errorCounter++ == 1)
                        {
                            loadEx = ex;
                        }
                    }
                }

                if (untypedCert == null)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error("Could not load certificate at " + filePath);
                    }

                    throw loadEx;
                }

                Certificate cert = null;
                // A certificate already re-imported under this thumbprint is returned from the
                // cache instead of importing again.
                if (s_certificates.TryGetValue(untypedCert.Thumbprint, out cert))
                {
                    return cert;
                }

                try
                {
                    // re-import certificate in machine keyset to ensure that full access is granted to private key (which must stay with machine store)
                    // this mitigates the issue where a certificate is stored by a wrong user in the Windows cert store
                    if (isMachineStore && untypedCert.PrivateKey is RSACryptoServiceProvider)
                    {
                        // The machine key container file name is derived from the RSA provider's
                        // unique container name under the common application data folder. Other
                        // keys have no such file and are used as first loaded.
                        var rsaProvider = untypedCert.PrivateKey as RSACryptoServiceProvider;

                        var uniqueKeyContainerFilename = new StringBuilder();
                        uniqueKeyContainerFilename.Append(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                        uniqueKeyContainerFilename.Append(@"\Microsoft\Crypto\RSA\MachineKeys\");
                        uniqueKeyContainerFilename.Append(rsaProvider.CspKeyContainerInfo.UniqueKeyContainerName);

                        // When the key container file is not present, the certificate is exported
                        // to PFX with an empty password and re-imported into the machine key set,
                        // and the result is cached.
                        if (!File.Exists(uniqueKeyContainerFilename.ToString()))
                        {
                            cert = new Certificate(new X509Certificate2(untypedCert.Export(X509ContentType.Pfx, string.Empty), string.Empty, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable));
                            s_certificates[untypedCert.Thumbprint] = cert;
                            return cert;
                        }
                    }
                }
                catch (CryptographicException)
                {
                    // A failure while accessing the machine keys is only traced; loading continues
                    // with the certificate as first loaded.
                    if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
                    {
                        TraceBase<TraceStackModuleInfo>.Warning("Exception on accessing MachineKeys");
                    }
                }

                // Certificates that were not re-imported are wrapped fresh on each call and are
                // not added to the cache.
                cert = new Certificate(untypedCert);

                return cert;
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <inheritdoc/>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The subject name is preferred; the thumbprint is used only when the subject is null.
            // Format and provider are ignored.
            if (SubjectName != null)
            {
                return SubjectName;
            }
            return Thumbprint;
        }
    }
}
