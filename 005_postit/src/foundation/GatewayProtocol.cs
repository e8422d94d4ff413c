namespace TORRELIO.AnybusNetGateway.Foundation
{
    /// <summary>
    /// Object ids, attributes and commands of the gateway's command channel (instance 1 each),
    /// shared by the host side and the gateway device.
    /// </summary>
    public static class GatewayProtocol
    {
        /// <summary>The instance of every command channel object.</summary>
        public const ushort InstanceId = 1;

        /// <summary>Bridge object: heartbeat, reset, start and stop of the mounted module.</summary>
        public const byte BridgeObjectId = 0x01;
        public const byte BridgeHeartbeatTimeoutAttribute = 1;
        public const byte BridgeMountedModuleStateAttribute = 2;
        public const byte BridgeResetCommand = 5;
        public const byte BridgeHeartbeatCommand = 0x10;
        public const byte BridgeStartCommand = 0x11;
        public const byte BridgeStopCommand = 0x12;

        /// <summary>ABCC message object: the TCP port of the ABCC message link.</summary>
        public const byte AbccMessageObjectId = 0x02;
        public const byte AbccMessageReceivePortAttribute = 1;

        /// <summary>ABCC IO data object: the UDP ports, trigger condition and sizes of process data.</summary>
        public const byte AbccIODataObjectId = 0x03;
        public const byte AbccIODataReceivePortAttribute = 1;
        public const byte AbccIODataTransmitPortAttribute = 2;
        public const byte AbccIODataTriggerConditionAttribute = 3;
        public const byte AbccIODataReadProcessDataSizeAttribute = 4;
        public const byte AbccIODataWriteProcessDataSizeAttribute = 5;

        /// <summary>Statistics object.</summary>
        public const byte StatisticsObjectId = 0x04;

        /// <summary>ABCC object on the host: the device sets the module state on every change.</summary>
        public const byte LocalAbccObjectId = 0x10;
        public const byte LocalAbccModuleStateAttribute = 1;
    }
}
