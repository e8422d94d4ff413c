// Stand-in for the gateway device: an object of the device (instance 1), built from postit's
// Local classes, which answer unknown instances, commands and attributes with error responses.
using System;
using postit.enums;
using postit.local;
using postit.message;

namespace GatewayDevice
{
    internal sealed class DeviceObject : Local<DeviceObject.Instance>
    {
        private readonly string name;
        private readonly Instance instance = new Instance();

        public DeviceObject(byte id, string name)
            : base(id)
        {
            this.name = name;
            Register(instance);
        }

        /// <summary>
        /// Adds an integer attribute (at most 4 bytes, little endian); a null getter or setter
        /// makes it not get-able or not set-able.
        /// </summary>
        public DeviceObject Attribute(byte id, DataType type, Func<uint> get, Action<uint> set)
        {
            instance.AddAttribute(id, type, get, set);
            return this;
        }

        public DeviceObject Command(byte code, Func<Message, Message> handler)
        {
            instance.AddCommand(code, handler);
            return this;
        }

        protected override LocalStatic CreateStatic()
        {
            return new LocalStatic.Builder()
                .SetNameCallback(() => name)
                .SetRevisionCallback(() => 1)
                .SetNumberOfInstancesCallback(NumberOfInstances)
                .SetHighestInstanceNoCallback(HighestInstanceNo)
                .Build();
        }

        internal sealed class Instance : LocalInstance
        {
            public Instance()
                : base(1)
            {
                Register(LocalCommand.NewInstance(CommandCode.GET_ATTRIBUTE, HandleGetAttribute));
                Register(LocalCommand.NewInstance(CommandCode.SET_ATTRIBUTE, HandleSetAttribute));
            }

            public void AddAttribute(byte id, DataType type, Func<uint> get, Action<uint> set)
            {
                var builder = new LocalAttribute.Builder().SetId(id).SetDataType(type);
                if (get != null)
                {
                    builder.SetGetter((output, index) =>
                    {
                        uint value = get();
                        for (int i = 0; i < type.Size; i++) output[i] = (byte) (value >> (8 * i));
                    });
                }
                if (set != null)
                {
                    builder.SetSetter((input, index) =>
                    {
                        uint value = 0;
                        for (int i = 0; i < type.Size; i++) value |= (uint) input[i] << (8 * i);
                        set(value);
                    });
                }
                Register(builder.Build());
            }

            public void AddCommand(byte code, Func<Message, Message> handler)
            {
                Register(LocalCommand.NewInstance(code, handler));
            }
        }
    }
}
