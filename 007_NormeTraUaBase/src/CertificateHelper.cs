/*
 * Finds, ranks, creates and matches application certificates. Loading works either by thumbprint,
 * which throws when a found certificate breaks the key or hash size constraints, or by subject
 * name, which walks the whole store and keeps the best candidate using the private validity and
 * size helpers. CreateCertificate layers creation settings from built-in defaults, then
 * installation settings, then endpoint settings, and hands them to the security provider's
 * factory. The remaining helpers compare certificates with configured identities, collect host
 * names for the certificate, and substitute the real host name for localhost.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaSchema;

namespace NormeTra.UaBase;

internal static class CertificateHelper
{
	/// <summary>
	/// Returns the certificate whose thumbprint matches, or null when the store has none. The first
	/// lookup passes true and the second passes false. A certificate found only by the second
	/// lookup is treated as lacking a private key and raises BadCertificateInvalid instead of
	/// returning null. certificateStore and subjectName are used only in that exception message.
	/// </summary>
	public static ICertificate LoadCertificateByThumbprint(string certificateStore, string subjectName, string thumbprint, CertificateConfiguration configuration, ICertificateStore store)
	{
		if (TraceStackModuleInfo.IncludeInfo)
		{
			TraceStackModuleInfo.Info($"Load Certificate by Thumbprint: {thumbprint} from Store: {store}");
		}
		ICertificate certificate = store.Find(null, thumbprint, true);
		if (certificate != null)
		{
			// A size mismatch is fatal here, whereas the subject-name search just skips such
			// certificates.
			StatusCode statusCode = CheckCertificateConfiguration(certificate, configuration);
			if (StatusCode.IsBad(statusCode))
			{
				throw new StatusException(statusCode);
			}
			if (TraceStackModuleInfo.IncludeInfo)
			{
				TraceStackModuleInfo.Info("Load Certificate successful. StorePath=" + certificate.StorePath + ", SubjectName=" + certificate.SubjectName + ", ThumbPrint=" + certificate.Thumbprint);
			}
			// Lifetime problems only log warnings, so an expired or not-yet-valid certificate is
			// still returned.
			CheckCertificateLifetime(certificate);
			return certificate;
		}
		certificate = store.Find(null, thumbprint, false);
		if (certificate != null)
		{
			throw new StatusException(StatusCodes.BadCertificateInvalid, "Load failed. No private key available for certificate override. Store={0}, Subject={1}, Thumbprint={2}.", certificateStore, subjectName, thumbprint);
		}
		if (TraceStackModuleInfo.IncludeWarning)
		{
			TraceStackModuleInfo.Warning($"Load failed. No Certificate found by Thumbprint: {thumbprint} in Store: {store}");
		}
		return null;
	}

	/// <summary>
	/// Scans every certificate in the store and keeps only those whose distinguished name matches
	/// subjectName, that have a private key, that are not expired and that pass the size
	/// constraints. Among these, the first branch that matches decides. A currently valid
	/// certificate replaces a not-yet-valid one, and a tie between two valid ones is settled by
	/// CompareConfig. Returns null when nothing qualifies.
	/// </summary>
	public static ICertificate LoadBestCertificateBySubjectName(string subjectName, CertificateConfiguration configuration, ICertificateStore store)
	{
		if (TraceStackModuleInfo.IncludeInfo)
		{
			TraceStackModuleInfo.Info($"Load Certificate by SubjectName: {subjectName} from Store: {store}");
		}
		ICertificate certificate = null;
		foreach (ICertificate item in store)
		{
			if (!SecurityUtils.CompareDistinguishedName(item.SubjectName, subjectName))
			{
				continue;
			}
			if (!item.HasPrivateKey)
			{
				if (TraceStackModuleInfo.IncludeWarning)
				{
					TraceStackModuleInfo.Warning("Certificate with SubjectName " + item.SubjectName + " does not have a private key.");
				}
			}
			else if (IsExpired(item))
			{
				if (TraceStackModuleInfo.IncludeInfo)
				{
					TraceStackModuleInfo.Info($"Found expired Certificate with SubjectName: {item.SubjectName} in configured Store: {store} with Thumbprint: {item.Thumbprint}");
				}
			}
			else if (!StatusCode.IsBad(CheckCertificateConfiguration(item, configuration)))
			{
				// The first qualifying certificate is kept unconditionally; a later one must win
				// one of the comparisons below to replace it.
				if (certificate == null)
				{
					certificate = item;
				}
				else if (IsNotValidYet(item) && !IsValid(certificate))
				{
					certificate = item;
				}
				else if (IsValid(item) && IsNotValidYet(certificate))
				{
					certificate = item;
				}
				else if (IsValid(item) && !IsValid(certificate))
				{
					certificate = item;
				}
				else if (IsValid(item) && IsValid(certificate))
				{
					// Example: the current choice has a 2048-bit key and 256-bit hash, and the
					// item has a 2048-bit key and 384-bit hash. The key sizes tie, so the larger
					// hash makes the item the new choice.
					certificate = CompareConfig(certificate, item);
				}
				else if (!IsValid(item) && !IsValid(certificate))
				{
					certificate = CompareConfig(certificate, item);
				}
				else if (IsNotValidYet(item) && IsNotValidYet(certificate))
				{
					certificate = CompareConfig(certificate, item);
				}
			}
		}
		if (certificate == null)
		{
			if (TraceStackModuleInfo.IncludeWarning)
			{
				TraceStackModuleInfo.Warning($"Load failed. No matching Certificate found by SubjectName: {subjectName} in Store: {store}");
			}
			return null;
		}
		if (TraceStackModuleInfo.IncludeInfo)
		{
			TraceStackModuleInfo.Info("Load Certificate successful. SubjectName=" + certificate.SubjectName + ", ThumbPrint=" + certificate.Thumbprint + ", StorePath=" + certificate.StorePath);
		}
		return certificate;
	}

	/// <summary>
	/// Prefers the larger public key, and on equal key size the larger hash. When both tie,
	/// certificate1 (the one already chosen) is kept, so earlier store entries win full ties.
	/// </summary>
	private static ICertificate CompareConfig(ICertificate certificate1, ICertificate certificate2)
	{
		if (certificate1.PublicKeySize > certificate2.PublicKeySize)
		{
			return certificate1;
		}
		if (certificate1.PublicKeySize < certificate2.PublicKeySize)
		{
			return certificate2;
		}
		if (certificate1.HashSize < certificate2.HashSize)
		{
			return certificate2;
		}
		return certificate1;
	}

	/// <summary>
	/// True when now lies in [ValidFrom, ValidTo): ValidFrom is inclusive and ValidTo is exclusive.
	/// Each comparison reads the clock separately.
	/// </summary>
	private static bool IsValid(ICertificate certificate)
	{
		if (certificate.ValidTo > DateTime.UtcNow)
		{
			return certificate.ValidFrom <= DateTime.UtcNow;
		}
		return false;
	}

	/// <summary>
	/// True only for certificates that start in the future and have not yet ended; expired ones
	/// return false.
	/// </summary>
	private static bool IsNotValidYet(ICertificate certificate)
	{
		if (certificate.ValidTo > DateTime.UtcNow)
		{
			return certificate.ValidFrom > DateTime.UtcNow;
		}
		return false;
	}

	/// <summary>
	/// The comparison is strictly less than now, so a certificate whose ValidTo equals the current
	/// instant counts as neither expired, valid nor not-yet-valid.
	/// </summary>
	private static bool IsExpired(ICertificate certificate)
	{
		return certificate.ValidTo < DateTime.UtcNow;
	}

	/// <summary>
	/// A null configuration, or a zero HashSize or KeySize, imposes no constraint. Hash size is
	/// checked first, so when both sizes differ only the hash mismatch is reported.
	/// </summary>
	private static StatusCode CheckCertificateConfiguration(ICertificate certificate, CertificateConfiguration configuration)
	{
		if (configuration != null)
		{
			if (configuration.HashSize > 0 && certificate.HashSize != configuration.HashSize)
			{
				return new StatusCode(StatusCodes.BadConfigurationError, $"The configured hash size does not match the Certificates hash size. Configured: {configuration.HashSize} Certificate: {certificate.HashSize}");
			}
			if (configuration.KeySize > 0 && certificate.PublicKeySize != configuration.KeySize)
			{
				return new StatusCode(StatusCodes.BadConfigurationError, $"The configured public key size does not match the Certificates public key size. Configured: {configuration.KeySize} Certificate: {certificate.PublicKeySize}");
			}
		}
		return (StatusCode)StatusCodes.Good;
	}

	private static void CheckCertificateLifetime(ICertificate certificate)
	{
		if (certificate.ValidTo < DateTime.UtcNow && TraceStackModuleInfo.IncludeWarning)
		{
			TraceStackModuleInfo.Warning("Certificate expired on {0:yyyy-MM-dd}", certificate.ValidTo);
		}
		if (certificate.ValidFrom > DateTime.UtcNow && TraceStackModuleInfo.IncludeWarning)
		{
			TraceStackModuleInfo.Warning("Certificate is not yet valid on {0:yyyy-MM-dd}", certificate.ValidFrom);
		}
	}

	/// <summary>
	/// Later layers overwrite the hash and key size set by earlier ones. Any exception, including a
	/// missing factory, is logged and swallowed, so callers receive null on failure rather than an
	/// exception.
	/// </summary>
	public static ICertificate CreateCertificate(CertificateIdentifier cid, List<string> domains, EndpointConfiguration endpoint, IConfiguration applicationSettings, ISecurityProvider securityProvider)
	{
		if (TraceStackModuleInfo.IncludeInterfaceCall)
		{
			TraceStackModuleInfo.InterfaceCall("=> Application.CreateCertificate");
		}
		ICertificate result = null;
		// Defaults are a 2048-bit key, a 256-bit hash and a lifetime of 120 months.
		ushort keySize = 2048;
		ushort hashSize = 256;
		ushort certificateLifetimeInMonths = 120;
		if (applicationSettings.InstallationSettings != null)
		{
			CertificateConfiguration certificateConfigurationFromInstallSettings = GetCertificateConfigurationFromInstallSettings(applicationSettings);
			if (certificateConfigurationFromInstallSettings != null)
			{
				// Only the listed sizes are accepted. Anything else, including 0 for an unset
				// value or an unsupported algorithm, falls back to 256 bits here and to 2048 bits
				// for the key below.
				switch (certificateConfigurationFromInstallSettings.HashSize)
				{
				case 160:
					hashSize = 160;
					break;
				case 256:
					hashSize = 256;
					break;
				case 384:
					hashSize = 384;
					break;
				case 512:
					hashSize = 512;
					break;
				default:
					hashSize = 256;
					break;
				}
				switch (certificateConfigurationFromInstallSettings.KeySize)
				{
				case 1024:
					keySize = 1024;
					break;
				case 2048:
					keySize = 2048;
					break;
				case 3072:
					keySize = 3072;
					break;
				case 4096:
					keySize = 4096;
					break;
				default:
					keySize = 2048;
					break;
				}
			}
			// Zero means unset and keeps the 120-month default.
			if (applicationSettings.InstallationSettings.CertificateLifetimeInMonths != 0)
			{
				certificateLifetimeInMonths = applicationSettings.InstallationSettings.CertificateLifetimeInMonths;
			}
		}
		CreateCertificateSettings createCertificateSettings = new CreateCertificateSettings
		{
			CommonName = applicationSettings.ApplicationName,
			ApplicationUri = applicationSettings.ApplicationUri,
			SubjectName = cid.SubjectName,
			DomainNames = domains,
			LifetimeInMonths = certificateLifetimeInMonths,
			HashSizeInBits = hashSize,
			KeySize = keySize
		};
		// When present, the endpoint configuration replaces both sizes outright, even with zero
		// values. For example, an installation KeySize of 4096 with an endpoint KeySize of 0 ends
		// up as 2048, since 0 hits the default case.
		if (endpoint != null && endpoint.CertificateConfiguration != null)
		{
			switch (endpoint.CertificateConfiguration.HashSize)
			{
			case 160:
				createCertificateSettings.HashSizeInBits = 160;
				break;
			case 256:
				createCertificateSettings.HashSizeInBits = 256;
				break;
			case 384:
				createCertificateSettings.HashSizeInBits = 384;
				break;
			case 512:
				createCertificateSettings.HashSizeInBits = 512;
				break;
			default:
				createCertificateSettings.HashSizeInBits = 256;
				break;
			}
			switch (endpoint.CertificateConfiguration.KeySize)
			{
			case 1024:
				createCertificateSettings.KeySize = 1024;
				break;
			case 2048:
				createCertificateSettings.KeySize = 2048;
				break;
			case 3072:
				createCertificateSettings.KeySize = 3072;
				break;
			case 4096:
				createCertificateSettings.KeySize = 4096;
				break;
			default:
				createCertificateSettings.KeySize = 2048;
				break;
			}
		}
		if (TraceStackModuleInfo.IncludeInfo)
		{
			TraceStackModuleInfo.Info("Creating Certificate: " + $"LifetimeInMonths = {createCertificateSettings.LifetimeInMonths}, " + $"HashSize = {createCertificateSettings.HashSizeInBits}, " + $"KeySize = {createCertificateSettings.KeySize}, " + "Store = " + cid.StorePath);
		}
		if (TraceStackModuleInfo.IncludeData)
		{
			TraceBlock block = TraceStackModuleInfo.StartDataBlock();
			TraceStackModuleInfo.Data(block, "Creating Certificate: ");
			TraceStackModuleInfo.Data(block, $"LifetimeInMonths = {createCertificateSettings.LifetimeInMonths}, ");
			TraceStackModuleInfo.Data(block, $"HashSize = {createCertificateSettings.HashSizeInBits}, ");
			TraceStackModuleInfo.Data(block, "Store = " + cid.StorePath);
			TraceStackModuleInfo.EndDataBlock(block);
		}
		try
		{
			// Throwing here lands in the catch below, so a provider without a factory also yields
			// null.
			ICertificateFactory certificateFactory = securityProvider.CreateCertificateFactory();
			if (certificateFactory == null)
			{
				throw new Exception("SecurityProvider does not return a CertificateFactory. Use WindowsSecurityProvider or BouncyCastleSecurityProvider.");
			}
			result = certificateFactory.CreateCertificate(cid.StorePath, createCertificateSettings);
			if (TraceStackModuleInfo.IncludeInfo && result != null)
			{
				TraceStackModuleInfo.Info("Created Certificate: SubjectName='" + result.SubjectName + "', Thumbprint='" + result.Thumbprint + "'");
			}
		}
		catch (Exception ex)
		{
			TraceStackModuleInfo.Error(ex, "Create Certificate failed! Creation parameter: " + $"LifetimeInMonths = {createCertificateSettings.LifetimeInMonths}, " + $"HashSize = {createCertificateSettings.HashSizeInBits}, " + $"KeySize = {createCertificateSettings.KeySize}, " + "Store = " + cid.StorePath);
		}
		finally
		{
			if (TraceStackModuleInfo.IncludeInterfaceCall)
			{
				TraceStackModuleInfo.InterfaceCall("<= Application.CreateCertificate");
			}
		}
		return result;
	}

	/// <summary>
	/// Empty or null endpoint fields act as wildcards, and each field that is set must equal the
	/// certificate's value by ordinal, case-sensitive comparison. The certificate configuration,
	/// when present, must also pass the size check.
	/// </summary>
	public static bool AreEqual(ICertificate certificate, EndpointConfiguration endpoint)
	{
		if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateStore) && endpoint.ApplicationCertificateStore != certificate.StorePath)
		{
			return false;
		}
		if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateThumbprint) && endpoint.ApplicationCertificateThumbprint != certificate.Thumbprint)
		{
			return false;
		}
		if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateSubjectName) && endpoint.ApplicationCertificateSubjectName != certificate.SubjectName)
		{
			return false;
		}
		if (endpoint.CertificateConfiguration != null && StatusCode.IsBad(CheckCertificateConfiguration(certificate, endpoint.CertificateConfiguration)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Uses the same wildcard matching as the endpoint overload, without any key or hash size
	/// check.
	/// </summary>
	public static bool AreEqual(ICertificate certificate, CertificateIdentifier cid)
	{
		if (!string.IsNullOrEmpty(cid.StorePath) && cid.StorePath != certificate.StorePath)
		{
			return false;
		}
		if (!string.IsNullOrEmpty(cid.Thumbprint) && cid.Thumbprint != certificate.Thumbprint)
		{
			return false;
		}
		if (!string.IsNullOrEmpty(cid.SubjectName) && cid.SubjectName != certificate.SubjectName)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Appends the host of each absolute URL to domains, a caller-owned list that is modified in
	/// place. Malformed or relative URLs are skipped, and a localhost host is replaced by hostName.
	/// Hosts already in the list (case-sensitive match) are not added twice, so a localhost URL
	/// with hostName myhost adds myhost once.
	/// </summary>
	public static void PrepareDomains(List<string> urls, string hostName, List<string> domains)
	{
		foreach (string url in urls)
		{
			if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
			{
				continue;
			}
			UriBuilder uriBuilder = new UriBuilder(url);
			if (SecurityUtils.AreDomainsEqual(uriBuilder.Host, "localhost"))
			{
				uriBuilder.Host = hostName;
			}
			if (!domains.Contains(uriBuilder.Host))
			{
				domains.Add(uriBuilder.Host);
			}
		}
	}

	/// <summary>
	/// Returns the raw configured key length without range checks, or 0 when there are no
	/// installation settings.
	/// </summary>
	private static ushort GetKeySizeFromApplicationSettings(IConfiguration applicationSettings)
	{
		ushort result = 0;
		if (applicationSettings.InstallationSettings != null)
		{
			result = applicationSettings.InstallationSettings.CertificateKeyLength;
		}
		return result;
	}

	/// <summary>
	/// Maps only the exact lowercase names sha1 and sha256 to 160 and 256 bits. Any other non-empty
	/// name logs a warning and yields 0, which callers treat as unconstrained or as the default.
	/// </summary>
	private static ushort GetHashSizeFromApplicationSettings(IConfiguration applicationSettings)
	{
		ushort result = 0;
		if (!string.IsNullOrEmpty(applicationSettings.InstallationSettings?.CertificateHashAlgorithm))
		{
			switch (applicationSettings.InstallationSettings.CertificateHashAlgorithm)
			{
			case "sha1":
				return 160;
			case "sha256":
				return 256;
			}
			if (TraceStackModuleInfo.IncludeWarning)
			{
				TraceStackModuleInfo.Warning("The configured InstallationSettings.CertificateHashAlgorithm is not supported! HashAlgorithm: " + applicationSettings.InstallationSettings.CertificateHashAlgorithm);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns null when there are no installation settings or when neither a hash algorithm nor a
	/// key length is set. Otherwise either field may still come out as 0.
	/// </summary>
	public static CertificateConfiguration GetCertificateConfigurationFromInstallSettings(IConfiguration applicationSettings)
	{
		if (applicationSettings.InstallationSettings == null)
		{
			return null;
		}
		if (string.IsNullOrEmpty(applicationSettings.InstallationSettings.CertificateHashAlgorithm) && applicationSettings.InstallationSettings.CertificateKeyLength == 0)
		{
			return null;
		}
		return new CertificateConfiguration
		{
			KeySize = GetKeySizeFromApplicationSettings(applicationSettings),
			HashSize = GetHashSizeFromApplicationSettings(applicationSettings)
		};
	}

	/// <summary>
	/// Rewrites cid.SubjectName in place; a null subject is left untouched.
	/// </summary>
	public static void ReplaceLocalhostInSubjectName(string hostName, CertificateIdentifier cid)
	{
		string subjectName = cid.SubjectName;
		if (subjectName != null)
		{
			cid.SubjectName = ReplaceLocalhostInSubjectName(hostName, subjectName);
		}
	}

	public static string ReplaceLocalhostInSubjectName(string hostName, string subjectName)
	{
		if (subjectName != null)
		{
			if (TraceStackModuleInfo.IncludeWarning && !subjectName.Contains("CN="))
			{
				TraceStackModuleInfo.Warning("SubjectName does not specify a CommonName. SubjectName: " + subjectName);
			}
			if (subjectName.Contains("DC=localhost"))
			{
				subjectName = subjectName.Replace("DC=localhost", "DC=" + hostName);
			}
			if (subjectName.Contains("@localhost"))
			{
				subjectName = subjectName.Replace("@localhost", "@" + hostName);
			}
		}
		return subjectName;
	}
}
