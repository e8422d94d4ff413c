// Stand-in for the gateway device (and, through Plc, the PLC behind it). It plays the device's
// side of the project's gateway protocol: the command link (TCP), the ABCC
// message link (TCP) and process data (UDP). The host always connects; the device listens.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using postit.abcc;
using postit.anybus;
using postit.enums;
using postit.message;
using postit.network;
using TORRELIO.AnybusNetGateway.Foundation;

namespace GatewayDevice
{
    public sealed class Device : IDisposable
    {
        private const int PushTimeoutMs = 2000;

        private readonly IPAddress address;
        private readonly int commandPort;
        private readonly int defaultMessagePort;
        private readonly int defaultDataPort;
        private readonly TextWriter log;
        private readonly object sync = new object();
        private readonly LocalHandler commandObjects = new LocalHandler();
        private readonly LocalHandler messageObjects = new LocalHandler();
        private readonly Plc plc = new Plc();

        private TcpListener commandListener;
        private FrameLink commandLink;
        private TcpListener messageListener;
        private FrameLink messageLink;
        private UdpClient udp;
        private IPEndPoint hostDataEndPoint;
        private readonly BlockingCollection<Action> pushes = new BlockingCollection<Action>();
        private bool disposed;

        // Set by the host over the command link.
        private uint heartbeatTimeout;
        private ushort messagePort;
        private ushort receivePort;
        private ushort transmitPort;
        private byte triggerCondition;
        private ushort readSize;
        private ushort writeSize;

        // The module.
        private byte moduleState;
        private bool setupComplete;
        private bool startSequencePending;
        private bool awaitingFirstDatagram;
        private byte sequence;
        private int heartbeatCount;
        private int startCount;
        private int stopCount;

        public Device(IPAddress address, int commandPort, int messagePort, int dataPort, TextWriter log)
        {
            this.address = address;
            this.commandPort = commandPort;
            defaultMessagePort = messagePort;
            defaultDataPort = dataPort;
            this.log = TextWriter.Synchronized(log ?? TextWriter.Null);
            AliveEcho = true;
            Acknowledge = true;
            ResetSettings();

            commandObjects.Register(new DeviceObject(GatewayProtocol.BridgeObjectId, "Bridge")
                .Attribute(GatewayProtocol.BridgeHeartbeatTimeoutAttribute, DataType.UINT32, () => heartbeatTimeout, value => heartbeatTimeout = value)
                .Attribute(GatewayProtocol.BridgeMountedModuleStateAttribute, DataType.UINT8, () => moduleState, null)
                .Command(GatewayProtocol.BridgeResetCommand, HandleReset)
                .Command(GatewayProtocol.BridgeHeartbeatCommand, HandleHeartbeat)
                .Command(GatewayProtocol.BridgeStartCommand, HandleStart)
                .Command(GatewayProtocol.BridgeStopCommand, HandleStop));
            commandObjects.Register(new DeviceObject(GatewayProtocol.AbccMessageObjectId, "ABCC message")
                .Attribute(GatewayProtocol.AbccMessageReceivePortAttribute, DataType.UINT16, () => this.messagePort, value => this.messagePort = (ushort) value));
            commandObjects.Register(new DeviceObject(GatewayProtocol.AbccIODataObjectId, "ABCC IO data")
                .Attribute(GatewayProtocol.AbccIODataReceivePortAttribute, DataType.UINT16, () => receivePort, value => receivePort = (ushort) value)
                .Attribute(GatewayProtocol.AbccIODataTransmitPortAttribute, DataType.UINT16, () => transmitPort, value => transmitPort = (ushort) value)
                .Attribute(GatewayProtocol.AbccIODataTriggerConditionAttribute, DataType.UINT8, () => triggerCondition, value => triggerCondition = (byte) value)
                .Attribute(GatewayProtocol.AbccIODataReadProcessDataSizeAttribute, DataType.UINT16, () => readSize, value => readSize = (ushort) value)
                .Attribute(GatewayProtocol.AbccIODataWriteProcessDataSizeAttribute, DataType.UINT16, () => writeSize, value => writeSize = (ushort) value));
            commandObjects.Register(new DeviceObject(GatewayProtocol.StatisticsObjectId, "Statistics"));

            // The message link objects are the ones postit's Abcc reaches (same ids as the host's).
            messageObjects.Register(new DeviceObject(Anybus.OBJECT_ID, "Anybus")
                .Attribute(AnybusInstance.Attribute.SETUP_COMPLETE, DataType.BOOL, () => setupComplete ? 1u : 0u, SetSetupComplete));
            // The network object always reports EtherNet/IP as its network type in this stub,
            // unlike a real Anybus CompactCom module, whose network object reports the network of
            // the module actually mounted.
            messageObjects.Register(new DeviceObject(Network.OBJECT_ID, "Network")
                .Attribute(NetworkInstance.Attribute.NETWORK_TYPE, DataType.UINT16, () => (uint) NetworkType.EtherNetIP, null)
                .Attribute(NetworkInstance.Attribute.DATA_FORMAT, DataType.ENUM, () => BigEndian ? NetworkInstance.BigEndianDataFormat : NetworkInstance.LittleEndianDataFormat, null)
                .Command((byte) NetworkInstance.CommandCode.MAP_ADI_WRITE_AREA_COMMAND, command => HandleMap(command, true))
                .Command((byte) NetworkInstance.CommandCode.MAP_ADI_READ_AREA_COMMAND, command => HandleMap(command, false)));
        }

