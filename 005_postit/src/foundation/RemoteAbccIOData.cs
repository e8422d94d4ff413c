using postit.remote;

namespace TORRELIO.AnybusNetGateway.Foundation
{
    /// <summary>
    /// The gateway's ABCC IO data object.
    /// </summary>
    public class RemoteAbccIOData : Remote
    {
        public RemoteAbccIOData(CommandChannel commandChannel)
            : base(GatewayProtocol.AbccIODataObjectId, commandChannel)
        {
        }
    }

    /// <summary>
    /// The instance of the ABCC IO data object: UDP ports, trigger condition and process data sizes.
    /// </summary>
    public class RemoteAbccIODataInstance : RemoteInstance<RemoteAbccIOData>
    {
        /// <summary>
        /// The default trigger condition: process data is sent on every cycle.
        /// </summary>
        public const byte DefaultTriggerCondition = 1;

        public RemoteAbccIODataInstance(RemoteAbccIOData abccIOData)
            : base(GatewayProtocol.InstanceId, abccIOData)
        {
        }

        public void SetReceivePortNumber(ushort port)
        {
            SetAttribute(GatewayProtocol.AbccIODataReceivePortAttribute, port);
        }

        public void SetTransmitPortNumber(ushort port)
        {
            SetAttribute(GatewayProtocol.AbccIODataTransmitPortAttribute, port);
        }

        public void SetTriggerCondition(byte condition)
        {
            SetAttribute(GatewayProtocol.AbccIODataTriggerConditionAttribute, condition);
        }

        public void SetReadProcessDataSize(ushort size)
        {
            SetAttribute(GatewayProtocol.AbccIODataReadProcessDataSizeAttribute, size);
        }

        public void SetWriteProcessDataSize(ushort size)
        {
            SetAttribute(GatewayProtocol.AbccIODataWriteProcessDataSizeAttribute, size);
        }
    }
}
