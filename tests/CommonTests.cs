/*
 * Exercises the TORRELIO.Common helpers one behaviour per test: byte-order conversion in Converter
 * and AbccTypes, list windows, spreadsheet cell names, enum descriptions and small utilities,
 * socket liveness, trace and property-ordering hooks, and the file-backed event logger. Each test
 * builds its own inputs and checks results against hand-computed bytes or strings. The only shared
 * state is process-wide: Trace.Listeners, the EVENTLOG_DIR variable and whether EventLogger is
 * started. The tests that touch these restore them in finally blocks, so other tests in the same
 * process do not see the change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TORRELIO.Common;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Converter_WritesAndReadsIntegersInTheRequestedByteOrder(bool bigEndian)
        {
            // Expected takes bytes listed least significant first and reverses them for the
            // big-endian run, so each assertion states the layout once and checks both orders.
            byte[] Expected(params byte[] littleEndian) => bigEndian ? littleEndian.Reverse().ToArray() : littleEndian;
            var two = new byte[2];
            var four = new byte[4];

            // -2 as a short is 0xFFFE, so little-endian gives FE FF and big-endian gives FF FE;
            // reading it back must restore the sign.
            Converter.GetBytes(two, (short)-2, bigEndian);
            Assert.Equal(Expected(0xFE, 0xFF), two);
            Assert.Equal((short)-2, Converter.ToInt16(two, bigEndian));

            Converter.GetBytes(two, (ushort)0xABCD, bigEndian);
            Assert.Equal(Expected(0xCD, 0xAB), two);
            Assert.Equal((ushort)0xABCD, Converter.ToUInt16(two, bigEndian));

            // unchecked is needed because 0xFE020304 exceeds int.MaxValue, so the value is
            // negative; its top byte FE must land last in little-endian order.
            Converter.GetBytes(four, unchecked((int)0xFE020304), bigEndian);
            Assert.Equal(Expected(0x04, 0x03, 0x02, 0xFE), four);
            Assert.Equal(unchecked((int)0xFE020304), Converter.ToInt32(four, bigEndian));

            Converter.GetBytes(four, 0xF1020304u, bigEndian);
            Assert.Equal(Expected(0x04, 0x03, 0x02, 0xF1), four);
            Assert.Equal(0xF1020304u, Converter.ToUInt32(four, bigEndian));
        }

        [Fact]
        public void Converter_WritesAndReadsBoolsBytesAndStrings()
        {
            // The 0xEE filler shows which bytes each write touches.
            var buffer = new byte[] { 0xEE, 0xEE, 0xEE };

            // A true bool is written as 1 in the first byte.
            Converter.GetBytes(buffer, true);
            Assert.Equal(1, buffer[0]);
            // Any nonzero byte, such as 7, reads as true.
            Assert.True(Converter.ToBool(new byte[] { 7 }));
            Assert.False(Converter.ToBool(new byte[] { 0 }));

            Converter.GetBytes(buffer, (byte)0x9A);
            Assert.Equal(0x9A, Converter.ToUInt8(buffer));

            // Latin-1, one byte per character; bytes past the string are left alone.
            Converter.GetBytes(buffer, "Aé");
            // é is U+00E9, which fits in one byte as E9, so two characters fill two bytes and the
            // third byte keeps its EE.
            Assert.Equal(new byte[] { 0x41, 0xE9, 0xEE }, buffer);
            // The read is given only the two written bytes, because the filler is not part of the
            // string.
            Assert.Equal("Aé", Converter.ToString(buffer.Take(2).ToArray()));
        }

        [Fact]
        public void Converter_RejectsBuffersThatAreTooSmall()
        {
            // An int needs four bytes, a two-character string needs two, and a UInt16 read needs
            // two, so each of these buffers is one byte short.
            Assert.Throws<ArgumentException>(() => Converter.GetBytes(new byte[3], 1, false));
            Assert.Throws<ArgumentException>(() => Converter.GetBytes(new byte[1], "ab"));
            Assert.Throws<ArgumentException>(() => Converter.ToUInt16(new byte[1]));
            // A null buffer raises ArgumentNullException, which is a separate check from the size
            // check.
            Assert.Throws<ArgumentNullException>(() => Converter.GetBytes(null, (byte)1));
        }

        /// <summary>
        /// Each InlineData value is boxed as object, so value.GetType() selects the conversion:
        /// there is one case per supported scalar type, plus a string.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData((sbyte)-5)]
        [InlineData((short)-2)]
        [InlineData(-70000)]
        [InlineData(-5000000000L)]
        [InlineData((byte)200)]
        [InlineData((ushort)0xABCD)]
        [InlineData(0xF1020304u)]
        [InlineData(0xF102030405060708ul)]
        [InlineData(1.5f)]
        [InlineData("Grüße")]
        public void AbccTypes_ValuesRoundTripInBothByteOrders(object value)
        {
            // AbccTypes takes a littleEndian flag, the opposite sense of Converter's bigEndian, so
            // true here means least significant byte first.
            foreach (var littleEndian in new[] { true, false })
            {
                var bytes = AbccTypes.ConvertToBytes(value, littleEndian).ToList();

                // A string converts to one byte per character, so Grüße gives 5 bytes; every other
                // type must match its fieldbus size, for example 8 for the ulong and 4 for the
                // float.
                var expectedCount = value is string text ? text.Length : AbccTypes.GetFieldbusSizeOfType(value.GetType());
                Assert.Equal(expectedCount, bytes.Count);
                // ConvertFromBytes is given the runtime type, so the boxed result must equal the
                // original value and not merely carry the same bytes.
                Assert.Equal(value, AbccTypes.ConvertFromBytes(bytes, value.GetType(), littleEndian));
            }
        }

        [Fact]
        public void AbccTypes_ConvertToBytes_OrdersBytesAndSequenceElements()
        {
            // 0x01020304 gives 4 3 2 1 with littleEndian true and 1 2 3 4 with false.
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, AbccTypes.ConvertToBytes(0x01020304, true));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, AbccTypes.ConvertToBytes(0x01020304, false));
            Assert.Equal(0x01020304, AbccTypes.ConvertFromBytes(new byte[] { 1, 2, 3, 4 }, typeof(int), false));

            // Sequences convert element by element in their order, each element in the requested
            // byte order: 0x0102 then 0x0304, big-endian, give 1 2 3 4.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, AbccTypes.ConvertToBytes(new ushort[] { 0x0102, 0x0304 }, false));
            // 1.5f is the IEEE 754 single 0x3FC00000, so its big-endian bytes are 3F C0 00 00; the
            // 2.5f used below is 0x40200000.
            Assert.Equal(new byte[] { 0x3F, 0xC0, 0, 0 }, AbccTypes.ConvertToBytes(1.5f, false));
            Assert.Equal(1.5f, AbccTypes.ConvertFromBytes(new byte[] { 0x3F, 0xC0, 0, 0 }, typeof(float), false));
            Assert.Equal(new byte[] { 0x3F, 0xC0, 0, 0, 0x40, 0x20, 0, 0 }, AbccTypes.ConvertToBytes(new[] { 1.5f, 2.5f }, false));
            // A List works as well as an array; little-endian swaps the bytes within each short,
            // giving 2 1 then 4 3, while the element order stays.
            Assert.Equal(new byte[] { 2, 1, 4, 3 }, AbccTypes.ConvertToBytes(new List<short> { 0x0102, 0x0304 }, true));
            // Bools take one byte each, and so do chars: ß is U+00DF and is written as DF.
            Assert.Equal(new byte[] { 1, 0, 1 }, AbccTypes.ConvertToBytes(new[] { true, false, true }, true));
            Assert.Equal(new byte[] { 0x41, 0xDF }, AbccTypes.ConvertToBytes(new[] { 'A', 'ß' }, true));
        }

        [Fact]
        public void AbccTypes_RejectsUnsupportedTypesAndWrongLengths()
        {
            // double is outside the supported set: writing it, as a scalar or inside an array,
            // raises NotImplementedException, while reading it raises ArgumentException.
            Assert.False(AbccTypes.IsSupportedType(typeof(double)));
            Assert.Throws<NotImplementedException>(() => AbccTypes.ConvertToBytes(2.5, true));
            Assert.Throws<NotImplementedException>(() => AbccTypes.ConvertToBytes(new[] { 2.5 }, true));
            Assert.Throws<ArgumentException>(() => AbccTypes.ConvertFromBytes(new byte[8], typeof(double), true));
            // Three bytes cannot hold an int, so a wrong length is refused.
            Assert.Throws<ArgumentException>(() => AbccTypes.ConvertFromBytes(new byte[3], typeof(int), true));
            // decimal has no fieldbus size, so even the size query throws.
            Assert.Throws<ArgumentException>(() => AbccTypes.GetFieldbusSizeOfType(typeof(decimal)));
        }

        [Fact]
        public void ListSegment_IsAWritableViewOverPartOfTheList()
        {
            var list = new List<int> { 0, 1, 2, 3, 4, 5 };
            // Offset 2 and count 3 view list indices 2 to 4.
            var segment = new ListSegment<int>(list, 2, 3);

            Assert.Equal(3, segment.Count);
            // Indices are relative to the window, so segment[1] is list[3].
            Assert.Equal(3, segment[1]);
            Assert.Equal(new[] { 2, 3, 4 }, segment);
            // 5 is in the list but outside the window.
            Assert.Equal(new[] { true, false }, new[] { segment.Contains(4), segment.Contains(5) });

            // A write goes straight to the underlying list.
            segment[0] = 20;
            Assert.Equal(20, list[2]);

            var copy = new int[4];
            // CopyTo places the window starting at index 1 of the target, and copy[0] keeps its
            // default 0.
            segment.CopyTo(copy, 1);
            Assert.Equal(new[] { 0, 20, 3, 4 }, copy);

            // The window has a fixed size, so Add is not supported.
            Assert.Throws<NotSupportedException>(() => segment.Add(6));
        }

        [Fact]
        public void ReadOnlyListSegment_IsAViewOverPartOfTheList()
        {
            var list = new List<string> { "a", "b", "c", "d" };
            // Offset 1 and count 2 view "b" and "c".
            var segment = new ReadOnlyListSegment<string>(list, 1, 2);

            Assert.Equal(2, segment.Count);
            Assert.Equal("c", segment[1]);
            Assert.Equal(new[] { "b", "c" }, segment);

            // The segment reads the list live, so a later change to the list shows through it.
            list[1] = "B";
            Assert.Equal("B", segment[0]);
        }

        [Fact]
        public void Segments_RejectWindowsOutsideTheList()
        {
            var list = new List<int> { 0, 1, 2 };

            // An offset equal to the list length is refused even with count 0; offset 1 with count
            // 3 would end past the last index.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ListSegment<int>(list, 3, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new ListSegment<int>(list, 1, 3));
            // A negative offset, or a window that ends past the end (2 + 2 > 3), is refused for
            // the read-only segment too.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ReadOnlyListSegment<int>(list, -1, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => new ReadOnlyListSegment<int>(list, 2, 2));
        }

        /// <summary>
        /// Columns are letters with no zero digit, A standing for 0: after Z (25) comes AA (26),
        /// and after ZZ (701) comes AAA (702). Rows are zero-based and are printed plus one.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "A1")]
        [InlineData(9, 25, "Z10")]
        [InlineData(0, 26, "AA1")]
        [InlineData(11, 27, "AB12")]
        [InlineData(0, 51, "AZ1")]
        [InlineData(99, 701, "ZZ100")]
        [InlineData(0, 702, "AAA1")]
        public void Spreadsheet_ConvertsBetweenIndicesAndCellIdentifiers(int row, int column, string identifier)
        {
            // Example: row 11, column 27. 27 = 1·26 + 1 gives the letters A then B, and the row
            // prints as 12, so the result is AB12.
            Assert.Equal(identifier, Spreadsheet.IndicesToIdentifier(row, column));

            // Parsing accepts lower-case letters, so the lower-cased identifier must map back to
            // the same indices.
            Spreadsheet.IdentifierToIndices(identifier.ToLowerInvariant(), out var parsedRow, out var parsedColumn);
            Assert.Equal((row, column), (parsedRow, parsedColumn));
        }

        [Fact]
        public void Spreadsheet_SplitRange_SplitsAtTheColon()
        {
            Assert.Equal(Tuple.Create("A1", "C3"), Spreadsheet.SplitRange("A1:C3"));
        }

        [Fact]
        public void Spreadsheet_RejectsInvalidInput()
        {
            // A range needs exactly one colon, so a range with none or with two is refused.
            Assert.Throws<ArgumentException>(() => Spreadsheet.SplitRange("A1B2"));
            Assert.Throws<ArgumentException>(() => Spreadsheet.SplitRange("A1:B2:C3"));
            // An identifier must put its letters before its digits, so 1A is refused; negative
            // indices are refused in both conversions.
            Assert.Throws<ArgumentException>(() => Spreadsheet.IdentifierToIndices("1A", out _, out _));
            Assert.Throws<ArgumentException>(() => Spreadsheet.ColumnIndexToIdentifier(-1));
            Assert.Throws<ArgumentException>(() => Spreadsheet.IndicesToIdentifier(-1, 0));
        }

        /// <summary>
        /// Red has a Description attribute and Green has none, so both lookup paths are covered.
        /// </summary>
        private enum Color
        {
            [Description("Bright red")]
            Red,
            Green,
        }

        [Fact]
        public void Utility_MapsEnumValuesToDescriptionsAndBack()
        {
            Assert.Equal("Bright red", Utility.GetEnumDescription(Color.Red));
            // Without a Description attribute, the enum name is used.
            Assert.Equal("Green", Utility.GetEnumDescription(Color.Green));

            Assert.Equal(Color.Red, Utility.GetEnumValueFromDescription<Color>("Bright red"));
            Assert.Equal(Color.Green, Utility.GetEnumValueFromDescription<Color>("Green"));
            // Lookup matches descriptions: Red's description is Bright red, so its plain name does
            // not match.
            Assert.Throws<ArgumentException>(() => Utility.GetEnumValueFromDescription<Color>("Red"));

            // The Try form returns false for an unknown description instead of throwing.
            Assert.True(Utility.TryGetEnumValueFromDescription("Green", out Color found));
            Assert.Equal(Color.Green, found);
            Assert.False(Utility.TryGetEnumValueFromDescription("Blue", out Color _));

            // A type argument that is not an enum, such as int, is refused at run time.
            Assert.Throws<ArgumentException>(() => Utility.GetEnumValueFromDescription<int>("1"));
        }

        private class Sample
        {
            public string Name { get; set; }

            public int Size { get; set; }
        }

        [Fact]
        public void Utility_GetPropertyName_ReadsTheMemberFromTheLambda()
        {
            var sample = new Sample();

            // The member name is read from the lambda body, both in the typed-parameter form and
            // in a closure over a local.
            Assert.Equal("Name", Utility.GetPropertyName<Sample>(s => s.Name));
            Assert.Equal("Size", Utility.GetPropertyName<Sample>(s => s.Size));
            Assert.Equal("Size", Utility.GetPropertyName(() => sample.Size));
            // A method call is not a member access, so both forms throw ArgumentException.
            Assert.Throws<ArgumentException>(() => Utility.GetPropertyName<Sample>(s => s.ToString()));
            Assert.Throws<ArgumentException>(() => Utility.GetPropertyName(() => sample.ToString()));
        }

        [Fact]
        public void Utility_HexDump_FormatsBytesAsSpacedHex()
        {
            // Each byte becomes two upper-case hex digits, and the digits are joined by single
            // spaces with none at the end.
            Assert.Equal("0A 1B FF", Utility.HexDump(new byte[] { 0x0A, 0x1B, 0xFF }));
            // Any IEnumerable<byte> is accepted, not only arrays.
            Assert.Equal("0A 1B FF", Utility.HexDump(new byte[] { 0x0A, 0x1B, 0xFF }.Select(b => b)));
            // No bytes give an empty string.
            Assert.Equal("", Utility.HexDump(new byte[0]));
        }

        [Fact]
        public void Utility_CountDistinct_CountsEachValueInOrderOfAppearance()
        {
            var counts = Utility.CountDistinct(new[] { "b", "a", "b", "c", "b" });

            // b appears three times and first, so it leads; a and c follow in the order they first
            // appear.
            Assert.Equal(new[] { Tuple.Create("b", 3), Tuple.Create("a", 1), Tuple.Create("c", 1) }, counts);
        }

        [Fact]
        public void Utility_TryDeleteFile_DeletesOrReturnsTheError()
        {
            // GetTempFileName creates an empty file, so the first delete has something to remove.
            var path = Path.GetTempFileName();

            // A null result means success; deleting the file again also returns null, because
            // File.Delete does not fail for a missing file.
            Assert.Null(Utility.TryDeleteFile(path));
            Assert.False(File.Exists(path));
            Assert.Null(Utility.TryDeleteFile(path));

            // path is a file, so no folder exists below it; the resulting error is returned as an
            // exception object instead of being thrown.
            var inMissingFolder = Path.Combine(path, "missing", "file.txt");
            Assert.IsType<DirectoryNotFoundException>(Utility.TryDeleteFile(inMissingFolder));
        }

        [Fact]
        public void ExtensionMethods_Format_FillsPlaceholders()
        {
            // Format applies composite formatting to the string it is called on.
            Assert.Equal("1-x", "{0}-{1}".Format(1, "x"));
        }

        [Fact]
        public void ExtensionMethods_AsReadOnly_IsALiveReadOnlyView()
        {
            var list = new List<int> { 1, 2 };
            // The view wraps the list, so an item added later appears in it.
            var view = ExtensionMethods.AsReadOnly(list);

            list.Add(3);
            Assert.Equal(new[] { 1, 2, 3 }, view);
            // Writing through the IList interface is refused.
            Assert.Throws<NotSupportedException>(() => { ((IList<int>)view)[0] = 5; });
        }

        [Fact]
        public void ExtensionMethods_IsConnected_TellsLiveFromClosedConnections()
        {
            // Port 0 lets the operating system pick a free port, which is then read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var endPoint = (IPEndPoint)listener.LocalEndpoint;

                using (var unconnected = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    // A socket that never connected reports false.
                    Assert.False(unconnected.IsConnected());
                }

                using (var client = new TcpClient())
                {
                    // The receive timeout caps any blocking receive on the client at 5 s, so the
                    // test cannot hang.
                    client.Client.ReceiveTimeout = 5000;
                    client.Connect(endPoint);
                    using (var server = listener.AcceptSocket())
                    {
                        // Nothing queued: answers without waiting for data.
                        Assert.True(client.Client.IsConnected());
                        // With a byte queued, the check must still report connected.
                        server.Send(new byte[] { 42 });
                        Assert.True(client.Client.IsConnected());
                    }
                }

                using (var client = new TcpClient())
                {
                    client.Client.ReceiveTimeout = 5000;
                    client.Connect(endPoint);
                    // The server side is accepted and closed at once, so the client finds the peer
                    // gone.
                    listener.AcceptSocket().Close();
                    Assert.False(client.Client.IsConnected());
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void EventRaisingTraceListener_RaisesAnEventPerTraceMessage()
        {
            // Each Write or WriteLine that reaches the listener raises TraceMessageReceived with
            // the text and whether that text ends a line.
            var listener = new EventRaisingTraceListener();
            var received = new List<(string, bool)>();
            listener.TraceMessageReceived += (sender, e) => received.Add((e.Message, e.TerminatesLine));

            // Trace.Listeners is process-wide, so the listener is removed in finally even when a
            // write throws.
            Trace.Listeners.Add(listener);
            try
            {
                Trace.Write("partial");
                Trace.WriteLine("whole");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Equal(new[] { ("partial", false), ("whole", true) }, received);
        }

        /// <summary>
        /// PropertySorter is the type converter here, so TypeDescriptor.GetConverter returns it,
        /// and its GetProperties decides the order.
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        private class Ordered
        {
            [PropertyOrder(2)]
            public int Alpha { get; set; }

            public int Delta { get; set; }

            [PropertyOrder(1)]
            public int Zulu { get; set; }

            public int Charlie { get; set; }
        }

        [Fact]
        public void PropertySorter_ListsPropertiesByOrderThenByName()
        {
            var value = new Ordered();

            var names = TypeDescriptor.GetConverter(value).GetProperties(value)
                .Cast<PropertyDescriptor>().Select(property => property.Name);

            // Properties that have PropertyOrder come first, by number (Zulu 1, Alpha 2); the rest
            // follow by name (Charlie, Delta).
            Assert.Equal(new[] { "Zulu", "Alpha", "Charlie", "Delta" }, names);
        }
    }

    public class EventLoggerTests
    {
        private enum TestEvents
        {
            /// <summary>
            /// Enum values serve as event ids; Muted has Enabled false and never appears among the
            /// logged entries.
            /// </summary>
            [EventLogDescription(Enabled = true, EntryType = EventLogEntryType.Error, Description = "Pump failed.")]
            PumpFailed = 101,

            [EventLogDescription(Enabled = false, EntryType = EventLogEntryType.Warning, Description = "Muted.")]
            Muted = 102,
        }

        [Fact]
        public void EnumDescriptionEventLogger_WritesStartEventAndStopEntries()
        {
            // EVENTLOG_DIR makes the logger write tab-separated lines to a file in that folder;
            // the previous value is saved here and restored in finally.
            var previousFolder = Environment.GetEnvironmentVariable("EVENTLOG_DIR");
            // A fresh folder and a GUID-based source keep this test's lines apart from those of
            // any other writer.
            var folder = Path.Combine(Path.GetTempPath(), "eventlog-" + Guid.NewGuid().ToString("N"));
            var source = "CommonTests-" + Guid.NewGuid().ToString("N");
            const string logName = "CommonTestsLog";
            Environment.SetEnvironmentVariable("EVENTLOG_DIR", folder);
            try
            {
                // 7 is the category written with every event from this logger.
                var logger = new EnumDescriptionEventLogger<TestEvents>(source, logName, 7);
                Assert.True(logger.Initialized);

                // This event is logged before StartLogging, so it does not appear among the
                // entries.
                logger.LogEvent(TestEvents.PumpFailed, "before start");
                EventLogger.StartLogging();
                // The newline is written as " | ", and the message is followed by the name of the
                // calling function.
                logger.LogEvent(TestEvents.PumpFailed, "Pressure\nlost");
                logger.LogEvent(TestEvents.PumpFailed);
                logger.LogEvent(TestEvents.Muted);
                EventLogger.StopLogging();

                // Fields: time, log, source, type, id, category, message.
                var entries = File.ReadAllLines(Path.Combine(folder, logName + ".log"))
                    .Select(line => line.Split('\t'))
                    .Where(fields => fields[2] == source)
                    .ToList();

                // The four entries are the start entry, the two PumpFailed events logged after
                // start, and the stop entry; the early event and the disabled Muted event are
                // absent.
                Assert.Equal(4, entries.Count);
                Assert.All(entries, fields => Assert.Equal(logName, fields[1]));
                // The start entry is Information with id 1 and category 1; the stop entry uses id
                // 2 with the same category.
                Assert.Equal(new[] { "Information", "1", "1" }, entries[0].Skip(3).Take(3));
                Assert.StartsWith("Event logger started.", entries[0][6]);
                // A logged event uses its enum value, 101, as id and the logger's category, 7.
                Assert.Equal(new[] { "Error", "101", "7" }, entries[1].Skip(3).Take(3));
                Assert.StartsWith("Pressure | lost | ", entries[1][6]);
                Assert.Contains("Function: EnumDescriptionEventLogger_WritesStartEventAndStopEntries()", entries[1][6]);
                // Without an extra message, the entry starts with the Description text.
                Assert.StartsWith("Pump failed.", entries[2][6]);
                Assert.Equal(new[] { "Information", "2", "1" }, entries[3].Skip(3).Take(3));
                Assert.StartsWith("Event logger stopped.", entries[3][6]);
            }
            finally
            {
                // Stops logging again in case an assertion failed before the stop above, so the
                // process-wide logger is not left running.
                EventLogger.StopLogging();
                Environment.SetEnvironmentVariable("EVENTLOG_DIR", previousFolder);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
