using postit.remote;

namespace TORRELIO.AnybusNetGateway.Foundation
{
    /// <summary>
    /// The gateway's statistics object.
    /// </summary>
    public class RemoteStatistics : Remote
    {
        public RemoteStatistics(CommandChannel commandChannel)
            : base(GatewayProtocol.StatisticsObjectId, commandChannel)
        {
        }
    }

    /// <summary>
    /// The instance of the statistics object.
    /// </summary>
    public class RemoteStatisticsInstance : RemoteInstance<RemoteStatistics>
    {
        public RemoteStatisticsInstance(RemoteStatistics statistics)
            : base(GatewayProtocol.InstanceId, statistics)
        {
        }
    }
}
