/*
 * Keeps a single process-wide encrypted license and hands out its decrypted form.
 * AddProcessLicenses reads the license from an embedded assembly resource as XML and decrypts it
 * through the security provider. It checks the expiry date and stores the license in shared static
 * state only after every check has passed. FindLicense, GetAvailableLicense and CheckProductUri
 * read that stored license under the same lock, and each call decrypts it again rather than
 * caching the result. ClearProcessLicenses empties the state, and the Save and Load methods move
 * licenses to and from files or streams without touching it.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;

#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// A mechanism for manging access to licensed features and managing the streaming 
    /// of encrypted license data.
    /// </summary>
    /// 
    /// <exclude/>
    public static class ApplicationLicenseManager
    {
        /// <summary>
        /// The product key used when no product key is specified.
        /// </summary>
        private const string DefaultProductKey = "PRODUCT_KEY_PLACEHOLDER";

        /// <summary>
        /// The default security provider to use.
        /// </summary>
        private static readonly ISecurityProvider s_securityProvider = new DefaultSecurityProvider();
        
        /// <summary>
        /// Synchronizes access instance information.
        /// </summary>
        private static readonly object s_lock = new SecureLock();

        /// <summary>
        /// The seed value.
        /// </summary>
        private static Guid s_seed;

        /// <summary>
        /// The process licences.
        /// </summary>
        private static EncryptedLicense s_license;

        /// <summary>
        /// Initializes the seed value.
        /// </summary>
        internal static void Initialize()
        {
            // Taking the shared lock keeps the seed from being replaced while another thread holds
            // the lock. Each call replaces the previous seed with a fresh random Guid.
            lock (s_lock)
            {
                s_seed = Guid.NewGuid();
            }
        }

        /// <summary>
        /// The security provider used to encrypt and decrypt the licenses.
        /// </summary>
        private static ISecurityProvider SecurityProvider
        {
            get { return s_securityProvider; }
        }

        /// <summary>
        /// Finds a license for the product identifier.
        /// </summary>
        /// <param name="productKey">The product key.</param>
        /// <returns>The license data or null.</returns>
        public static ApplicationLicense FindLicense(string productKey)
        {
            // A null key means the caller wants the default product key. An empty string is not
            // replaced, so the check below catches it.
            if (productKey == null)
            {
                productKey = DefaultProductKey;
            }

            if (string.IsNullOrEmpty(productKey))
            {
                TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey is empty.");
                return null;
            }

            ApplicationLicense application = null;

            // The lock is held across both validations, so ClearProcessLicenses or
            // AddProcessLicenses cannot swap the stored license partway through.
            lock (s_lock)
            {
                LicensedProduct product = new LicensedProduct(productKey);

                if (s_license == null)
                {
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense failed because AddProcessLicenses was not called.");
                    return null;
                }

                // Only the one stored license can match, so a lookup with any other key returns
                // null without decrypting. The keys are compared by exact, case-sensitive
                // equality.
                if (s_license.ProductKey != productKey)
                {
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey mismatch ({0} != {1}).", s_license.ProductKey, productKey);
                    return null;
                }

                // This first pass goes through ValidateLicense, which logs and swallows any
                // exception, so a bad stored license gives a null here.
                application = ValidateLicense(s_license);

                if (application == null)
                {
                    TraceBase<TraceStackModuleInfo>.Error("Validate License against self failed: Id={0} Key={1}", s_license.ProductId, s_license.ProductKey);
                    return null;
                }

                // The returned value comes from this second decryption with the product built from
                // the caller's key. Unlike the first pass, an exception here reaches the caller.
                application = product.ValidateLicence(SecurityProvider, s_license.EncryptedData);
            }

            return application;
        }

        /// <summary>
        /// Returns the license added to the process.
        /// </summary>
        /// <returns>The license data or null.</returns>
        public static ApplicationLicense GetAvailableLicense()
        {
            ApplicationLicense application = null;

            lock (s_lock)
            {
                // No key is checked here. Whatever license was added is decrypted, and the result
                // is null when none was added or decryption failed.
                if (s_license != null)
                {
                    application = ValidateLicense(s_license);
                }
            }

            return application;
        }

        /// <summary>
        /// Validates the license.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns>The license data or null if invalid.</returns>
        private static ApplicationLicense ValidateLicense(EncryptedLicense license)
        {
            // Every failure is logged and turned into a null result, so callers only ever need a
            // null check and never see an exception from this method.
            LicensedProduct product = null;

            try
            {
                product = new LicensedProduct(license.ProductKey);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "The ProductKey for ProductId ({0}) does not appear to be valid. Ignoring.", license.ProductId);
                return null;
            }

            ApplicationLicense application = null;

            try
            {
                application = product.ValidateLicence(SecurityProvider, license.EncryptedData);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "The application license for ProductId ({0}) does not appear to be valid. Ignoring.", license.ProductId);
                return null;
            }

            return application;
        }

        /// <summary>
        /// Saves a license to a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="license">The license.</param>
        public static void SaveLicence(string filePath, EncryptedLicense license)
        {
            // FileMode.Create overwrites an existing file. The using block closes the file even
            // when the stream overload throws.
            using (Stream ostrm = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                SaveLicence(ostrm, license);
            }
        }

        /// <summary>
        /// Saves a license to the stream.
        /// </summary>
        /// <param name="ostrm">The ostrm.</param>
        /// <param name="license">The license.</param>
        public static void SaveLicence(Stream ostrm, EncryptedLicense license)
        {
            // The stream is not closed here, so the caller keeps ownership of it. Any
            // serialization failure becomes an ApplicationLicenseException, and the original
            // exception is not attached.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));
                serializer.Serialize(ostrm, license);
            }
            catch (Exception)
            {
                throw new ApplicationLicenseException(null, "Could not save license.");
            }
        }

        /// <summary>
        /// Loads a license from a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public static EncryptedLicense LoadLicenses(string filePath)
        {
            // FileShare.ReadWrite lets the license be read while another process still has the
            // file open for writing.
            using (Stream istrm = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return LoadLicense(istrm);
            }
        }

        /// <summary>
        /// Loads a license from a stream.
        /// </summary>
        /// <param name="istrm">The input stream.</param>
        public static EncryptedLicense LoadLicense(Stream istrm)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));
            // No exception is caught here, so malformed XML surfaces as the serializer's own
            // exception.
            return (EncryptedLicense)serializer.Deserialize(istrm);
        }
        
        /// <summary>
        /// A license through an assembly if present.
        /// </summary>
        /// <param name="assembly">The assemply that has the license embedded.</param>
        /// <param name="resourcePath">The resource path to the license stream.</param>
        public static void AddProcessLicenses(Assembly assembly, string resourcePath)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ApplicationLicenseManager.AddProcessLicenses");
            }

            // A null or empty path throws at once, before any assembly is searched.
            if (string.IsNullOrEmpty(resourcePath))
            {
                throw new ArgumentNullException("resourcePath");
            }

            // default to the entrypoint assembly to get the license.
            if (assembly == null)
            {
                // The assembly is chosen in this order: the caller's argument, then the process
                // entry assembly, then the assembly whose code called this method.
                assembly = Assembly.GetEntryAssembly();
            }

            try
            {
                // in some cases the entry assembly does not exist.
                if (assembly == null)
                {
                    assembly = Assembly.GetCallingAssembly();
                }

                // The exact resource name is tried first, because it is the cheapest lookup.
                Stream istrm = assembly.GetManifestResourceStream(resourcePath);

                // find the case insensitive resource path.
                if (istrm == null)
                {
                    foreach (string resource in assembly.GetManifestResourceNames())
                    {
                        // The fallback takes the first resource name that ends with the given
                        // path, ignoring case. For example, the path "license.xml" matches
                        // "App.Resources.License.XML".
                        if (resource.EndsWith(resourcePath, StringComparison.OrdinalIgnoreCase))
                        {
                            istrm = assembly.GetManifestResourceStream(resource);
                            break;
                        }
                    }

                    if (istrm == null)
                    {
                        // The format arguments are passed in reverse order, so {1} shows the path
                        // and {0} shows the assembly name.
                        throw new ApplicationLicenseException(String.Format("The application license was not found. Path='{1}' Assembly='{0}'", assembly.GetName().Name, resourcePath));
                    }
                }

                // Disposing the stream here covers both the exact match and the fallback match.
                using (istrm)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));

                    EncryptedLicense encryptedLicense = null;

                    try
                    {
                        encryptedLicense = (EncryptedLicense)serializer.Deserialize(istrm);
                    }
                    catch (Exception e)
                    {
                        // The message names the version of the assembly that contains this code.
                        Version version = Assembly.GetExecutingAssembly().GetName().Version;

                        string text = "The application license for ProductId (" + encryptedLicense?.ProductId + ") is not valid. ";
                        text += String.Format("Please ensure you have a license file for NormeTra .NET SDK Version {0}", version);

                        TraceBase<TraceStackModuleInfo>.Error(
                            e,
                            text);

                        throw new ApplicationLicenseException(text);
                    }

                    LicensedProduct product = null;

                    try
                    {
                        // A failure to build the product is only logged here and does not stop the
                        // method.
                        product = new LicensedProduct(encryptedLicense.ProductKey);
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(
                            e,
                            "The ProductKey for ProductId ({0}) does not appear to be valid. Ignoring.",
                            encryptedLicense.ProductId);
                    }

                    ApplicationLicense license = null;

                    try
                    {                            
                        // A decryption failure is logged and rethrown with the original exception
                        // attached as the inner exception.
                        license = product.ValidateLicence(SecurityProvider, encryptedLicense.EncryptedData);
                    }
                    catch (Exception e)
                    {
                        Version version = typeof(NodeId).Assembly.GetName().Version;

                        string text = "The application license for ProductId (" + encryptedLicense.ProductId + ") is not valid. ";
                        text += String.Format("Please ensure you have a license file for NormeTra .NET SDK Version {0}", version);

                        TraceBase<TraceStackModuleInfo>.Error(
                            e,
                            text);

                        throw new ApplicationLicenseException(product, text, e);
                    }

                    // DateTime.MinValue stands for a license with no expiry date, so the date
                    // checks are skipped. Otherwise an expiry date earlier than the current UTC
                    // time throws, and a later one is only reported at info level.
                    if (license.ExpiryDate > DateTime.MinValue)
                    {
                        if (license.ExpiryDate < DateTime.UtcNow)
                        {
                            string text = "The application license for ProductId (" + encryptedLicense.ProductId + ") expired on " + license.ExpiryDate.ToString("yyyy-MM-dd") + ".";
                            TraceBase<TraceStackModuleInfo>.Error(
                                text);
                            
                            throw new ApplicationLicenseException(product, text);
                        }
                        else
                        {
                            string text = "The application license for ProductId (" + encryptedLicense.ProductId + ") expires on " + license.ExpiryDate.ToString("yyyy-MM-dd") + ".";
                            if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                            {
                                TraceBase<TraceStackModuleInfo>.Info(
                                    text);
                            }
                        }
                    }
                    
                    // A trial license is still accepted and stored; it is only logged.
                    if (license.IsTrial)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(
                            "The application license for ProductId (" + encryptedLicense.ProductId + ") is only a trial and will stop working after 1 hour.");
                    }

                    // The stored license is replaced only after the license has been read,
                    // decrypted and found unexpired. Any failure above leaves the previous license
                    // in place.
                    lock (s_lock)
                    {
                        s_license = encryptedLicense;
                    }
                }
            }
            finally
            {
                // The exit trace runs in finally, so it is written on both success and exception
                // paths.
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ApplicationLicenseManager.AddProcessLicenses");
                }
            }
        }

        /// <summary>
        /// Clears the process licences.
        /// </summary>
        public static void ClearProcessLicenses()
        {
            // After this, FindLicense logs an error and returns null, and GetAvailableLicense
            // returns null, until AddProcessLicenses succeeds again.
            lock (s_lock)
            {
                TraceBase<TraceStackModuleInfo>.Info("ClearProcessLicenses called!!!");
                s_license = null;
            }
        }

        /// <summary>
        /// Checks if the product uri matches the one in the license.
        /// Throws if it doesn't.
        /// </summary>
        /// <param name="application">The application.</param>
        public static void CheckProductUri(ApplicationDescription application)
        {
            // A null description is accepted silently, with no check and no exception.
            if (application == null)
            {
                return;
            }

            // A ClientAndServer application goes through both this block and the server block
            // below, so both license URIs are checked against its single ProductUri.
            if (application.ApplicationType == ApplicationType.Client || application.ApplicationType == ApplicationType.ClientAndServer)
            {
                ApplicationLicense applicationLicense = FindLicense(DefaultProductKey);
                // When no license is stored or it fails to validate, FindLicense returns null and
                // the check passes without an exception.
                if (applicationLicense != null)
                {
                    // An empty ProductUriClient in the license turns the check off. A non-empty
                    // one must equal the application's ProductUri exactly, with case counted, or
                    // this throws.
                    if (!string.IsNullOrEmpty(applicationLicense.ProductUriClient))
                    {
                        if (applicationLicense.ProductUriClient != application.ProductUri)
                        {
                            throw new ApplicationLicenseException("Client Product URI does not match the license Product URI.");
                        }
                    }
                }
            }

            if (application.ApplicationType == ApplicationType.Server || application.ApplicationType == ApplicationType.ClientAndServer)
            {
                // The license is looked up again here rather than reused, so the server check
                // decrypts it a second time.
                ApplicationLicense applicationLicense = FindLicense(DefaultProductKey);
                if (applicationLicense != null)
                {
                    // Same rule as the client check, using ProductUriServer. For example, a
                    // license value of "urn:a" against an application ProductUri of "urn:A"
                    // throws.
                    if (!string.IsNullOrEmpty(applicationLicense.ProductUriServer))
                    {
                        if (applicationLicense.ProductUriServer != application.ProductUri)
                        {
                            throw new ApplicationLicenseException("Server Product URI does not match the license Product URI.");
                        }
                    }
                }
            }
        }
    }
}
