/*
 * Configures the base certificate validator for either a single endpoint or the whole application,
 * taking the stores and the own certificate from whichever is given.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaSchema;

namespace NormeTra.UaBase;

public class CertificateValidator : DefaultCertificateValidator
{
	/// <summary>
	/// A non-null endpoint supplies the trusted store, issuer store and certificate, while the
	/// rejected store always comes from application. A null settings leaves both check settings
	/// null, and validation results are cached.
	/// </summary>
	public CertificateValidator(ISecurityProvider securityProvider, ApplicationInstanceBase application, EndpointConfiguration endpoint, CertificateCheckSettings settings)
		: base(securityProvider, new CertificateValidatorSettings
		{
			TrustedStore = ((endpoint != null) ? endpoint.TrustedStore : application.TrustedStore),
			IssuersStore = ((endpoint != null) ? endpoint.IssuerStore : application.IssuerStore),
			RejectedStore = application.RejectedStore,
			ApplicationCertificate = ((endpoint != null) ? endpoint.Certificate : application.ApplicationCertificate),
			PerCertificateCheckSettings = settings?.PerCertificateSettings,
			DefaultCheckSettings = settings?.Default,
			CacheAfterValidation = true
		}, dumpFull: false)
	{
	}
}
