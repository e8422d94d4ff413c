/*
 * Each public method forwards to one private BridgeInstance, which sends the request through its
 * RemoteInstance base. The heartbeat timeout and module state travel as attributes, while reset,
 * start, stop and heartbeat all go through Execute as data-less commands.
 */
using postit.message;
using postit.remote;
using TORRELIO.Common;

namespace TORRELIO.AnybusNetGateway.Foundation
{
    /// <summary>
    /// The gateway's bridge object: heartbeat, and reset, start and stop of the mounted module.
    /// </summary>
    public class RemoteBridge : Remote
    {
        private readonly BridgeInstance instance;

        public RemoteBridge(CommandChannel commandChannel)
            : base(GatewayProtocol.BridgeObjectId, commandChannel)
        {
            // One instance, created here, serves every call for the object's lifetime.
            instance = new BridgeInstance(this);
        }

        public void SetHeartbeatTimeout(uint timeoutMs)
        {
            instance.SetHeartbeatTimeout(timeoutMs);
        }

        public byte GetMountedModuleState()
        {
            return instance.GetMountedModuleState();
        }

        public void ResetMountedModule()
        {
            instance.Execute(GatewayProtocol.BridgeResetCommand);
        }

        public void Start()
        {
            instance.Execute(GatewayProtocol.BridgeStartCommand);
        }

        public void Stop()
        {
            instance.Execute(GatewayProtocol.BridgeStopCommand);
        }

        public void HeartBeat()
        {
            instance.Execute(GatewayProtocol.BridgeHeartbeatCommand);
        }

        private class BridgeInstance : RemoteInstance<RemoteBridge>
        {
            public BridgeInstance(RemoteBridge bridge)
                : base(GatewayProtocol.InstanceId, bridge)
            {
            }

            public void SetHeartbeatTimeout(uint timeoutMs)
            {
                // Four bytes hold the whole uint timeout, filled in by Converter.GetBytes in
                // whatever byte order it writes.
                var data = new byte[4];
                Converter.GetBytes(data, timeoutMs);
                SetAttribute(GatewayProtocol.BridgeHeartbeatTimeoutAttribute, data);
            }

            public byte GetMountedModuleState()
            {
                // Only the first byte of the attribute data is returned as the state; an empty
                // result throws instead of giving a default.
                return GetEnumValueAttribute(GatewayProtocol.BridgeMountedModuleStateAttribute)[0];
            }

            /// <summary>
            /// Sends a command that carries no data and expects an empty response.
            /// </summary>
            public void Execute(byte commandCode)
            {
                var command = new Message.Builder();
                // The command extension is two zero bytes and the data is empty, so the command
                // code alone tells reset, start, stop and heartbeat apart.
                command.SetCmdExt(new byte[] {0, 0});
                command.SetCommandCode(commandCode);
                command.SetData(new byte[0]);

                Message rsp = SendCommandReceiveResponse(command.Build());

                // The first data byte of an error response goes into ErrorResponseException; a
                // response without the error flag is accepted whatever data it holds.
                if (rsp.Error)
                {
                    throw new ErrorResponseException(rsp.Data[0], null);
                }
            }
        }
    }
}
