/*
 * Runs a gateway wrapper against an in-process Device on loopback TCP and UDP ports. The tests
 * check status sequences, how messages are encoded in each direction, and reconnection. Each test
 * wraps its body in Bounded and owns a Cell, which holds the Device and the wrapper and records
 * every status change and communication exception. The class points EVENTLOG_DIR at a fresh
 * temporary folder for its lifetime, then restores that variable and the logging state. Waits poll
 * recorded statuses, device counters or queues with SpinWait under the Timeout bound; the only
 * fixed sleep is where a test checks that nothing happens.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Anybus.IxvoVan;
using GatewayDevice;
using TORRELIO.AnybusNetGateway;
using TORRELIO.Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The generated IxvoVan wrapper (through the gateway library) against the gateway device
    /// stand-in, over loopback. Every test body runs bounded, so a hang fails the test.
    /// </summary>
    public sealed class IxvoVanTests : IDisposable
    {
        /// <summary>
        /// The Device and the wrapper are both configured from these constants, so the two sides
        /// always meet on the same four ports.
        /// </summary>
        private const int ConnectionTcpPort = 27500;
        private const int MessageTcpPort = 27501;
        private const int DeviceUdpPort = 27502;
        private const int LocalUdpPort = 27503;
        /// <summary>
        /// Also sizes the quiet period in the pending-reconnect test: 3 * 200 = 600 ms, enough for
        /// about three retry attempts.
        /// </summary>
        private const int RetryInterval = 200;
        /// <summary>
        /// Bounds each individual poll or TryTake in milliseconds; TestTimeout bounds the whole
        /// body, leaving room for several such waits in sequence.
        /// </summary>
        private const int Timeout = 10000;
        private static readonly TimeSpan TestTimeout = TimeSpan.FromSeconds(40);

        // ADI numbers the gateway library gives channel 0 after the alive counters (1, 2): IT to
        // PLC 3 (request), 4 (acknowledgment of the PLC's request), 5 (data; one send type, so no
        // type id ADI); PLC to IT 6, 7, 8 (type id), 9 (data).
        private const ushort HostAcknowledgeAdi = 4;

        /// <summary>
        /// The N format gives 32 hex digits without hyphens, so each instance gets its own folder
        /// name.
        /// </summary>
        private readonly string eventLogFolder = Path.Combine(Path.GetTempPath(), "IxvoVanTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor overwrites the variable, so Dispose can put back the earlier
        /// value, or remove the variable if it was unset.
        /// </summary>
        private readonly string previousEventLogFolder = Environment.GetEnvironmentVariable("EVENTLOG_DIR");
        // GatewayBuilder turns process-wide event logging on; it is turned off again afterwards.
        private readonly bool loggingWasEnabled = EventLogger.Enabled;

        /// <summary>
        /// xUnit creates a new instance for every test, so each test logs into its own folder.
        /// </summary>
        public IxvoVanTests()
        {
            Directory.CreateDirectory(eventLogFolder);
            Environment.SetEnvironmentVariable("EVENTLOG_DIR", eventLogFolder);
        }

        public void Dispose()
        {
            // Logging is stopped only if it was off before this test and is on now, so logging
            // that was already enabled is left running.
            if (!loggingWasEnabled && EventLogger.Enabled) EventLogger.StopLogging();
            Environment.SetEnvironmentVariable("EVENTLOG_DIR", previousEventLogFolder);
            // Any failure to delete the folder is ignored so it cannot replace the test's own
            // outcome.
            try { Directory.Delete(eventLogFolder, true); } catch (Exception) { }
        }

        /// <summary>The stand-in device and a wrapper configured for it, with its events recorded.</summary>
        private sealed class Cell : IDisposable
        {
            /// <summary>
            /// Not readonly because StartDevice replaces it; StartDevice does not dispose the old
            /// instance, so tests dispose it first or start from null.
            /// </summary>
            public Device Device;
            public readonly IxvoVanGateway Wrapper;
            /// <summary>
            /// Events arrive on wrapper threads, so every access to this list takes its lock.
            /// </summary>
            private readonly List<GatewayStatus> statuses = new List<GatewayStatus>();
            private int errorCount;

            /// <summary>
            /// Passing false lets a test build the wrapper while nothing is listening on the ports.
            /// </summary>
            public Cell(bool startDevice = true)
            {
                if (startDevice) StartDevice();
                // Short heartbeat, send, acknowledgment and retry intervals keep every expected
                // status change well inside Timeout.
                Wrapper = new IxvoVanGateway(IPAddress.Loopback, ConnectionTcpPort, LocalUdpPort)
                {
                    MessagePort = MessageTcpPort,
                    RemoteDataPort = DeviceUdpPort,
                    HeartbeatInterval = 100,
                    GatewayHeartbeatTimeout = 1000,
                    DataSendInterval = 20,
                    MessageAcknowledgmentTimeout = 2000,
                    ConnectionRetryInterval = RetryInterval,
                };
                Wrapper.GatewayStatusChanged += (sender, e) => { lock (statuses) statuses.Add(e.NewStatus); };
                Wrapper.CommunicationException += (sender, e) => Interlocked.Increment(ref errorCount);
            }

            /// <summary>
            /// Volatile.Read pairs with the Interlocked.Increment in the handler so the test thread
            /// sees the latest count.
            /// </summary>
            public int ErrorCount { get { return Volatile.Read(ref errorCount); } }
            public int StatusCount { get { lock (statuses) return statuses.Count; } }

            public GatewayStatus[] StatusesFrom(int index)
            {
                // Copies under the lock, so callers can enumerate the snapshot while new events
                // keep arriving.
                lock (statuses) return statuses.Skip(index).ToArray();
            }

            public void StartDevice()
            {
                Device = new Device(IPAddress.Loopback, ConnectionTcpPort, MessageTcpPort, DeviceUdpPort, TextWriter.Null);
                Device.Start();
            }

            /// <summary>Waits until the statuses raised from <paramref name="index"/> on contain <paramref name="expected"/> in order.</summary>
            public void WaitForStatuses(int index, params GatewayStatus[] expected)
            {
                Func<bool> seen = () => IsSubsequence(expected, StatusesFrom(index));
                // The failure message re-reads the statuses after the wait, showing everything
                // raised up to the timeout.
                Assert.True(SpinWait.SpinUntil(seen, Timeout),
                    string.Format("expected {0} in order, raised {1}", string.Join(",", expected), string.Join(",", StatusesFrom(index))));
            }

            public void WaitForOperational(int index = 0)
            {
                WaitForStatuses(index, GatewayStatus.Operational);
                // Both the raised event and the property are required to reach Operational before
                // a test goes on.
                Assert.True(SpinWait.SpinUntil(() => Wrapper.GatewayStatus == GatewayStatus.Operational, Timeout), "status " + Wrapper.GatewayStatus);
            }

            public void Dispose()
            {
                // The finally disposes the Device even when disposing the wrapper throws.
                try { Wrapper.Dispose(); }
                finally { if (Device != null) Device.Dispose(); }
            }

            /// <summary>
            /// Greedy match: expected [Disconnected, Connected, Operational] against actual
            /// [Disconnected, Connected, PreOperational, Operational] advances next to 1, 2, skips
            /// PreOperational, reaches 3 and returns true. Extra or repeated statuses are allowed,
            /// and an empty expected array always matches.
            /// </summary>
            private static bool IsSubsequence(GatewayStatus[] expected, GatewayStatus[] actual)
            {
                int next = 0;
                foreach (GatewayStatus status in actual) if (next < expected.Length && status == expected[next]) next++;
                return next == expected.Length;
            }
        }

        /// <summary>Runs a test body on another thread and fails if it does not end in time.</summary>
        private static void Bounded(Action body)
        {
            Task task = Task.Run(body);
            // WaitAny returns -1 on timeout; the running body is then left behind, not cancelled.
            if (Task.WaitAny(new[] { task }, TestTimeout) < 0) Assert.Fail("The test did not end within " + TestTimeout + " (hang or deadlock).");
            // GetResult rethrows the body's own exception rather than an AggregateException, so
            // assertion failures show directly.
            task.GetAwaiter().GetResult();
        }

        /// <summary>The 24 data bytes of a Machine message, fieldbus little endian.</summary>
        private static byte[] MachineData(short load, short unload, string partNumber, bool[] flags, byte index, int value)
        {
            // Layout: bytes 0-1 load, 2-3 unload, 4-10 part number, 11-18 eight flags, 19 index,
            // 20-23 value.
            var data = new byte[24];
            BinaryPrimitives.WriteInt16LittleEndian(data.AsSpan(0), load);
            BinaryPrimitives.WriteInt16LittleEndian(data.AsSpan(2), unload);
            // The part number must be at most seven ASCII characters to stay in bytes 4 to 10;
            // shorter ones leave zero bytes after them.
            Encoding.ASCII.GetBytes(partNumber).CopyTo(data, 4);
            // flags needs at least eight elements; each becomes one byte, 1 or 0.
            for (int i = 0; i < 8; i++) data[11 + i] = flags[i] ? (byte) 1 : (byte) 0;
            data[19] = index;
            BinaryPrimitives.WriteInt32LittleEndian(data.AsSpan(20), value);
            return data;
        }

        /// <summary>Subscribes to every MachineNReceived event; each raise is queued as (event name, event data).</summary>
        private static ConcurrentQueue<Tuple<string, object>> RecordMachineEvents(MessageChannelType channel)
        {
            var raised = new ConcurrentQueue<Tuple<string, object>>();
            // Recorder is private and static, so both binding flags are needed to find it.
            MethodInfo recorder = typeof(IxvoVanTests).GetMethod(nameof(Recorder), BindingFlags.NonPublic | BindingFlags.Static);
            foreach (EventInfo machineEvent in typeof(MessageChannelType).GetEvents())
            {
                Type argsType = machineEvent.EventHandlerType.GetGenericArguments()[0];
                // Closing Recorder over each event's EventArgs type gives a handler delegate of
                // exactly that event's type.
                machineEvent.AddEventHandler(channel, (Delegate) recorder.MakeGenericMethod(argsType).Invoke(null, new object[] { machineEvent.Name, raised }));
            }
            // Confirms the loop covered all twelve events declared on the channel type.
            Assert.Equal(12, typeof(MessageChannelType).GetEvents().Length);
            return raised;
        }

        private static EventHandler<T> Recorder<T>(string name, ConcurrentQueue<Tuple<string, object>> raised)
        {
            // Storing the event name lets assertions tell which event fired, not only the data it
            // carried.
            return (sender, e) => raised.Enqueue(Tuple.Create(name, (object) e));
        }

        [Fact]
        public void StartCommunication_ReachesOperational() => Bounded(() =>
        {
            using (var cell = new Cell())
            {
                // Before StartCommunication the status is Disconnected and no event has been
                // raised.
                Assert.Equal(GatewayStatus.Disconnected, cell.Wrapper.GatewayStatus);
                cell.Wrapper.StartCommunication();
                cell.WaitForOperational();
                // An exact sequence, so a repeated or skipped status fails the test.
                Assert.Equal(new[] { GatewayStatus.Connected, GatewayStatus.PreOperational, GatewayStatus.Operational }, cell.StatusesFrom(0));
                Assert.Equal(1, cell.Device.StartCount);
                Assert.Equal(0, cell.ErrorCount);
            }
        });

        [Fact]
        public void PostOutput_Parameters_ReachesThePlcWithTheTwelveFlagsInOrder() => Bounded(() =>
        {
            using (var cell = new Cell())
            using (var recorded = new BlockingCollection<MessageRecordedEventArgs>())
            {
                // Recorded messages go into a blocking collection so TryTake can wait up to
                // Timeout for each one.
                cell.Device.MessageRecorded += (sender, e) => recorded.Add(e);
                cell.Wrapper.StartCommunication();
                cell.WaitForOperational();

                // An irregular pattern, so any reordering or shift of the twelve flags changes the
                // bytes.
                bool[] flags = { true, false, false, true, true, false, true, false, false, false, true, true };
                cell.Wrapper.MessageChannel.PostOutput_Parameters(flags[0], flags[1], flags[2], flags[3], flags[4], flags[5], flags[6], flags[7], flags[8], flags[9], flags[10], flags[11]);
                Assert.True(recorded.TryTake(out MessageRecordedEventArgs message, Timeout));
                Assert.Equal(0, message.Channel);
                Assert.Null(message.TypeId);
                Assert.Equal(flags.Select(flag => flag ? (byte) 1 : (byte) 0).ToArray(), message.Data);

                // Properties left unset stay false, so only indexes 1 and 11 are expected to be 1.
                cell.Wrapper.MessageChannel.PostOutput_Parameters(new Output_ParametersContainer { Parameter_2 = true, Parameter_12 = true });
                Assert.True(recorded.TryTake(out message, Timeout));
                Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1 }, message.Data);
            }
        });

        [Fact]
        public void PlcMessage_RaisesOnlyItsMachineEventWithEveryFieldDecoded() => Bounded(() =>
        {
            using (var cell = new Cell())
            {
                // Subscribes before StartCommunication so no event can be raised before the
                // recorder is attached.
                ConcurrentQueue<Tuple<string, object>> raised = RecordMachineEvents(cell.Wrapper.MessageChannel);
                cell.Wrapper.StartCommunication();
                cell.WaitForOperational();

                bool[] flags = { true, false, true, true, false, false, true, false };
                // Channel 0, type id 3; the negative load and value check sign handling in
                // decoding.
                cell.Device.SendMessage(0, 3, MachineData(-2, 0x1234, "AB-1234", flags, 0xC8, -123456789));
                Assert.True(SpinWait.SpinUntil(() => raised.Count >= 1, Timeout), "no Machine event raised");

                // A second message once the first handshake is over: events then arrive in order.
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    // The host acknowledgment byte back at zero means the wrapper has finished the
                    // first handshake. Until then, SendMessage may throw
                    // InvalidOperationException, which just makes the poll try again.
                    if (cell.Device.GetWriteAreaAdi(HostAcknowledgeAdi)[0] != 0) return false;
                    try { cell.Device.SendMessage(0, 12, MachineData(7, 8, "Z", new bool[8], 1, 0x01020304)); return true; }
                    catch (InvalidOperationException) { return false; }
                }, Timeout), "the first message was not acknowledged");
                Assert.True(SpinWait.SpinUntil(() => raised.Count >= 2, Timeout), "no second Machine event raised");

                // The queue keeps enqueue order, and an exact array match also proves that no
                // other Machine event fired.
                Assert.Equal(new[] { "Machine3Received", "Machine12Received" }, raised.Select(item => item.Item1).ToArray());
                var machine3 = (Machine3EventArgs) raised.First().Item2;
                Assert.Equal(-2, machine3.Part_Counter_Load);
                Assert.Equal(0x1234, machine3.Part_Counter_Unload);
                Assert.Equal("AB-1234".ToCharArray(), machine3.PartNumber_From_cell);
                Assert.Equal(flags, new[] { machine3.Robot_stopped, machine3.Robot_Running_In_Auto, machine3.Robot_waiting, machine3.Warning,
                    machine3.SPARE_1, machine3.SPARE_2, machine3.SPARE_3, machine3.SPARE_4 });
                Assert.Equal(0xC8, machine3.Measurement_INDEX);
                Assert.Equal(-123456789, machine3.Measurement_VALUE);

                var machine12 = (Machine12EventArgs) raised.Last().Item2;
                // The one-character part number comes back padded with zero characters.
                Assert.Equal(new[] { 'Z', '\0', '\0', '\0', '\0', '\0', '\0' }, machine12.PartNumber_From_cell);
                Assert.Equal(0x01020304, machine12.Measurement_VALUE);
                Assert.Equal(0, cell.ErrorCount);
            }
        });

        [Fact]
        public void StopCommunication_ThenStartCommunication_ConnectsAgain() => Bounded(() =>
        {
            using (var cell = new Cell())
            {
                cell.Wrapper.StartCommunication();
                cell.WaitForOperational();

                cell.Wrapper.StopCommunication();
                // StopCommunication has finished by the time it returns: both the property and the
                // last raised event already read Disconnected.
                Assert.Equal(GatewayStatus.Disconnected, cell.Wrapper.GatewayStatus);
                Assert.Equal(GatewayStatus.Disconnected, cell.StatusesFrom(0).Last());
                Assert.Equal(1, cell.Device.StopCount);

                // Counting from this mark keeps the first run's Operational from satisfying the
                // next wait.
                int mark = cell.StatusCount;
                cell.Wrapper.StartCommunication();
                cell.WaitForOperational(mark);
                Assert.Equal(2, cell.Device.StartCount);
            }
        });

        [Fact]
        public void StopCommunication_DuringPendingReconnect_ThenStartCommunication_ConnectsAgain() => Bounded(() =>
        {
            using (var cell = new Cell(startDevice: false))
            {
                // Nothing is listening, so the first connection attempt throws; StopCommunication
                // must then cancel the pending retry.
                Assert.Throws<GatewayCommunicationException>(() => cell.Wrapper.StartCommunication());
                cell.Wrapper.StopCommunication();

                // The cancelled retry must not connect to a device that appears now.
                cell.StartDevice();
                // Gives the cancelled retry several intervals in which it could wrongly connect.
                Thread.Sleep(3 * RetryInterval);
                Assert.Equal(0, cell.Device.StartCount);
                Assert.Equal(GatewayStatus.Disconnected, cell.Wrapper.GatewayStatus);

                cell.Wrapper.StartCommunication();
                cell.WaitForOperational();
                Assert.Equal(1, cell.Device.StartCount);
            }
        });

        [Fact]
        public void DeviceGoingAwayAndComingBack_WrapperReconnectsByItself() => Bounded(() =>
        {
            using (var cell = new Cell())
            {
                cell.Wrapper.StartCommunication();
                cell.WaitForOperational();

                // Only statuses raised after this mark count as a reaction to the device going
                // away.
                int mark = cell.StatusCount;
                cell.Device.Dispose();
                cell.WaitForStatuses(mark, GatewayStatus.Disconnected);
                Assert.True(cell.ErrorCount > 0, "no CommunicationException raised");

                cell.StartDevice();
                // PreOperational is not listed, but the subsequence check still accepts it if it
                // is raised.
                cell.WaitForStatuses(mark, GatewayStatus.Disconnected, GatewayStatus.Connected, GatewayStatus.Operational);
                cell.WaitForOperational(mark);
                // This is a new Device instance, so its start count begins again at one.
                Assert.Equal(1, cell.Device.StartCount);
            }
        });

        // ResetGateway after StartCommunication is not tested: the wrapper then disposes the
        // gateway while the device pushes its restarted state, and postit's command handler
        // writes its reply to the disposed stream on a pool thread, which ends the process.
        [Fact]
        public void ResetGateway_BeforeStartCommunication_Throws() => Bounded(() =>
        {
            using (var cell = new Cell())
            {
                Assert.Throws<InvalidOperationException>(() => cell.Wrapper.ResetGateway());
                // The failed reset must leave the device untouched.
                Assert.Equal(0, cell.Device.StartCount);
            }
        });
    }
}
