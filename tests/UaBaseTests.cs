/*
 * Checks SecurityProfiles, which maps OPC UA security policy URIs to short display names and back,
 * with separators such as underscores and hyphens dropped from the names.
 */
using NormeTra.UaBase;
using Xunit;

namespace Tests
{
    public class UaBaseTests
    {
        [Fact]
        public void SecurityProfiles_MapsDisplayNamesToUrisAndBack()
        {
            Assert.Equal("http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256", SecurityProfiles.GetUri("Basic256Sha256"));
            Assert.Equal("http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss", SecurityProfiles.GetUri("Aes256Sha256RsaPss"));
            Assert.Equal("PubSubAes128Ctr", SecurityProfiles.GetDisplayName("http://opcfoundation.org/UA/SecurityPolicy#PubSub-Aes128-CTR"));

            var names = SecurityProfiles.GetDisplayNames();
            Assert.Contains("None", names);
            Assert.Contains("Https", names);
            // The round trip holds for every listed name, so each display name maps to exactly one
            // URI and back.
            foreach (var name in names)
            {
                Assert.Equal(name, SecurityProfiles.GetDisplayName(SecurityProfiles.GetUri(name)));
            }
        }

        [Fact]
        public void SecurityProfiles_UnknownNamesAndUrisGiveNull()
        {
            // Lookups are exact: a lowercase name that is not listed and an unlisted policy URI
            // both return null.
            Assert.Null(SecurityProfiles.GetUri("basic256"));
            Assert.Null(SecurityProfiles.GetDisplayName("http://opcfoundation.org/UA/SecurityPolicy#Basic512"));
        }
    }
}
