using System.Net;
using TORRELIO.AnybusNetGateway.Foundation;
using TORRELIO.Common;
using TORRELIO.AnybusNetGateway.Properties;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides methods for writing gateway log entries.
    /// </summary>
    public class GatewayEventLogger : EnumDescriptionEventLogger<GatewayEventId>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GatewayEventLogger"/> class.
        /// </summary>
        /// <param name="ipAddress">
        /// The IP address.
        /// </param>
        public GatewayEventLogger(IPAddress ipAddress)
            : base(string.Format(Resources.GatewayEventLog_LogSource, ipAddress.ToString()), Resources.GatewayEventLog_LogName)
        {
        }
    }
}
