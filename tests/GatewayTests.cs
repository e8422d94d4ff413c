/*
 * Tests the gateway library through GatewayBuilder and IGateway as an application uses it, against
 * the Device from GatewayDevice over loopback. The tests cover status changes on start, reset,
 * stop and error; posting and receiving messages on one channel; heartbeats and alive timeouts;
 * the byte order of every parameter type; event logging; and embedded assemblies. Rig builds a
 * gateway with one channel, starts the device and then the gateway, and collects status changes,
 * received messages and the messages the device records. xUnit creates a new GatewayTests for each
 * test and disposes it afterwards, so each test gets its own log folder through EVENTLOG_DIR.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GatewayDevice;
using postit.enums;
using TORRELIO.AnybusNetGateway;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The gateway library through GatewayBuilder and IGateway, as an application uses it, against
    /// the stand-in for the gateway device over loopback.
    /// </summary>
    public class GatewayTests : IDisposable
    {
        /// <summary>
        /// Milliseconds allowed for every wait.
        /// </summary>
        private const int Timeout = 5000;
        // Status changes made by a start: Disconnected -> Connected -> PreOperational -> Operational.
        private const int StartChanges = 3;
        /// <summary>
        /// Type ids of the channel's two send messages and two receive messages.
        /// </summary>
        private const ushort SendA = 0x0102, SendB = 0x0201, ReceiveA = 0x0304, ReceiveB = 0x0403;

        /// <summary>
        /// Basic is a ushort followed by a 4-character string, 6 bytes in all; Small is a single
        /// byte.
        /// </summary>
        private static readonly ParameterCollection Basic = ParameterCollection.EmptyCollection.AddParameter(typeof(ushort)).AddParameter(typeof(string), 4);
        private static readonly ParameterCollection Small = ParameterCollection.EmptyCollection.AddParameter(typeof(byte));

        /// <summary>
        /// Saved so that Dispose can restore the variable for later tests.
        /// </summary>
        private readonly string previousLogFolder = Environment.GetEnvironmentVariable("EVENTLOG_DIR");
        private readonly string logFolder = Path.Combine(Path.GetTempPath(), "gateway-tests-" + Guid.NewGuid().ToString("N"));
        // GatewayBuilder turns process-wide event logging on; it is turned off again afterwards.
        private readonly bool loggingWasEnabled = TORRELIO.Common.EventLogger.Enabled;

        public GatewayTests()
        {
            // Set before any Rig is built, so the logger the gateway starts writes into logFolder.
            Environment.SetEnvironmentVariable("EVENTLOG_DIR", logFolder);
        }

        public void Dispose()
        {
            if (!loggingWasEnabled && TORRELIO.Common.EventLogger.Enabled) TORRELIO.Common.EventLogger.StopLogging();
            Environment.SetEnvironmentVariable("EVENTLOG_DIR", previousLogFolder);
            // An IOException here, such as a folder that was never created, is ignored.
            try { Directory.Delete(logFolder, true); } catch (IOException) { }
        }

        /// <summary>
        /// A gateway with one channel (send types SendA and SendB, receive types ReceiveA and
        /// ReceiveB), the stand-in device on the same ports, and what both of them report.
        /// </summary>
        private sealed class Rig : IDisposable
        {
            public readonly IGateway Gateway;
            public Device Device { get; private set; }
            /// <summary>
            /// Status changes are added from gateway events on other threads, so every access to
            /// the list takes a lock on it.
            /// </summary>
            public readonly List<Tuple<GatewayStatus, GatewayStatus>> Changes = new List<Tuple<GatewayStatus, GatewayStatus>>();
            /// <summary>
            /// BlockingCollections let a test wait up to Timeout for events raised on other
            /// threads.
            /// </summary>
            public readonly BlockingCollection<MessageReceivedEventArgs> Received = new BlockingCollection<MessageReceivedEventArgs>();
            /// <summary>
            /// Only the per-message handler for ReceiveA adds here, while Received gets every
            /// message.
            /// </summary>
            public readonly BlockingCollection<MessageReceivedEventArgs> HandledForA = new BlockingCollection<MessageReceivedEventArgs>();
            public readonly BlockingCollection<MessageRecordedEventArgs> Recorded = new BlockingCollection<MessageRecordedEventArgs>();
            private readonly bool bigEndian;

            /// <summary>
            /// messageA replaces Basic for both SendA and ReceiveA, bigEndian is passed to the
            /// device, and the two start flags let a test drive start-up itself.
            /// </summary>
            public Rig(ParameterCollection messageA = null, bool bigEndian = false, bool startDevice = true, bool startGateway = true)
            {
                this.bigEndian = bigEndian;
                // Ports 27400 to 27403 match the device made in StartDevice;
                // AliveAcknowledgmentTimeout 500 and MessageAcknowledgmentTimeout 1000 set the
                // delays that the timing tests measure.
                var builder = new GatewayBuilder(IPAddress.Loopback)
                {
                    ConnectionPort = 27400, MessagePort = 27401, RemoteDataPort = 27402, LocalDataPort = 27403,
                    HeartbeatInterval = 100, GatewayHeartbeatTimeout = 1000, DataSendInterval = 20,
                    MessageAcknowledgmentTimeout = 1000, AliveAcknowledgmentTimeout = 500,
                };
                builder.AddMessageChannel(
                    SendMessageCollection.EmptyCollection.AddMessage(SendA, messageA ?? Basic).AddMessage(SendB, Small),
                    ReceiveMessageCollection.EmptyCollection.AddMessage(ReceiveA, messageA ?? Basic, (sender, e) => HandledForA.Add(e)).AddMessage(ReceiveB, Small));
                Gateway = builder.ToGateway();
                // Subscribed before start, so no status change is missed.
                Gateway.GatewayStatusChanged += (sender, e) => { lock (Changes) Changes.Add(Tuple.Create(e.OldStatus, e.NewStatus)); };
                Channel.MessageReceived += (sender, e) => Received.Add(e);
                try
                {
                    if (startDevice) StartDevice();
                    if (startGateway) StartGateway();
                }
                catch
                {
                    // The caller's using block never gets a rig whose constructor throws, so
                    // whatever already started is disposed here.
                    Dispose();
                    throw;
                }
            }

            public IMessageChannel Channel { get { return Gateway.Channels[0]; } }

            public void StartDevice()
            {
                // The device is made here and not in the constructor, so a test can try the
                // gateway with no device running.
                Device = new Device(IPAddress.Loopback, 27400, 27401, 27402, TextWriter.Null) { BigEndian = bigEndian };
                Device.MessageRecorded += (sender, e) => Recorded.Add(e);
                Device.Start();
            }

            public void StartGateway()
            {
                Gateway.Start();
                // Waits for Operational so that every test begins in that state.
                WaitFor(GatewayStatus.Operational);
            }

            public void WaitFor(GatewayStatus status)
            {
                Assert.True(SpinWait.SpinUntil(() => Gateway.GatewayStatus == status, Timeout), "status " + Gateway.GatewayStatus + ", expected " + status);
            }

            public Tuple<GatewayStatus, GatewayStatus>[] ChangesSince(int index)
            {
                // Skipping index entries returns only the later changes; StartChanges, for
                // example, skips the three made by a start.
                lock (Changes) return Changes.Skip(index).ToArray();
            }

            public void Dispose()
            {
                Gateway.Dispose();
                // Device is still null when the rig was built with startDevice false and
                // StartDevice was never called.
                if (Device != null) Device.Dispose();
            }
        }

        private static Tuple<GatewayStatus, GatewayStatus> Change(GatewayStatus from, GatewayStatus to)
        {
            return Tuple.Create(from, to);
        }

        private static T Take<T>(BlockingCollection<T> collection)
        {
            T item;
            // Fails the test when nothing arrives within Timeout.
            Assert.True(collection.TryTake(out item, Timeout), "nothing arrived");
            return item;
        }

        [Fact]
        public void Start_GoesThroughConnectedAndPreOperationalToOperational()
        {
            using (var rig = new Rig(startGateway: false))
            {
                Assert.Equal(GatewayStatus.Disconnected, rig.Gateway.GatewayStatus);
                rig.StartGateway();

                Assert.Equal(new[]
                {
                    Change(GatewayStatus.Disconnected, GatewayStatus.Connected),
                    Change(GatewayStatus.Connected, GatewayStatus.PreOperational),
                    Change(GatewayStatus.PreOperational, GatewayStatus.Operational),
                }, rig.ChangesSince(0));
                // The configured ports are reported back unchanged.
                Assert.Equal(new[] { 27400, 27401, 27402, 27403 },
                    new[] { rig.Gateway.ConnectionPort, rig.Gateway.MessagePort, rig.Gateway.RemoteDataPort, rig.Gateway.LocalDataPort });
            }
        }

        [Fact]
        public void PostMessage_ReachesThePlcAndReturnsAfterTheAcknowledgement()
        {
            using (var rig = new Rig())
            {
                // 0x1234 becomes 34 12, and "AB" is padded with zeros to 4 bytes.
                rig.Channel.PostMessage(SendA, (ushort) 0x1234, "AB");
                // PostMessage returns only after the acknowledgement, so the channel is no longer
                // busy.
                Assert.False(rig.Channel.IsBusy);

                MessageRecordedEventArgs recorded = Take(rig.Recorded);
                // Channel 0 is the rig's only channel.
                Assert.Equal(0, recorded.Channel);
                Assert.Equal(SendA, recorded.TypeId);
                Assert.Equal(new byte[] { 0x34, 0x12, 0x41, 0x42, 0, 0 }, recorded.Data);

                // Zero waits for the acknowledgement without limit.
                rig.Gateway.MessageAcknowledgmentTimeout = 0;
                rig.Channel.PostMessage(SendB, (byte) 7);
                recorded = Take(rig.Recorded);
                Assert.Equal(SendB, recorded.TypeId);
                Assert.Equal(7, recorded.Data[0]);
            }
        }

        [Fact]
        public void PlcMessages_RaiseMessageReceivedOrUnexpectedMessageReceived()
        {
            using (var rig = new Rig())
            {
                // The device sends ReceiveA; MessageReceived and the ReceiveA handler both get the
                // same event args.
                rig.Device.SendMessage(0, ReceiveA, new byte[] { 0x34, 0x12, 0x41, 0x42 });
                MessageReceivedEventArgs received = Take(rig.Received);
                Assert.Equal(ReceiveA, received.MessageTypeId);
                // The string keeps its zero padding up to the declared length of 4.
                Assert.Equal(new object[] { (ushort) 0x1234, "AB\0\0" }, received.Values);
                Assert.Same(received, Take(rig.HandledForA));

                var unexpected = new BlockingCollection<UnexpectedMessageReceivedEventArgs>();
                rig.Channel.UnexpectedMessageReceived += (sender, e) => { e.Handled = true; unexpected.Add(e); };
                // 0x0777 is not a registered type id; the device refuses to send while its
                // previous message is still unacknowledged, so TrySend is retried until it
                // succeeds.
                Assert.True(SpinWait.SpinUntil(() => TrySend(rig.Device, 0x0777, new byte[] { 9, 8 }), Timeout));
                UnexpectedMessageReceivedEventArgs message = Take(unexpected);
                Assert.Equal(0x0777, message.MessageContentId);
                // The content arrives padded with zeros to 6 bytes.
                Assert.Equal(new byte[] { 9, 8, 0, 0, 0, 0 }, message.Content);

                // Handled, so it is acknowledged and the PLC can send the next one.
                Assert.True(SpinWait.SpinUntil(() => TrySend(rig.Device, ReceiveB, new byte[] { 7 }), Timeout));
                received = Take(rig.Received);
                Assert.Equal(ReceiveB, received.MessageTypeId);
                Assert.Equal(new object[] { (byte) 7 }, received.Values);
                // ReceiveB is not passed to ReceiveA's handler.
                Assert.Empty(rig.HandledForA);
            }
        }

        /// <summary>The PLC sends a message once its previous one has been acknowledged.</summary>
        private static bool TrySend(Device device, ushort typeId, byte[] data)
        {
            try
            {
                device.SendMessage(0, typeId, data);
                return true;
            }
            catch (InvalidOperationException)
            {
                // Returning false lets SpinUntil try again until Timeout.
                return false;
            }
        }

        [Fact]
        public void Heartbeats_AreAcknowledged()
        {
            using (var rig = new Rig())
            using (var acknowledged = new ManualResetEventSlim())
            {
                HeartbeatAcknowledgedEventArgs heartbeat = null;
                rig.Gateway.HeartbeatAcknowledged += (sender, e) => { heartbeat = e; acknowledged.Set(); };

                Assert.True(acknowledged.Wait(Timeout));
                // The send time never comes after the acknowledge time.
                Assert.True(heartbeat.SendTime <= heartbeat.AcknowledgeTime);
                Assert.True(rig.Device.HeartbeatCount > 0);
            }
        }

        [Fact]
        public void AliveEchoOff_FallsBackToPreOperationalAfterTheAliveTimeout()
        {
            using (var rig = new Rig())
            {
                // AliveAcknowledgeTimeout is reached through the Gateway class and counted with
                // Interlocked, because it is raised on another thread.
                int timeouts = 0;
                ((Gateway) rig.Gateway).AliveAcknowledgeTimeout += (sender, e) => Interlocked.Increment(ref timeouts);
                // Leaving Operational through a module state change and coming back.
                rig.Device.SetModuleState((byte) State.WAIT_PROCESS);
                // WAIT_PROCESS takes the gateway back to Connected, and PROCESS_ACTIVE takes it
                // back to Operational.
                rig.WaitFor(GatewayStatus.Connected);
                rig.Device.SetModuleState((byte) State.PROCESS_ACTIVE);
                rig.WaitFor(GatewayStatus.Operational);
                // The number of changes so far, so that only the changes from the alive echo are
                // checked.
                int changes = rig.ChangesSince(0).Length;

                var watch = Stopwatch.StartNew();
                // With the echo off, the gateway falls back once the 500 ms alive timeout passes;
                // 300 ms is the lower bound checked.
                rig.Device.AliveEcho = false;
                rig.WaitFor(GatewayStatus.PreOperational);
                Assert.True(watch.ElapsedMilliseconds >= 300, watch.ElapsedMilliseconds + " ms");
                // Exactly one change happens, straight from Operational to PreOperational.
                Assert.Equal(Change(GatewayStatus.Operational, GatewayStatus.PreOperational), rig.ChangesSince(changes).Single());
                // Waiting 200 ms more shows the timeout event fired only once.
                Thread.Sleep(200);
                Assert.Equal(1, Volatile.Read(ref timeouts));

                // Turning the echo back on returns the gateway to Operational.
                rig.Device.AliveEcho = true;
                rig.WaitFor(GatewayStatus.Operational);
            }
        }

        [Fact]
        public void PostMessage_ThrowsWhenNotOperationalOrNotAcknowledged()
        {
            using (var rig = new Rig(startGateway: false))
            {
                // Posting before start is refused.
                Assert.Throws<InvalidOperationException>(() => rig.Channel.PostMessage(SendB, (byte) 1));

                rig.StartGateway();
                // With acknowledgements off, PostMessage waits out the 1000 ms
                // MessageAcknowledgmentTimeout, checked against a 900 ms bound, then throws
                // FieldbusTimeoutException, and the device records nothing.
                rig.Device.Acknowledge = false;
                var watch = Stopwatch.StartNew();
                Assert.Throws<FieldbusTimeoutException>(() => rig.Channel.PostMessage(SendB, (byte) 1));
                Assert.True(watch.ElapsedMilliseconds >= 900, watch.ElapsedMilliseconds + " ms");
                Assert.Empty(rig.Recorded);
            }
        }

        [Fact]
        public void Reset_RestartsTheModuleAndTheGatewayReturnsToOperational()
        {
            using (var rig = new Rig(startGateway: false))
            {
                // Reset before start is refused.
                Assert.Throws<InvalidOperationException>(() => rig.Gateway.Reset());

                rig.StartGateway();
                rig.Gateway.Reset();
                // Waits until the last change is back to Operational; on timeout, the message
                // lists the changes seen.
                Assert.True(SpinWait.SpinUntil(() => Change(GatewayStatus.PreOperational, GatewayStatus.Operational).Equals(rig.ChangesSince(StartChanges).LastOrDefault()), Timeout),
                    string.Join(", ", rig.ChangesSince(StartChanges).Select(change => change.ToString())));
                // Reset goes from Operational to Connected and back up, and never passes through
                // Disconnected.
                Assert.Equal(new[]
                {
                    Change(GatewayStatus.Operational, GatewayStatus.Connected),
                    Change(GatewayStatus.Connected, GatewayStatus.PreOperational),
                    Change(GatewayStatus.PreOperational, GatewayStatus.Operational),
                }, rig.ChangesSince(StartChanges));
                Assert.Equal((byte) State.PROCESS_ACTIVE, rig.Device.ModuleState);
                // StartCount stays 1, so a reset does not repeat the device start.
                Assert.Equal(1, rig.Device.StartCount);
            }
        }

        [Fact]
        public void Stop_DisconnectsAndAStartAfterwardsWorks()
        {
            using (var rig = new Rig())
            {
                rig.Gateway.Stop();

                Assert.Equal(GatewayStatus.Disconnected, rig.Gateway.GatewayStatus);
                // Stop goes straight from Operational to Disconnected and sends exactly one stop.
                Assert.Equal(Change(GatewayStatus.Operational, GatewayStatus.Disconnected), rig.ChangesSince(StartChanges).Single());
                Assert.Equal(1, rig.Device.StopCount);
                Assert.True(SpinWait.SpinUntil(() => !rig.Device.CommandLinkConnected, Timeout));

                rig.StartGateway();
                // The same device counts the second start.
                Assert.Equal(2, rig.Device.StartCount);
            }
        }

        [Fact]
        public void DeviceGoingAway_RaisesCommunicationExceptionAndDisconnects()
        {
            using (var rig = new Rig())
            using (var failed = new ManualResetEventSlim())
            {
                // Disposing the device under a running gateway raises CommunicationException, and
                // the status then reaches Disconnected.
                rig.Gateway.CommunicationException += (sender, e) => failed.Set();
                rig.Device.Dispose();

                Assert.True(failed.Wait(Timeout));
                rig.WaitFor(GatewayStatus.Disconnected);
            }
        }

        [Fact]
        public void Start_WithoutDevice_ThrowsAndALaterStartWorks()
        {
            using (var rig = new Rig(startDevice: false, startGateway: false))
            {
                // With nothing listening, the start fails with the socket error as its inner
                // exception, and no status change happens.
                var exception = Assert.Throws<GatewayCommunicationException>(() => rig.Gateway.Start());
                Assert.IsType<SocketException>(exception.InnerException);
                Assert.Equal(GatewayStatus.Disconnected, rig.Gateway.GatewayStatus);
                Assert.Empty(rig.ChangesSince(0));

                rig.StartDevice();
                rig.StartGateway();
            }
        }

        [Fact]
        public void EventLog_HoldsTheConfigurationAndTheStatusChanges()
        {
            using (var rig = new Rig())
            {
                // Module state ERROR moves the gateway to Error; leaving the using block disposes
                // the gateway, which logs the change from Error to Disconnected.
                rig.Device.SetModuleState((byte) State.ERROR);
                rig.WaitFor(GatewayStatus.Error);
            }

            // Fields: time, log, source, type, id, category, message.
            string[][] entries = File.ReadAllLines(Path.Combine(logFolder, "Anybus .NET Gateway.log"))
                .Select(line => line.Split('\t'))
                .Where(fields => fields[2] == "Gateway 127.0.0.1")
                .ToArray();
            // The configuration is logged once under Gateway_Configuration and lists settings such
            // as the command port.
            string[] configuration = entries.Single(fields => fields[4] == ((int) GatewayEventId.Gateway_Configuration).ToString());
            Assert.Equal("Information", configuration[3]);
            Assert.StartsWith("Configuration:", configuration[6]);
            Assert.Contains("GatewayCommandChannelRemotePort: 27400", configuration[6]);

            // Each message is followed by " | " and further details, so only the first part is
            // compared.
            string[] changes = entries.Where(fields => fields[4] == ((int) GatewayEventId.Gateway_StateChanged).ToString())
                .Select(fields => fields[6].Split(" | ")[0]).ToArray();
            Assert.Equal(new[]
            {
                "The gateway has changed state from Disconnected to Connected.",
                "The gateway has changed state from Connected to PreOperational.",
                "The gateway has changed state from PreOperational to Operational.",
                "The gateway has changed state from Error to Disconnected.",
            }, changes);
            // The move to Error is logged under its own id with type Error, which is why it is
            // missing from the state changes above.
            string[] error = entries.Single(fields => fields[4] == ((int) GatewayEventId.Gateway_StateError).ToString());
            Assert.Equal("Error", error[3]);
            Assert.StartsWith("The gateway has changed state from Operational to Error.", error[6]);
        }

        [Fact]
        public void GatewayAssembly_EmbedsAndResolvesItsDependencies()
        {
            // The gateway assembly carries postit.dll and TORRELIO.Common.dll as manifest
            // resources.
            string[] resources = typeof(GatewayBuilder).Assembly.GetManifestResourceNames();
            Assert.Contains("postit.dll", resources);
            Assert.Contains("TORRELIO.Common.dll", resources);

            // The resolve handler is called directly; a plain name and a name with a version both
            // resolve to assemblies with the same full names as the referenced ones.
            var resolved = AssemblyLoader.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("postit"));
            Assert.NotNull(resolved);
            Assert.Equal(typeof(postit.gateway.AbccGateway).Assembly.FullName, resolved.FullName);
            resolved = AssemblyLoader.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("TORRELIO.Common, Version=1.0.0.0"));
            Assert.Equal(typeof(TORRELIO.Common.AbccTypes).Assembly.FullName, resolved.FullName);
        }

        /// <summary>Every supported parameter type, one after the other.</summary>
        private static readonly ParameterCollection AllTypes = ParameterCollection.EmptyCollection
            .AddParameter(typeof(bool)).AddParameter(typeof(byte)).AddParameter(typeof(sbyte))
            .AddParameter(typeof(short)).AddParameter(typeof(ushort)).AddParameter(typeof(int)).AddParameter(typeof(uint))
            .AddParameter(typeof(long)).AddParameter(typeof(ulong)).AddParameter(typeof(float))
            .AddParameter(typeof(char)).AddParameter(typeof(char), 4).AddParameter(typeof(string), 5)
            .AddParameter(typeof(short), 3).AddParameter(typeof(bool), 2);

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Values_AreConvertedInTheFieldbusByteOrder(bool bigEndian)
        {
            // Little endian bytes of one multi-byte value, in the fieldbus byte order.
            Func<byte[], byte[]> order = littleEndian => bigEndian ? littleEndian.Reverse().ToArray() : littleEndian;
            // bool, byte and sbyte are single bytes, 01 AB FE, and are never reordered. -2 is FE
            // FF, and 1.5f is 00 00 C0 3F little-endian. 'Z' is 5A, and char[4] holding a b pads
            // to 61 62 00 00. The 5-byte string holds é! as C3 A9 21 plus two zeros. short[3] 1,
            // -1, 0x0102 and bool[2] 01 00 close the message.
            byte[] bytes = new[]
            {
                new byte[] { 0x01, 0xAB, 0xFE }, order(new byte[] { 0xFE, 0xFF }), order(new byte[] { 0x34, 0x12 }),
                order(new byte[] { 0x78, 0x56, 0x34, 0x12 }), order(new byte[] { 0xEF, 0xCD, 0xAB, 0x89 }),
                order(new byte[] { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 }),
                order(new byte[] { 0xF8, 0xF7, 0xF6, 0xF5, 0xF4, 0xF3, 0xF2, 0xF1 }), order(new byte[] { 0x00, 0x00, 0xC0, 0x3F }),
                new byte[] { 0x5A, 0x61, 0x62, 0x00, 0x00, 0xC3, 0xA9, 0x21, 0x00, 0x00 },
                order(new byte[] { 0x01, 0x00 }), order(new byte[] { 0xFF, 0xFF }), order(new byte[] { 0x02, 0x01 }), new byte[] { 0x01, 0x00 },
            }.SelectMany(field => field).ToArray();
            // The char array and the string are shorter than their declared lengths, so the bytes
            // sent for them are zero-padded.
            var values = new object[]
            {
                true, (byte) 0xAB, (sbyte) -2, (short) -2, (ushort) 0x1234, 0x12345678, 0x89ABCDEFu,
                0x0102030405060708L, 0xF1F2F3F4F5F6F7F8UL, 1.5f, 'Z', new[] { 'a', 'b' }, "é!",
                new short[] { 1, -1, 0x0102 }, new[] { true, false },
            };

            // bigEndian switches the device's byte order, and the gateway must follow it in both
            // directions.
            using (var rig = new Rig(AllTypes, bigEndian))
            {
                rig.Channel.PostMessage(SendA, values);
                Assert.Equal(bytes, Take(rig.Recorded).Data);

                // The same bytes come back as ReceiveA; the padding stays in the received values,
                // and arrays come back as object arrays.
                rig.Device.SendMessage(0, ReceiveA, bytes);
                values[11] = new[] { 'a', 'b', '\0', '\0' };
                values[12] = "é!\0\0";
                values[13] = new object[] { (short) 1, (short) -1, (short) 0x0102 };
                values[14] = new object[] { true, false };
                Assert.Equal(values, Take(rig.Received).Values);
            }
        }

        [Fact]
        public void PostMessage_RejectsValuesThatDoNotFit()
        {
            using (var rig = new Rig())
            {
                // "ABCDE" exceeds the 4-character string and throws InvalidOperationException; an
                // unknown type id or a missing parameter throws ArgumentException.
                Assert.Throws<InvalidOperationException>(() => rig.Channel.PostMessage(SendA, (ushort) 1, "ABCDE"));
                Assert.Throws<ArgumentException>(() => rig.Channel.PostMessage(0x0999, (ushort) 1, "A"));
                Assert.Throws<ArgumentException>(() => rig.Channel.PostMessage(SendA, (ushort) 1));
                Assert.Empty(rig.Recorded);

                // The channel is free again afterwards.
                rig.Channel.PostMessage(SendA, (ushort) 1, "ABCD");
                // "ABCD" fills the string exactly, giving 01 00 and then 41 42 43 44.
                Assert.Equal(new byte[] { 1, 0, 0x41, 0x42, 0x43, 0x44 }, Take(rig.Recorded).Data);
            }
        }
    }
}
