// Stand-in for the gateway device: the PLC behind it. It holds the mapped ADIs, the write area
// (host to PLC) and the read area (PLC to host), echoes the alive counter and plays the PLC's
// part of the message channel handshakes. Not thread-safe: Device calls it under its lock.
using System;
using System.Collections.Generic;
using TORRELIO.Common;
using System.Linq;
using postit.enums;

namespace GatewayDevice
{
    /// <summary>
    /// A message the host posted on a channel and the stand-in recorded.
    /// </summary>
    public class MessageRecordedEventArgs : EventArgs
    {
        public MessageRecordedEventArgs(int channel, ushort? typeId, byte[] data)
        {
            Channel = channel;
            TypeId = typeId;
            Data = data;
        }

        public int Channel { get; private set; }

        /// <summary>Null when the channel has no type id ADI.</summary>
        public ushort? TypeId { get; private set; }

        /// <summary>The whole message data ADI (empty when not mapped).</summary>
        public byte[] Data { get; private set; }
    }

    internal sealed class Plc
    {
        private const byte NoAction = 0;
        private const byte Request = 1;
        private const byte Acknowledge = 2;

        /// <summary>A mapped ADI: its place in the write or read area.</summary>
        private sealed class Adi
        {
            public ushort Number;
            public bool InWriteArea;
            public DataType Type;
            public int Offset;
            public int Size;
        }

        /// <summary>One direction of a channel: a run of ADIs mapped to the same area.</summary>
        private sealed class Run
        {
            public Adi StatusItToPlc;
            public Adi StatusPlcToIt;
            public Adi TypeId;
            public Adi Data;

            public static Run From(List<Adi> adis)
            {
                if (adis.Count < 2) return null;
                var run = new Run { StatusItToPlc = adis[0], StatusPlcToIt = adis[1] };
                int next = 2;
                if (next < adis.Count && adis[next].Type == DataType.UINT16) run.TypeId = adis[next++];
                if (next < adis.Count) run.Data = adis[next];
                return run;
            }
        }

        private sealed class Channel
        {
            public Run Write;
            public Run Read;
        }

        private readonly List<Adi> mapping = new List<Adi>();
        private readonly List<Channel> channels = new List<Channel>();
        private Adi alive;
        private Adi aliveEcho;

        /// <summary>The byte order of the message type ids: the fieldbus data format.</summary>
        public bool BigEndian;

        public byte[] WriteArea = new byte[0];
        public byte[] ReadArea = new byte[0];

        public int ChannelCount
        {
            get { return channels.Count; }
        }

        /// <summary>
        /// Maps an ADI at the end of its area and returns its byte offset there.
        /// </summary>
        public int Map(bool inWriteArea, ushort number, DataType type, int count)
        {
            var adi = new Adi { Number = number, InWriteArea = inWriteArea, Type = type, Size = type.Size * count };
            adi.Offset = inWriteArea ? WriteArea.Length : ReadArea.Length;
            mapping.Add(adi);
            if (inWriteArea) Array.Resize(ref WriteArea, adi.Offset + adi.Size);
            else Array.Resize(ref ReadArea, adi.Offset + adi.Size);
            FindChannels();
            return adi.Offset;
        }

        public void Clear()
        {
            mapping.Clear();
            FindChannels();
            WriteArea = new byte[0];
            ReadArea = new byte[0];
        }

        /// <summary>
        /// First write ADI = alive counter, first read ADI = its echo; after them each run of
        /// write ADIs followed by a run of read ADIs (in mapping order) is one channel.
        /// </summary>
        private void FindChannels()
        {
            alive = mapping.FirstOrDefault(adi => adi.InWriteArea);
            aliveEcho = mapping.FirstOrDefault(adi => !adi.InWriteArea);
            var runs = new List<List<Adi>>();
            foreach (Adi adi in mapping.Where(adi => adi != alive && adi != aliveEcho))
            {
                if (runs.Count == 0 || runs[runs.Count - 1][0].InWriteArea != adi.InWriteArea) runs.Add(new List<Adi>());
                runs[runs.Count - 1].Add(adi);
            }
            List<Run> writeRuns = runs.Where(run => run[0].InWriteArea).Select(Run.From).ToList();
            List<Run> readRuns = runs.Where(run => !run[0].InWriteArea).Select(Run.From).ToList();
            channels.Clear();
            for (int i = 0; i < Math.Min(writeRuns.Count, readRuns.Count) && writeRuns[i] != null && readRuns[i] != null; i++)
            {
                channels.Add(new Channel { Write = writeRuns[i], Read = readRuns[i] });
            }
        }