        /// <summary>Raised for each message the host posted and the stand-in recorded.</summary>
        public event EventHandler<MessageRecordedEventArgs> MessageRecorded;

        /// <summary>Echo the alive counter (default true); off makes the host's alive timeout expire.</summary>
        public bool AliveEcho { get; set; }

        /// <summary>Acknowledge the host's messages (default true); off makes PostMessage time out.</summary>
        public bool Acknowledge { get; set; }

        /// <summary>Report the big endian data format (1) instead of little endian (0), and use it for
        /// the message type ids; set before the host starts.</summary>
        public bool BigEndian { get { return plc.BigEndian; } set { plc.BigEndian = value; } }

        public byte ModuleState { get { lock (sync) return moduleState; } }
        public bool CommandLinkConnected { get { lock (sync) return commandLink != null; } }
        public int ChannelCount { get { lock (sync) return plc.ChannelCount; } }
        public int HeartbeatCount { get { return Volatile.Read(ref heartbeatCount); } }
        public int StartCount { get { return Volatile.Read(ref startCount); } }
        public int StopCount { get { return Volatile.Read(ref stopCount); } }

        /// <summary>Listens for the command link.</summary>
        public void Start()
        {
            commandListener = new TcpListener(address, commandPort);
            commandListener.Start();
            StartThread("command link", AcceptCommandLinks);
            StartThread("state pushes", () =>
            {
                foreach (Action push in pushes.GetConsumingEnumerable()) push();
            });
        }

        /// <summary>The stand-in going away: closes the listeners, the links and the UDP socket.</summary>
        public void Dispose()
        {
            lock (sync)
            {
                disposed = true;
                pushes.CompleteAdding();
                if (commandListener != null) commandListener.Stop();
                if (commandLink != null) commandLink.Dispose();
                ResetModule();
            }
        }

        /// <summary>
        /// The PLC sends a message on a channel: type id (if the channel has that ADI), data (zero
        /// padded) and its request flag go out in one datagram.
        /// </summary>
        public void SendMessage(int channel, ushort typeId, byte[] data)
        {
            lock (sync)
            {
                plc.PutMessage(channel, typeId, data);
                log.WriteLine("PLC message on channel {0}: type {1}, data {2}", channel, typeId, Hex(data));
                SendDatagram();
            }
        }

        /// <summary>Sets the module state (a valid state id), pushes it to the host and uses it in datagrams.</summary>
        public void SetModuleState(byte state)
        {
            State name = State.GetById(state);
            lock (sync)
            {
                log.WriteLine("module state {0} ({1})", state, name);
                ChangeState(state);
                SendDatagram();
            }
        }

        /// <summary>The bytes of an ADI in the write area (host to PLC), by ADI number.</summary>
        public byte[] GetWriteAreaAdi(ushort adiNumber)
        {
            lock (sync) return plc.GetWriteAdi(adiNumber);
        }

        /// <summary>Writes the bytes of an ADI in the read area (PLC to host), by ADI number, and sends them.</summary>
        public void SetReadAreaAdi(ushort adiNumber, byte[] value)
        {
            lock (sync)
            {
                plc.SetReadAdi(adiNumber, value);
                SendDatagram();
            }
        }

