using System;
using postit.enums;
using postit.local;

namespace TORRELIO.AnybusNetGateway.Foundation
{
    /// <summary>
    /// The ABCC object on the host side of the command channel; the gateway reports the state of
    /// the mounted module to it.
    /// </summary>
    public class LocalAbcc : Local<LocalAbccInstance>
    {
        private const byte Revision = 1;
        private const string ObjectName = "ABCC";

        public LocalAbcc()
            : base(GatewayProtocol.LocalAbccObjectId)
        {
        }

        public void RegisterInstance(LocalAbccInstance instance)
        {
            Register(instance);
        }

        protected override LocalStatic CreateStatic()
        {
            return new LocalStatic.Builder()
                .SetNameCallback(() => ObjectName)
                .SetRevisionCallback(() => Revision)
                .SetNumberOfInstancesCallback(NumberOfInstances)
                .SetHighestInstanceNoCallback(HighestInstanceNo)
                .Build();
        }
    }

    /// <summary>
    /// The instance of the ABCC object: the module state, set by the gateway on every change.
    /// </summary>
    public class LocalAbccInstance : LocalInstance
    {
        /// <summary>
        /// Occurs when the module state has been set.
        /// </summary>
        public event EventHandler AbccStateChanged;

        /// <summary>
        /// Gets the module state id (see <see cref="State"/>).
        /// </summary>
        public byte AbccState { get; private set; }

        public LocalAbccInstance()
            : base(GatewayProtocol.InstanceId)
        {
            Register(LocalCommand.NewInstance(CommandCode.GET_ATTRIBUTE, HandleGetAttribute));
            Register(LocalCommand.NewInstance(CommandCode.SET_ATTRIBUTE, HandleSetAttribute));
            Register(new LocalAttribute.Builder()
                .SetId(GatewayProtocol.LocalAbccModuleStateAttribute)
                .SetDataType(DataType.UINT8)
                .SetGetter((output, index) => output[0] = AbccState)
                .SetSetter((input, index) => SetState(input[0]))
                .Build());
        }

        /// <summary>
        /// Reads the module state from the gateway's bridge object.
        /// </summary>
        public void UpdateState(RemoteBridge bridge)
        {
            SetState(bridge.GetMountedModuleState());
        }

        private void SetState(byte state)
        {
            AbccState = state;
            EventHandler handler = AbccStateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
