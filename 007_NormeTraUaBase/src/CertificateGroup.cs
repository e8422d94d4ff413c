/*
 * Plain configuration model for a named certificate group: its trusted and issuer store locations
 * plus a list of certificate entries, each identifying one certificate by store path, subject
 * name, thumbprint and domains, along with its key and hash algorithms.
 */
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    public class CertificateGroup
    {
        public string Name { get; set; }

        public string TrustedStoreLocation { get; set; }

        public string IssuersStoreLocation { get; set; }

        public IList<CertificateType> CertificateTypes { get; set; }

        public class CertificateType
        {
            public NodeId Id { get; set; }

            public string StorePath { get; set; }

            public string SubjectName { get; set; }

            public string Thumbprint { get; set; }

            public IList<string> Domains { get; set; }

            public PublicKeyAlgorithm PublicKeyAlgorithm { get; set; }

            public HashAlgorithm HashAlgorithm { get; set; }
        }
    }
}