        /// <summary>
        /// The device's loops run on their own threads, so they don't compete with the host for
        /// thread pool threads when both run in one process.
        /// </summary>
        private static void StartThread(string name, ThreadStart body)
        {
            new Thread(body) { IsBackground = true, Name = name }.Start();
        }

        private void AcceptCommandLinks()
        {
            while (true)
            {
                TcpClient client;
                try { client = commandListener.AcceptTcpClient(); }
                catch (Exception) { return; }

                var link = new FrameLink(client, commandObjects.HandleReceivedCommand, (command, response) => Answered("command", command, response));
                lock (sync)
                {
                    if (disposed) { link.Dispose(); return; }
                    commandLink = link;
                }
                log.WriteLine("command link connected from {0}", link.RemoteAddress);
                link.Run();
                log.WriteLine("command link closed");
                lock (sync)
                {
                    commandLink = null;
                    ResetModule();
                    ResetSettings();
                }
            }
        }

        private void AcceptMessageLinks(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }

                var link = new FrameLink(client, messageObjects.HandleReceivedCommand, (command, response) => Answered("message", command, response));
                lock (sync)
                {
                    if (messageListener != listener) { link.Dispose(); return; }
                    messageLink = link;
                }
                log.WriteLine("message link connected");
                link.Run();
                log.WriteLine("message link closed");
            }
        }

        private void ReceiveDatagrams(UdpClient socket)
        {
            while (true)
            {
                byte[] datagram;
                try
                {
                    var sender = new IPEndPoint(IPAddress.Any, 0);
                    datagram = socket.Receive(ref sender);
                }
                catch (SocketException exception) when (exception.SocketErrorCode == SocketError.ConnectionReset) { continue; }
                catch (Exception) { return; }

                MessageRecordedEventArgs[] recorded;
                lock (sync)
                {
                    if (udp != socket) return;
                    if (datagram.Length < 1) continue;
                    recorded = plc.OnHostData(datagram, AliveEcho, Acknowledge).ToArray();
                    foreach (MessageRecordedEventArgs message in recorded)
                    {
                        log.WriteLine("IT message on channel {0}: type {1}, data {2}", message.Channel,
                            message.TypeId.HasValue ? message.TypeId.Value.ToString() : "-", Hex(message.Data));
                    }
                    SendDatagram();
                    if (awaitingFirstDatagram)
                    {
                        awaitingFirstDatagram = false;
                        ChangeState(State.WAIT_PROCESS);
                        ChangeState(State.PROCESS_ACTIVE);
                    }
                }
                EventHandler<MessageRecordedEventArgs> handler = MessageRecorded;
                foreach (MessageRecordedEventArgs message in recorded)
                {
                    if (handler != null) handler(this, message);
                }
            }
        }

        /// <summary>Sends [seq][state][read area] to the host; called under the lock.</summary>
        private void SendDatagram()
        {
            if (udp == null) return;
            byte[] datagram = new[] { ++sequence, moduleState }.Concat(plc.ReadArea).ToArray();
            try { udp.Send(datagram, datagram.Length, hostDataEndPoint); }
            catch (Exception exception) { log.WriteLine("process data not sent: {0}", exception.Message); }
        }

        private Message HandleHeartbeat(Message command)
        {
            Interlocked.Increment(ref heartbeatCount);
            return command.NewResponse();
        }

        private Message HandleReset(Message command)
        {
            lock (sync)
            {
                // A module restart that keeps its configuration: the state sequence starts again
                // once this response is sent.
                if (setupComplete) startSequencePending = true;
                else moduleState = State.SETUP;
            }
            return command.NewResponse();
        }

        private Message HandleStart(Message command)
        {
            lock (sync)
            {
                Interlocked.Increment(ref startCount);
                if (messageListener == null)
                {
                    try
                    {
                        messageListener = new TcpListener(address, messagePort);
                        messageListener.Start();
                        udp = new UdpClient(new IPEndPoint(address, receivePort));
                    }
                    catch (SocketException exception)
                    {
                        log.WriteLine("start failed: {0}", exception.Message);
                        ResetModule();
                        return command.NewErrorResponse(ErrorCode.OUT_OF_RESOURCES);
                    }
                    hostDataEndPoint = new IPEndPoint(commandLink.RemoteAddress, transmitPort);
                    TcpListener listener = messageListener;
                    UdpClient socket = udp;
                    StartThread("message link", () => AcceptMessageLinks(listener));
                    StartThread("process data", () => ReceiveDatagrams(socket));
                }
            }
            return command.NewResponse();
        }

        private Message HandleStop(Message command)
        {
            Interlocked.Increment(ref stopCount);
            lock (sync) ResetModule();
            return command.NewResponse();
        }

        private void SetSetupComplete(uint value)
        {
            lock (sync)
            {
                if (value == 1 && !setupComplete)
                {
                    setupComplete = true;
                    startSequencePending = true;
                }
            }
        }

        private Message HandleMap(Message command, bool inWriteArea)
        {
            if (command.Data.Count < 4) return command.NewErrorResponse(ErrorCode.NOT_ENOUGH_DATA);
            DataType type = DataType.Values.FirstOrDefault(candidate => (int) candidate == command.Data[0]);
            if (type == null || command.Data[1] == 0) return command.NewErrorResponse(ErrorCode.OUT_OF_RANGE);
            var number = (ushort) (command.CmdExt[0] | command.CmdExt[1] << 8);
            lock (sync)
            {
                if (setupComplete) return command.NewErrorResponse(ErrorCode.INVALID_STATE);
                int offset = plc.Map(inWriteArea, number, type, command.Data[1]);
                return command.NewResponse((byte) offset);
            }
        }

        /// <summary>Logs an answered frame, then starts the state sequence if it asked for that.</summary>
        private void Answered(string link, Message command, Message response)
        {
            log.WriteLine("{0}: object 0x{1:X2} instance {2} command 0x{3:X2} ext {4} data {5} -> {6}", link,
                command.DestinationObjectId, command.InstanceId, command.CommandCode, Hex(command.CmdExt), Hex(command.Data),
                response.Error ? "error " + Hex(response.Data) : "ok " + Hex(response.Data));
            lock (sync)
            {
                if (!startSequencePending) return;
                startSequencePending = false;
                awaitingFirstDatagram = true;
                ChangeState(State.NW_INIT);
            }
        }

        /// <summary>Sets the module state and pushes it to the host's LocalAbcc, in order; called under the lock.</summary>
        private void ChangeState(byte state)
        {
            moduleState = state;
            FrameLink link = commandLink;
            if (link == null || disposed) return;
            pushes.Add(() => PushState(link, state));
        }

        private void PushState(FrameLink link, byte state)
        {
            Message command = new Message.Builder()
                .SetDestinationObjectId(GatewayProtocol.LocalAbccObjectId)
                .SetInstanceId(GatewayProtocol.InstanceId)
                .SetCommandFlag(true)
                .SetCommandCode(CommandCode.SET_ATTRIBUTE)
                .SetCmdExt(new byte[] { GatewayProtocol.LocalAbccModuleStateAttribute, 0 })
                .SetData(new[] { state })
                .Build();
            try
            {
                Message response = link.SendCommand(command, PushTimeoutMs);
                log.WriteLine("state {0} ({1}) pushed -> {2}", state, State.GetById(state), response.Error ? "error " + Hex(response.Data) : "ok");
            }
            catch (Exception exception)
            {
                log.WriteLine("state {0} not pushed: {1}", state, exception.Message);
            }
        }

        /// <summary>STOP, or the command link closed: the module links close and setup starts over; called under the lock.</summary>
        private void ResetModule()
        {
            if (messageListener != null) messageListener.Stop();
            messageListener = null;
            if (messageLink != null) messageLink.Dispose();
            messageLink = null;
            if (udp != null) udp.Close();
            udp = null;
            moduleState = State.SETUP;
            setupComplete = false;
            startSequencePending = false;
            awaitingFirstDatagram = false;
            sequence = 0;
            plc.Clear();
        }

        private void ResetSettings()
        {
            heartbeatTimeout = 0;
            messagePort = (ushort) defaultMessagePort;
            receivePort = (ushort) defaultDataPort;
            transmitPort = (ushort) defaultDataPort;
            triggerCondition = 0;
            readSize = 0;
            writeSize = 0;
        }

        private static string Hex(System.Collections.Generic.IEnumerable<byte> bytes)
        {
            string hex = string.Concat(bytes.Select(value => value.ToString("X2")));
            return hex.Length == 0 ? "-" : hex;
        }
    }
}
