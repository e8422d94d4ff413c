/*
 * Builds one-line audit trace messages for secure channel events in a StringBuilder and writes
 * them through the shared stack trace. Each method checks the trace level first and returns before
 * building any string when its level is not enabled. Channel creation is written at Info level
 * with the endpoint's security mode and policy name and, for secured endpoints, certificate
 * subjects and thumbprints. Renewal is written only as an interface-call record at Verbose level.
 */
using System.Text;
using System.Globalization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Writes trace records related to security audit.
    /// 
    /// For internal use only. This API may changed without notice.
    /// </summary>
    public static class Audit
    {
        /// <summary>
        /// Traces that a secure channel was created successfully.
        /// </summary>
        public static void SecureChannelCreated(string implementationInfo, string endpointUrl, string secureChannelId, EndpointDescription endpoint, System.Security.Cryptography.X509Certificates.X509Certificate2 clientCertificate, System.Security.Cryptography.X509Certificates.X509Certificate2 serverCertificate)
        {
            // check the trace level.
            if (TraceBase<TraceStackModuleInfo>.Level < TraceModuleLevel.Info)
            {
                return;
            }

            // The message reads "SECURE CHANNEL CREATED [impl] [id] Connected To: url"; with
            // implementationInfo "A" and id "7" it starts "SECURE CHANNEL CREATED [A] [7]".
            var buffer = new StringBuilder();

            buffer.Append("SECURE CHANNEL CREATED");
            buffer.Append(" [");
            buffer.Append(implementationInfo);
            buffer.Append("] [");
            buffer.Append(secureChannelId);
            buffer.Append("]");
            buffer.Append(" Connected To: ");
            buffer.Append(endpointUrl);

            // A null endpoint leaves out the security bracket and both certificates, even when
            // certificates are passed.
            if (endpoint != null)
            {
                buffer.Append(" [");
                buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", endpoint.SecurityMode);
                buffer.Append("/");
                buffer.Append(SecurityProfiles.GetDisplayName(endpoint.SecurityPolicyUri));
                buffer.Append("/");
                buffer.Append("]");

                // Certificates are appended only for a mode other than None, and each null
                // certificate is skipped on its own.
                if (endpoint.SecurityMode != MessageSecurityMode.None)
                {
                    if (clientCertificate != null)
                    {
                        buffer.Append(" Client Certificate: [");
                        buffer.Append(clientCertificate.Subject);
                        buffer.Append("] [");
                        buffer.Append(clientCertificate.Thumbprint);
                        buffer.Append("]");
                    }

                    if (serverCertificate != null)
                    {
                        buffer.Append(" Server Certificate: [");
                        buffer.Append(serverCertificate.Subject);
                        buffer.Append("] [");
                        buffer.Append(serverCertificate.Thumbprint);
                        buffer.Append("]");
                    }
                }
            }

            TraceBase<TraceStackModuleInfo>.Info(buffer.ToString());
        }

        /// <summary>
        /// Traces that a secure channel was renewed successfully.
        /// </summary>
        public static void SecureChannelRenewed(string implementationInfo, string secureChannelId)
        {
            // check the trace level.
            if (TraceBase<TraceStackModuleInfo>.Level < TraceModuleLevel.Verbose)
            {
                return;
            }

            var buffer = new StringBuilder();

            buffer.Append("SECURE CHANNEL RENEWED");
            buffer.Append(" [");
            buffer.Append(implementationInfo);
            buffer.Append("] [");
            buffer.Append(secureChannelId);
            buffer.Append("]");

            // Passing the Verbose check is not enough here: if interface calls are not included,
            // the renewal buffer is built and then dropped unwritten.
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall(buffer.ToString());
            }
        }
    }
}