        /// <summary>
        /// Takes the write area from a host datagram ([seq][write area]) and plays the PLC's part;
        /// returns the messages recorded.
        /// </summary>
        public List<MessageRecordedEventArgs> OnHostData(byte[] datagram, bool aliveEcho, bool acknowledge)
        {
            Array.Copy(datagram, 1, WriteArea, 0, Math.Min(datagram.Length - 1, WriteArea.Length));
            if (aliveEcho && alive != null && this.aliveEcho != null)
            {
                Array.Copy(WriteArea, alive.Offset, ReadArea, this.aliveEcho.Offset, Math.Min(alive.Size, this.aliveEcho.Size));
            }

            var recorded = new List<MessageRecordedEventArgs>();
            for (int i = 0; i < channels.Count; i++)
            {
                Channel channel = channels[i];
                // IT to PLC: answer the host's request, clear the answer when the host clears it.
                byte request = WriteArea[channel.Write.StatusItToPlc.Offset];
                int answer = channel.Read.StatusItToPlc.Offset;
                if (request == Request && ReadArea[answer] == NoAction && acknowledge)
                {
                    Run run = channel.Write;
                    ushort? typeId = run.TypeId != null ? Converter.ToUInt16(new ReadOnlyListSegment<byte>(WriteArea, run.TypeId.Offset, 2), BigEndian) : (ushort?) null;
                    byte[] data = run.Data != null ? WriteArea.Skip(run.Data.Offset).Take(run.Data.Size).ToArray() : new byte[0];
                    recorded.Add(new MessageRecordedEventArgs(i, typeId, data));
                    ReadArea[answer] = Acknowledge;
                }
                else if (request == NoAction)
                {
                    ReadArea[answer] = NoAction;
                }

                // PLC to IT: clear our request once the host acknowledges it.
                int plcRequest = channel.Read.StatusPlcToIt.Offset;
                if (WriteArea[channel.Write.StatusPlcToIt.Offset] == Acknowledge && ReadArea[plcRequest] == Request)
                {
                    ReadArea[plcRequest] = NoAction;
                }
            }
            return recorded;
        }

        /// <summary>
        /// Writes a message from the PLC into a channel's read run and raises its request flag.
        /// </summary>
        public void PutMessage(int channelNumber, ushort typeId, byte[] data)
        {
            if (channelNumber < 0 || channelNumber >= channels.Count)
            {
                throw new ArgumentOutOfRangeException("channelNumber", string.Format("There are {0} channels.", channels.Count));
            }
            Run run = channels[channelNumber].Read;
            int capacity = run.Data != null ? run.Data.Size : 0;
            if (data.Length > capacity)
            {
                throw new ArgumentException(string.Format("The message data of channel {0} holds {1} bytes.", channelNumber, capacity));
            }
            if (ReadArea[run.StatusPlcToIt.Offset] != NoAction)
            {
                throw new InvalidOperationException(string.Format("The previous message on channel {0} is not acknowledged yet.", channelNumber));
            }
            if (run.TypeId != null)
            {
                Converter.GetBytes(new ListSegment<byte>(ReadArea, run.TypeId.Offset, 2), typeId, BigEndian);
            }
            if (run.Data != null)
            {
                Array.Clear(ReadArea, run.Data.Offset, run.Data.Size);
                Array.Copy(data, 0, ReadArea, run.Data.Offset, data.Length);
            }
            ReadArea[run.StatusPlcToIt.Offset] = Request;
        }

        /// <summary>Gets the bytes of a write area ADI.</summary>
        public byte[] GetWriteAdi(ushort number)
        {
            Adi adi = Find(number, true);
            return WriteArea.Skip(adi.Offset).Take(adi.Size).ToArray();
        }

        /// <summary>Sets the bytes of a read area ADI.</summary>
        public void SetReadAdi(ushort number, byte[] value)
        {
            Adi adi = Find(number, false);
            if (value.Length != adi.Size)
            {
                throw new ArgumentException(string.Format("ADI {0} has {1} bytes.", number, adi.Size));
            }
            Array.Copy(value, 0, ReadArea, adi.Offset, value.Length);
        }

        private Adi Find(ushort number, bool inWriteArea)
        {
            Adi adi = mapping.FirstOrDefault(candidate => candidate.Number == number && candidate.InWriteArea == inWriteArea);
            if (adi == null)
            {
                throw new ArgumentException(string.Format("ADI {0} is not mapped to the {1} area.", number, inWriteArea ? "write" : "read"));
            }
            return adi;
        }
    }
}
