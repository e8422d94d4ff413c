/*
 * Drives postit's AbccGateway through its full start-up against the Device from GatewayDevice over
 * loopback, then checks ADI mapping, heartbeats, process data, refused commands, loss of the
 * device, and shutdown. Host runs the start-up sequence in its constructor and records the offsets
 * the network instance reports for each mapped ADI. Every test starts a Device first, because the
 * gateway connects to it, and disposes both when done. All tests reuse the same fixed ports, so
 * disposing a Device and a gateway must free those ports; two tests check this by binding the
 * ports again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using GatewayDevice;
using postit.abcc;
using postit.applicationdata;
using postit.enums;
using postit.gateway;
using postit.message;
using Xunit;

namespace Tests
{
    /// <summary>
    /// postit's AbccGateway against the stand-in for the gateway device, over loopback.
    /// </summary>
    public class GatewayDeviceTests
    {
        /// <summary>
        /// Ports 27100 to 27103 differ from the 27400 range used by GatewayTests, so the two test
        /// classes can run at the same time.
        /// </summary>
        private const int CommandPort = 27100;
        private const int MessagePort = 27101;
        private const int DeviceDataPort = 27102;
        private const int HostDataPort = 27103;
        /// <summary>
        /// Milliseconds allowed for every wait in these tests.
        /// </summary>
        private const int Timeout = 5000;

        private static Device StartDevice()
        {
            // TextWriter.Null discards the device's own text output.
            var device = new Device(IPAddress.Loopback, CommandPort, MessagePort, DeviceDataPort, TextWriter.Null);
            device.Start();
            return device;
        }

        /// <summary>
        /// A host set up like the gateway library does it: alive counter (ADI 1, write) and its
        /// echo (2, read), then one channel: write run 3-6 and read run 7-10 (status IT to PLC,
        /// status PLC to IT, UINT16 type id, data); then sizes and setup complete, and waits for
        /// PROCESS_ACTIVE.
        /// </summary>
        private sealed class Host : IDisposable
        {
            public readonly AbccGateway Gateway;
            public readonly ApplicationDataInstance<byte> Alive = ApplicationDataFactory.NewUnsignedByteInstance(1);
            public readonly ApplicationDataInstance<byte> AliveEcho = ApplicationDataFactory.NewUnsignedByteInstance(2);
            public readonly ApplicationDataInstance<byte> HostRequest = ApplicationDataFactory.NewUnsignedByteInstance(3);
            public readonly ApplicationDataInstance<byte> HostAcknowledge = ApplicationDataFactory.NewUnsignedByteInstance(4);
            public readonly ApplicationDataInstance<ushort> HostTypeId = ApplicationDataFactory.NewUnsignedShortInstance(5);
            /// <summary>
            /// ADI 6 holds four bytes and ADI 10 holds six; every other ADI holds a single element.
            /// </summary>
            public readonly ApplicationDataInstance<byte> HostData = ApplicationDataFactory.NewUnsignedByteInstance(6, 4);
            public readonly ApplicationDataInstance<byte> PlcAnswer = ApplicationDataFactory.NewUnsignedByteInstance(7);
            public readonly ApplicationDataInstance<byte> PlcRequest = ApplicationDataFactory.NewUnsignedByteInstance(8);
            public readonly ApplicationDataInstance<ushort> PlcTypeId = ApplicationDataFactory.NewUnsignedShortInstance(9);
            public readonly ApplicationDataInstance<byte> PlcData = ApplicationDataFactory.NewUnsignedByteInstance(10, 6);
            /// <summary>
            /// Offsets are recorded in the order WriteAdiMapped and ReadAdiMapped fire, one per
            /// mapped ADI.
            /// </summary>
            public readonly List<int> WriteOffsets = new List<int>();
            public readonly List<int> ReadOffsets = new List<int>();

            public Host()
            {
                // Process data is sent every 20 ms and heartbeats every 100 ms, so every wait
                // below spans many cycles before Timeout.
                Gateway = new AbccGatewayBuilder
                {
                    RemoteAddress = IPAddress.Loopback,
                    LocalAddress = IPAddress.Loopback,
                    GatewayCommandChannelRemotePort = CommandPort,
                    AbccMessageChannelRemotePort = MessagePort,
                    AbccProcessDataChannelRemotePort = DeviceDataPort,
                    AbccProcessDataChannelLocalPort = HostDataPort,
                    AbccSendProcessDataInterval = 20,
                    HeartbeatInterval = 100,
                    MessageResponseTimeout = 2000,
                }.Build();
                try
                {
                    Abcc abcc = Gateway.Abcc;
                    // The handlers are subscribed before any mapping, so no mapping event is
                    // missed.
                    abcc.NetworkInstance.WriteAdiMapped += (sender, e) => WriteOffsets.Add(e.Offset.Value);
                    abcc.NetworkInstance.ReadAdiMapped += (sender, e) => ReadOffsets.Add(e.Offset.Value);
                    Gateway.AbccIODataInstance.SetTriggerCondition(1);
                    abcc.NetworkInstance.GetDataFormat();
                    // The mapping order sets the offsets. Write area: Alive 0, HostRequest 1,
                    // HostAcknowledge 2, HostTypeId 3 (two bytes), HostData 5 to 8, total 9. Read
                    // area: AliveEcho 0, PlcAnswer 1, PlcRequest 2, PlcTypeId 3, PlcData 5 to 10,
                    // total 11.
                    Map(true, Alive);
                    Map(false, AliveEcho);
                    foreach (IApplicationDataInstance adi in new IApplicationDataInstance[] { HostRequest, HostAcknowledge, HostTypeId, HostData }) Map(true, adi);
                    foreach (IApplicationDataInstance adi in new IApplicationDataInstance[] { PlcAnswer, PlcRequest, PlcTypeId, PlcData }) Map(false, adi);
                    // These sizes equal the area totals produced by the mapping above.
                    Gateway.AbccIODataInstance.SetReadProcessDataSize(11);
                    Gateway.AbccIODataInstance.SetWriteProcessDataSize(9);
                    // Marking setup complete lets the module advance, and the wait then allows up
                    // to Timeout for it to reach PROCESS_ACTIVE.
                    abcc.AnybusInstance.SetSetupComplete(true);
                    Assert.True(SpinWait.SpinUntil(() => abcc.State == State.PROCESS_ACTIVE, Timeout), "state " + abcc.State);
                }
                catch (Exception)
                {
                    // The caller's using block never receives a constructor that throws, so the
                    // gateway is disposed here before the exception leaves.
                    Gateway.Dispose();
                    throw;
                }
            }

            private void Map(bool writeArea, IApplicationDataInstance adi)
            {
                // Every ADI is registered with the application data before it is mapped.
                Gateway.Abcc.ApplicationData.Register(adi);
                if (writeArea) Gateway.Abcc.NetworkInstance.MapAdiWriteArea(adi);
                else Gateway.Abcc.NetworkInstance.MapAdiReadArea(adi);
            }

            public void Dispose()
            {
                Gateway.Dispose();
            }
        }

        [Fact]
        public void Gateway_ConnectsMapsAdisAndReachesProcessActive()
        {
            using (Device device = StartDevice())
            using (var host = new Host())
            {
                // The offsets are 0, 1, 2, 3, 5 because the type-id ADIs take two bytes, which
                // pushes the data ADIs to offset 5.
                Assert.Equal(new[] { 0, 1, 2, 3, 5 }, host.WriteOffsets);
                Assert.Equal(new[] { 0, 1, 2, 3, 5 }, host.ReadOffsets);
                // The device saw one channel and one start.
                Assert.Equal(1, device.ChannelCount);
                Assert.Equal(1, device.StartCount);
                Assert.Equal((byte) State.PROCESS_ACTIVE, device.ModuleState);
            }
        }

        [Fact]
        public void Heartbeats_AreAcknowledged()
        {
            using (Device device = StartDevice())
            using (var host = new Host())
            using (var acknowledged = new ManualResetEventSlim())
            {
                // This handler is subscribed after start-up; heartbeats keep coming every 100 ms,
                // so one is expected within Timeout.
                host.Gateway.HeartbeatAcknowledged += (sender, e) => acknowledged.Set();
                Assert.True(acknowledged.Wait(Timeout));
                Assert.True(device.HeartbeatCount > 0);
            }
        }

        [Fact]
        public void ProcessData_ReachesTheDeviceAndTheHost()
        {
            using (Device device = StartDevice())
            using (var host = new Host())
            {
                // 0x11 × (i + 1) gives 11 22 33 44, and these bytes must reach the device's copy
                // of ADI 6.
                for (int i = 0; i < 4; i++) host.HostData[i] = (byte) (0x11 * (i + 1));
                Assert.True(SpinWait.SpinUntil(() => device.GetWriteAreaAdi(6).SequenceEqual(new byte[] { 0x11, 0x22, 0x33, 0x44 }), Timeout));

                // The bytes 34 12, read little-endian, make 0x1234 in the host's PlcTypeId.
                device.SetReadAreaAdi(9, new byte[] { 0x34, 0x12 });
                Assert.True(SpinWait.SpinUntil(() => host.PlcTypeId[0] == 0x1234, Timeout));
            }
        }

        [Fact]
        public void RefusedCommand_ThrowsErrorResponseException()
        {
            using (Device device = StartDevice())
            using (var host = new Host())
            {
                // The device refuses this command, and the error code in its reply surfaces as
                // ErrorResponseException.
                var error = Assert.Throws<ErrorResponseException>(() => host.Gateway.Abcc.AnybusInstance.GetExceptionCode());
                Assert.Equal((byte) ErrorCode.INVALID_CMD_EXT_0, error.ErrorCode);
            }
        }

        [Fact]
        public void DeviceGoingAway_RaisesCommunicationErrorAndItsPortsCanBeBoundAgain()
        {
            // The device is not in a using block because it is disposed mid-test; the finally
            // disposes it too, in case Host's constructor throws first.
            Device device = StartDevice();
            try
            {
                using (var host = new Host())
                using (var failed = new ManualResetEventSlim())
                {
                    host.Gateway.CommunicationError += (sender, e) => failed.Set();
                    // Removing the device while the gateway runs must raise CommunicationError.
                    device.Dispose();
                    Assert.True(failed.Wait(Timeout));
                }
            }
            finally
            {
                device.Dispose();
            }

            // A new device that binds the same ports shows the old one released them.
            using (Device again = StartDevice())
            using (var host = new Host())
            {
                Assert.Equal((byte) State.PROCESS_ACTIVE, again.ModuleState);
            }
        }

        [Fact]
        public void GatewayDispose_SendsStopAndClosesTheLinks_ThenAHostCanReconnect()
        {
            using (Device device = StartDevice())
            {
                using (new Host())
                {
                    // The device sees the command link while the host exists.
                    Assert.True(device.CommandLinkConnected);
                }
                // Disposing the gateway sent exactly one stop; the command link may close a little
                // later, which is why the next check waits.
                Assert.Equal(1, device.StopCount);
                Assert.True(SpinWait.SpinUntil(() => !device.CommandLinkConnected, Timeout));

                using (new Host())
                {
                    // The same device accepts a second host and counts a second start.
                    Assert.Equal(2, device.StartCount);
                }
            }
        }
    }
}
