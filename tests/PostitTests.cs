/*
 * Exercises the postit messaging library through its public surface: building, rendering and
 * parsing messages, and routing commands through a LocalHandler to an ApplicationData object and
 * its ADIs. It also covers exchanging process data over UDP loopback with DataHandler, the
 * TimedOperation timer, a TCP command channel and the error exception. Most tests build a fresh
 * handler with NewApplicationData, so no state is shared between them. They send a command built
 * by Command and check the reply with AssertResponse or AssertErrorResponse. Network tests bind to
 * port 0 on loopback so the OS picks free ports, and every wait is bounded by Timeout so a lost
 * packet fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using postit.abcc;
using postit.applicationdata;
using postit.enums;
using postit.events;
using postit.message;
using Xunit;

namespace Tests
{
    public class PostitTests
    {
        /// <summary>
        /// Upper bound for every wait on network or timer activity; reaching it fails the test
        /// instead of blocking the run.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Builds a command with the fixed source id 0x21 and the two command-extension bytes in
        /// order; data is empty when no bytes are passed. The rendering test compares the header
        /// against these fields byte by byte.
        /// </summary>
        private static Message Command(byte objectId, ushort instanceId, int commandCode, byte cmdExt0, byte cmdExt1 = 0, params byte[] data)
        {
            return new Message.Builder()
                .SetSourceId(0x21)
                .SetDestinationObjectId(objectId)
                .SetInstanceId(instanceId)
                .SetCommandFlag(true)
                .SetCommandCode(commandCode)
                .SetCmdExt(new byte[] { cmdExt0, cmdExt1 })
                .SetData(data)
                .Build();
        }

        /// <summary>
        /// A successful reply has neither the error nor the command flag, keeps the command code
        /// and carries exactly the given data, so passing no data asserts an empty payload.
        /// </summary>
        private static void AssertResponse(Message command, Message response, params byte[] data)
        {
            Assert.False(response.Error);
            Assert.False(response.Command);
            Assert.Equal(command.CommandCode, response.CommandCode);
            Assert.Equal(data, response.Data);
        }

        /// <summary>
        /// An error reply must echo the command's addressing fields and carry the error code as its
        /// only data byte.
        /// </summary>
        private static void AssertErrorResponse(Message command, Message response, ErrorCode code)
        {
            Assert.True(response.Error);
            Assert.False(response.Command);
            Assert.Equal(command.SourceId, response.SourceId);
            Assert.Equal(command.DestinationObjectId, response.DestinationObjectId);
            Assert.Equal(command.InstanceId, response.InstanceId);
            Assert.Equal(command.CommandCode, response.CommandCode);
            Assert.Equal(new[] { (byte)code }, response.Data);
        }

        // Registers ADI #1 (UINT16 x 2, values 0x1234 and 0xABCD) with ApplicationData behind a LocalHandler.
        private static (LocalHandler Handler, ApplicationData Data, ApplicationDataInstance<ushort> Adi) NewApplicationData()
        {
            var data = new ApplicationData();
            var adi = ApplicationDataFactory.NewUnsignedShortInstance(1, 2);
            adi[0] = 0x1234;
            adi[1] = 0xABCD;
            data.Register(adi);
            var handler = new LocalHandler();
            // The handler answers only for objects registered here; a command to object 0x01 gets
            // UNSUPPORTED_OBJECT in the theory below.
            handler.Register(data);
            return (handler, data, adi);
        }

        [Fact]
        public void Message_RendersHeaderAndDataAndParsesBack()
        {
            var command = Command(0xFE, 0x0102, CommandCode.SET_ATTRIBUTE, 5, 1, 0xAA, 0xBB);

            byte[] rendered = command.Render();
            // Header is source 0x21, object 0xFE, instance 0x0102 little-endian as 0x02 0x01,
            // flags 0x42 (command bit 0x40 plus Set_Attribute code 2), data size 2, CmdExt 5 and
            // 1, then the two data bytes.
            Assert.Equal(new byte[] { 0x21, 0xFE, 0x02, 0x01, 0x42, 0x02, 0x05, 0x01, 0xAA, 0xBB }, rendered);
            // Byte 5 of the header holds the data size, so the header alone tells a reader how
            // many bytes follow it.
            Assert.Equal(2, Message.GetDataFieldSizeFromHeader(rendered));
            Assert.Equal(rendered, Message.Parse(rendered).Render());

            // The response keeps source, object, instance and CmdExt, clears the command bit to
            // give flags 0x02, and writes the ushort 0x0304 little-endian as 0x04 0x03.
            var response = Message.Parse(command.NewResponse((ushort)0x0304).Render());
            Assert.Equal(new byte[] { 0x21, 0xFE, 0x02, 0x01, 0x02, 0x02, 0x05, 0x01, 0x04, 0x03 }, response.Render());
            AssertResponse(command, response, 0x04, 0x03);

            var error = Message.Parse(command.NewErrorResponse(ErrorCode.OUT_OF_RANGE).Render());
            // 0x82 is the error bit 0x80 on top of command code 2, with the command bit cleared.
            Assert.Equal(0x82, error.Render()[4]);
            AssertErrorResponse(command, error, ErrorCode.OUT_OF_RANGE);
            Assert.Equal(new byte[] { 5, 1 }, error.CmdExt);
        }

        [Fact]
        public void Message_RejectsTruncatedBuffersAndErrorCommandFlags()
        {
            byte[] rendered = Command(0xFE, 1, CommandCode.GET_ATTRIBUTE, 5, 0, 0xAA, 0xBB).Render();
            // Every prefix shorter than the full ten bytes, from the empty buffer up to one
            // missing data byte, must be rejected; a cut header and a cut data field both count.
            for (int length = 0; length < rendered.Length; length++)
            {
                Assert.Throws<InvalidDataException>(() => Message.Parse(rendered.Take(length).ToArray()));
            }

            // Flags 0xC1 set both the error bit and the command bit, a combination the builder
            // refuses.
            var builder = new Message.Builder().SetFlags(0xC1).SetCmdExt(new byte[2]).SetData(new byte[0]);
            Assert.Throws<ArgumentException>(() => builder.Build());
            // Parse applies the same rule to a rendered buffer whose flags byte is patched to
            // 0xC1.
            rendered[4] = 0xC1;
            Assert.Throws<ArgumentException>(() => Message.Parse(rendered));
        }

        /// <summary>
        /// Each row changes one field of the target used elsewhere (object 0xFE, instance 1,
        /// attribute 5), so the expected error names exactly the field that is wrong.
        /// </summary>
        [Theory]
        [InlineData(0x01, 1, 1, 5, 0x03)] // UNSUPPORTED_OBJECT (LocalHandler)
        [InlineData(0xFE, 9, 1, 5, 0x04)] // UNSUPPORTED_INSTANCE (Local)
        [InlineData(0xFE, 1, 3, 5, 0x05)] // UNSUPPORTED_COMMAND (LocalInstance)
        [InlineData(0xFE, 1, 1, 9, 0x06)] // INVALID_CMD_EXT_0 (unknown attribute)
        public void LocalHandler_AnswersUnknownTargetsWithTheMatchingError(byte objectId, ushort instanceId, int commandCode, byte attribute, byte errorCode)
        {
            var (handler, _, _) = NewApplicationData();
            var command = Command(objectId, instanceId, commandCode, attribute);

            AssertErrorResponse(command, handler.HandleReceivedCommand(command), ErrorCode.GetById(errorCode));
        }

        [Fact]
        public void LocalHandler_RefusesASecondObjectWithTheSameId()
        {
            var (handler, data, adi) = NewApplicationData();

            // The second ApplicationData has the same object id as the registered one, and the
            // second ADI reuses id 1 even though its type differs, so both registrations throw.
            Assert.Throws<InvalidOperationException>(() => handler.Register(new ApplicationData()));
            Assert.Throws<InvalidOperationException>(() => data.Register(ApplicationDataFactory.NewUnsignedByteInstance(adi.Id)));
        }

        [Fact]
        public void ApplicationData_GetAttributeReturnsTheAdiDescriptionAndValues()
        {
            var (handler, _, _) = NewApplicationData();
            // Fails the test on an error reply and copies the reply data; index goes into CmdExt
            // byte 1, which the indexed commands read as the element index.
            byte[] Get(int commandCode, byte attribute, byte index = 0)
            {
                var command = Command(0xFE, 1, commandCode, attribute, index);
                var response = handler.HandleReceivedCommand(command);
                Assert.False(response.Error);
                return response.Data.ToArray();
            }

            // Attribute 5 holds the values, each UINT16 little-endian: 0x1234 becomes 0x34 0x12.
            Assert.Equal(new byte[] { 0x34, 0x12, 0xCD, 0xAB }, Get(CommandCode.GET_ATTRIBUTE, 5));
            // Index 1 selects the second element, 0xABCD.
            Assert.Equal(new byte[] { 0xCD, 0xAB }, Get(CommandCode.GET_INDEXED_ATTRIBUTE, 5, 1));
            Assert.Equal(new byte[] { 5 }, Get(CommandCode.GET_ATTRIBUTE, 2)); // data type UINT16
            Assert.Equal(new byte[] { 2 }, Get(CommandCode.GET_ATTRIBUTE, 3)); // number of elements
            Assert.Equal(new byte[] { 0x03 }, Get(CommandCode.GET_ATTRIBUTE, 4)); // descriptor get-able | set-able
            Assert.Equal(new byte[] { 0xFF, 0xFF }, Get(CommandCode.GET_ATTRIBUTE, 6)); // max value
            Assert.Equal(new byte[] { 5, 2, 0x03 }, Get(18, 0)); // Get_ADI_Info
        }

        [Fact]
        public void ApplicationData_SetAttributeChangesTheAdiValues()
        {
            var (handler, _, adi) = NewApplicationData();
            var changes = new List<ApplicationDataChangedEventArgs<ushort>>();
            // Collects every ValueChanged event so the test can see which elements actually
            // changed.
            adi.ValueChanged += (sender, e) => changes.Add(e);

            var set = Command(0xFE, 1, CommandCode.SET_ATTRIBUTE, 5, 0, 0x34, 0x12, 0x02, 0x00);
            AssertResponse(set, handler.HandleReceivedCommand(set));
            // The payload 0x34 0x12 0x02 0x00 keeps element 0 at 0x1234 and sets element 1 to
            // 0x0002.
            Assert.Equal(new ushort[] { 0x1234, 0x0002 }, new[] { adi[0], adi[1] });
            // Only element 1 raises an event, so writing an equal value raises none; the event
            // reports index 1, new value 0x0002 and previous value 0xABCD.
            var change = Assert.Single(changes);
            Assert.Equal((1, (ushort)0x0002, (ushort)0xABCD), (change.Index, change.Value, change.Previous));

            // CmdExt byte 1 is 0, so the indexed set writes 0x0007 into element 0 only, adding one
            // event for a total of two.
            var setIndexed = Command(0xFE, 1, CommandCode.SET_INDEXED_ATTRIBUTE, 5, 0, 0x07, 0x00);
            AssertResponse(setIndexed, handler.HandleReceivedCommand(setIndexed));
            Assert.Equal(new ushort[] { 0x0007, 0x0002 }, new[] { adi[0], adi[1] });
            Assert.Equal(2, changes.Count);
        }

        [Theory]
        [InlineData(2, 5, 0, 5, 0x0A)] // Set_Attribute, 5 bytes for UINT16 x 2: TOO_MUCH_DATA
        [InlineData(2, 5, 0, 3, 0x0B)] // Set_Attribute, 3 bytes: NOT_ENOUGH_DATA
        [InlineData(2, 1, 0, 0, 0x08)] // Set_Attribute of the name: ATTRIBUTE_NOT_SET_ABLE
        [InlineData(8, 5, 0, 3, 0x0A)] // Set_Indexed_Attribute, 3 bytes for one UINT16: TOO_MUCH_DATA
        [InlineData(8, 5, 2, 2, 0x07)] // Set_Indexed_Attribute, index 2 of 2 elements: INVALID_CMD_EXT_1
        [InlineData(7, 5, 2, 0, 0x07)] // Get_Indexed_Attribute, index 2 of 2 elements: INVALID_CMD_EXT_1
        [InlineData(7, 1, 0, 0, 0x07)] // Get_Indexed_Attribute of the (CHAR) name: INVALID_CMD_EXT_1
        public void ApplicationData_RejectsBadAttributeRequestsWithoutChangingTheAdi(int commandCode, byte attribute, byte index, int dataLength, byte errorCode)
        {
            var (handler, _, adi) = NewApplicationData();
            bool changed = false;
            adi.ValueChanged += (sender, e) => changed = true;
            // The data is filled with 0x55 so any partial write would show up as a changed
            // element.
            var command = Command(0xFE, 1, commandCode, attribute, index, Enumerable.Repeat((byte)0x55, dataLength).ToArray());

            AssertErrorResponse(command, handler.HandleReceivedCommand(command), ErrorCode.GetById(errorCode));
            // A rejected request must neither raise ValueChanged nor alter either stored value.
            Assert.False(changed);
            Assert.Equal(new ushort[] { 0x1234, 0xABCD }, new[] { adi[0], adi[1] });
        }

        [Fact]
        public void ApplicationData_StaticInstanceAnswersItsAttributes()
        {
            var (handler, data, _) = NewApplicationData();
            // A second ADI with id 7 makes the instance count and the highest instance differ from
            // the single-ADI setup.
            data.Register(ApplicationDataFactory.NewUnsignedByteInstance(7));
            byte[] Get(byte attribute)
            {
                // Instance 0 addresses the object itself rather than an ADI.
                var command = Command(0xFE, 0, CommandCode.GET_ATTRIBUTE, attribute);
                var response = handler.HandleReceivedCommand(command);
                Assert.False(response.Error);
                return response.Data.ToArray();
            }

            // The name comes back as its ASCII text with no length prefix or terminator.
            Assert.Equal(Encoding.ASCII.GetBytes("Application Data"), Get(1));
            Assert.Equal(new byte[] { 2 }, Get(2)); // revision
            // Both counts are 16-bit little-endian: two ADIs are registered, 1 and 7, and the
            // highest id is 7.
            Assert.Equal(new byte[] { 2, 0 }, Get(3)); // number of instances
            Assert.Equal(new byte[] { 7, 0 }, Get(4)); // highest instance
        }

        [Theory]
        [InlineData(false, new byte[] { 0x34, 0x12, 0xCD, 0xAB }, new byte[] { 0x34, 0x12, 0x05, 0x00 })]
        [InlineData(true, new byte[] { 0x12, 0x34, 0xAB, 0xCD }, new byte[] { 0x12, 0x34, 0x00, 0x05 })]
        public void ApplicationData_RendersAndParsesProcessDataInTheGivenByteOrder(bool bigEndian, byte[] rendered, byte[] received)
        {
            var (_, data, adi) = NewApplicationData();
            var changes = new List<ApplicationDataChangedEventArgs<ushort>>();
            adi.ValueChanged += (sender, e) => changes.Add(e);

            var output = new byte[4];
            // The four-byte buffer fits exactly the two UINT16 elements of ADI 1, written in the
            // requested byte order.
            data.HandleTransmitAdiProcessData(output, 1, bigEndian);
            Assert.Equal(rendered, output);

            // Element 0 of received decodes to 0x1234 in either byte order, so only element 1
            // changes, to 0x0005.
            data.HandleReceivedAdiProcessData(received, 1, bigEndian);
            Assert.Equal(new ushort[] { 0x1234, 0x0005 }, new[] { adi[0], adi[1] });
            var change = Assert.Single(changes); // element 0 kept its value
            Assert.Equal((1, (ushort)0x0005), (change.Index, change.Value));
        }

        private static DataHandler NewDataHandler(int remotePort)
        {
            // Local port 0 lets the OS pick a free port; only the remote side is fixed, to the
            // test's UDP client.
            return new DataHandler.Builder()
                .SetLocalAddress(IPAddress.Loopback)
                .SetLocalPort(0)
                .SetRemoteAddress(IPAddress.Loopback)
                .SetRemotePort(remotePort)
                .Build();
        }

        [Fact]
        public async Task DataHandler_ExchangesProcessDataAtTheMappedOffsets()
        {
            using var remote = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var handler = NewDataHandler(((IPEndPoint)remote.Client.LocalEndPoint).Port);
            var data = new ApplicationData();
            // DataHandler asks its listeners to fill or consume the process-data bytes of each
            // mapped ADI; these handlers pass both directions to ApplicationData and mark each
            // request handled.
            handler.AdiDataRequested += (sender, e) =>
            {
                data.HandleTransmitAdiProcessData(e.SendDataBuffer, e.InstanceId, e.IsBigEndian);
                e.Handled = true;
            };
            handler.AdiDataReceived += (sender, e) =>
            {
                data.HandleReceivedAdiProcessData(e.ReceivedDataBuffer, e.InstanceId, e.IsBigEndian);
                e.Handled = true;
            };
            var write1 = ApplicationDataFactory.NewUnsignedShortInstance(1);
            var write2 = ApplicationDataFactory.NewUnsignedByteInstance(2);
            var write3 = ApplicationDataFactory.NewUnsignedShortInstance(3);
            var read1 = ApplicationDataFactory.NewUnsignedByteInstance(4);
            var read2 = ApplicationDataFactory.NewUnsignedShortInstance(5);
            var read3 = ApplicationDataFactory.NewUnsignedByteInstance(6);
            foreach (var adi in new IApplicationDataInstance[] { write1, write2, write3, read1, read2, read3 })
            {
                data.Register(adi);
            }
            (write1[0], write2[0], write3[0]) = ((ushort)0x1234, (byte)0x56, (ushort)0xABCD);
            // Write area: write3 at bytes 0-1, write1 at 2-3 and write2 after the farthest end at
            // 4, five bytes in all.
            handler.AddMappedWriteAdi(write1, 2);
            handler.AddMappedWriteAdi(write2, null); // after the farthest end: 4
            handler.AddMappedWriteAdi(write3, 0);
            // Read area: read3 at 0, read1 at 1 and read2 at 2-3, four bytes in all.
            handler.AddMappedReadAdi(read1, 1);
            handler.AddMappedReadAdi(read2, null); // after the farthest end: 2
            handler.AddMappedReadAdi(read3, 0);
            // Byte order must be set before any transfer; without it both directions throw, as the
            // refusal test shows.
            handler.IsLittleEndianNetwork = true;

            await handler.SendProcessDataAsync().WaitAsync(Timeout);
            var sent = await remote.ReceiveAsync().WaitAsync(Timeout);
            // After the leading byte 1, the buffer holds 0xABCD at offset 0 and 0x1234 at offset
            // 2, both little-endian, then 0x56 at offset 4.
            Assert.Equal(new byte[] { 1, 0xCD, 0xAB, 0x34, 0x12, 0x56 }, sent.Buffer);

            // Receiving starts before the datagram is sent and is awaited afterwards; the reply
            // goes to sent.RemoteEndPoint, the handler's own socket.
            var receive = handler.ReceiveProcessDataAsync();
            await remote.SendAsync(new byte[] { 1, 4, 0x11, 0x22, 0x44, 0x33 }, 6, sent.RemoteEndPoint);
            await receive.WaitAsync(Timeout);
            // The four bytes after the two leading ones fill the read area: 0x11 to read3, 0x22 to
            // read1, and 0x44 0x33 to read2 as 0x3344.
            Assert.Equal((0x11, 0x22, 0x3344), ((int)read3[0], (int)read1[0], (int)read2[0]));

            receive = handler.ReceiveProcessDataAsync();
            await remote.SendAsync(new byte[] { 2, 2, 0x99, 0x99, 0x99, 0x99 }, 6, sent.RemoteEndPoint); // WAIT_PROCESS
            await receive.WaitAsync(Timeout);
            // The packet led by 2 updates nothing, so the read ADIs keep the values from the
            // earlier packet even though this payload differs.
            Assert.Equal((0x11, 0x22, 0x3344), ((int)read3[0], (int)read1[0], (int)read2[0]));
        }

        [Fact]
        public async Task DataHandler_SendsTheWholeWriteAreaWhenGivenOffsetsLeaveAGap()
        {
            using var remote = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var handler = NewDataHandler(((IPEndPoint)remote.Client.LocalEndPoint).Port);
            var data = new ApplicationData();
            var first = ApplicationDataFactory.NewUnsignedByteInstance(1);
            var second = ApplicationDataFactory.NewUnsignedByteInstance(2);
            data.Register(first);
            data.Register(second);
            (first[0], second[0]) = ((byte)0x11, (byte)0x22);
            handler.AdiDataRequested += (sender, e) =>
            {
                data.HandleTransmitAdiProcessData(e.SendDataBuffer, e.InstanceId, e.IsBigEndian);
                e.Handled = true;
            };
            handler.AddMappedWriteAdi(first, 0);
            // Offset 2 leaves byte 1 unmapped; the sent area still spans bytes 0-2, with the gap
            // sent as zero.
            handler.AddMappedWriteAdi(second, 2);
            handler.IsLittleEndianNetwork = true;

            await handler.SendProcessDataAsync().WaitAsync(Timeout);
            var sent = await remote.ReceiveAsync().WaitAsync(Timeout);
            Assert.Equal(new byte[] { 1, 0x11, 0x00, 0x22 }, sent.Buffer);
        }

        [Fact]
        public async Task DataHandler_RefusesProcessDataWithoutEndiannessOrListener()
        {
            // Port 9 only fills the builder; no peer listens there, and each call below is
            // expected to throw.
            using var handler = NewDataHandler(9);
            handler.AddMappedWriteAdi(ApplicationDataFactory.NewUnsignedByteInstance(1), null);

            // IsLittleEndianNetwork is never assigned here, so both directions refuse to run.
            await Assert.ThrowsAsync<InvalidOperationException>(() => handler.SendProcessDataAsync().WaitAsync(Timeout));
            await Assert.ThrowsAsync<InvalidOperationException>(() => handler.ReceiveProcessDataAsync().WaitAsync(Timeout));

            // Setting the byte order is not enough: with no AdiDataRequested listener attached,
            // sending still throws.
            handler.IsLittleEndianNetwork = false;
            await Assert.ThrowsAsync<InvalidOperationException>(() => handler.SendProcessDataAsync().WaitAsync(Timeout));
        }

        [Fact]
        public void TimedOperation_RaisesOperationTimedOutAfterTheTimeout()
        {
            // The timeout is given in milliseconds, and the event reports the same value back in
            // e.Timeout.
            var operation = new TimedOperation(50);
            using var timedOut = new ManualResetEventSlim();
            int reported = 0;
            operation.OperationTimedOut += (sender, e) => { reported = e.Timeout; timedOut.Set(); };

            operation.Start();

            Assert.True(timedOut.Wait(Timeout));
            Assert.True(operation.TimedOut);
            Assert.Equal(50, reported);
            // Reset clears the TimedOut flag so the same instance can be started again.
            operation.Reset();
            Assert.False(operation.TimedOut);

            // Restarted from its own timeout handler, the new run times out too.
            int count = 0;
            using var timedOutAgain = new ManualResetEventSlim();
            // Both handlers now run on each timeout. The first timeout restarts the operation from
            // inside the event, and the timeout of the restarted run sets timedOutAgain.
            // Interlocked keeps the count right if callbacks run on different threads.
            operation.OperationTimedOut += (sender, e) => { if (Interlocked.Increment(ref count) == 1) operation.Restart(); else timedOutAgain.Set(); };
            operation.Start();
            Assert.True(timedOutAgain.Wait(Timeout));
        }

        [Fact]
        public void CommandChannel_DropsAReplyThatComesAfterItsCommandTimedOut()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var device = Task.Run(() =>
                {
                    // Answers each command with its own data; the first answer comes late.
                    using var client = listener.AcceptTcpClient();
                    var stream = client.GetStream();
                    for (int i = 0; ; i++)
                    {
                        var header = new byte[Message.MessageHeaderLength];
                        // With end of stream not treated as an error, ReadAtLeast returns a short
                        // count once the channel closes the connection, which ends the loop and
                        // lets device.Wait return.
                        if (stream.ReadAtLeast(header, header.Length, false) < header.Length) return;
                        // Header byte 5 is the data size, the same byte GetDataFieldSizeFromHeader
                        // reads.
                        var data = new byte[header[5]];
                        stream.ReadExactly(data);
                        // The first reply is held back 1500 ms, longer than the 1000 passed to the
                        // channel, so the first call times out.
                        if (i == 0) Thread.Sleep(1500);
                        // Clearing bit 0x40 turns the echoed command into a response with the same
                        // fields.
                        header[4] &= 0xBF;
                        stream.Write(header.Concat(data).ToArray());
                    }
                });
                using (var channel = new TORRELIO.AnybusNetGateway.Foundation.CommandChannel(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port, 1000))
                {
                    Assert.Throws<TimeoutException>(() => channel.SendCommandReceiveResponse(Command(1, 1, 1, 0, 0, 0xEE)));
                    // Waiting lets the late reply carrying 0xEE arrive while no command is
                    // outstanding, so the channel has to discard it.
                    Thread.Sleep(1500);
                    // 256 commands later the source id is the timed-out command's again.
                    for (int i = 1; i <= 256; i++)
                    {
                        var response = channel.SendCommandReceiveResponse(Command(1, 1, 1, 0, 0, (byte)i));
                        // Each reply must carry its own command's byte; a stale 0xEE reply matched
                        // to a reused source id would fail here.
                        Assert.Equal(new[] { (byte)i }, response.Data);
                    }
                }
                // Disposing the channel closed the connection, so the device task can finish.
                device.Wait(Timeout);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void TimedOperation_StoppedBeforeTheTimeoutDoesNotTimeOut()
        {
            var operation = new TimedOperation(300);
            using var timedOut = new ManualResetEventSlim();
            operation.OperationTimedOut += (sender, e) => timedOut.Set();

            operation.Start();
            // Stopping right after Start must cancel the pending 300 ms timeout.
            operation.Stop();

            // Waiting 700 ms, more than twice the timeout, gives any pending event time to fire
            // before asserting that it never did.
            Assert.False(timedOut.Wait(700));
            Assert.False(operation.TimedOut);
        }

        [Theory]
        [InlineData(0x03, "Unsupported object")]
        [InlineData(0x01, "unknown")]
        public void ErrorResponseException_CarriesTheErrorCodeAndNamesIt(byte errorCode, string name)
        {
            // The second argument is stored as ExtendedObjectSpecificErrorInfo.
            var exception = new ErrorResponseException(errorCode, new byte[] { 0x07 });

            Assert.Equal(errorCode, exception.ErrorCode);
            Assert.Equal(new byte[] { 0x07 }, exception.ExtendedObjectSpecificErrorInfo);
            // Code 0x03 is named in the message, while code 0x01 gives a message that contains
            // unknown.
            Assert.Contains(name, exception.Message);
        }
    }
}
