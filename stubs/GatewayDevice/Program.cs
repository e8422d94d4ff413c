// Stand-in for the gateway device: the console program. It runs a Device on the address and
// ports from its arguments and takes commands for the PLC side from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Net;

namespace GatewayDevice
{
    public static class Program
    {
        private const string Help = "commands: send <channel> <typeId> <hex bytes> | state <id> | alive on|off | ack on|off | quit";

        /// <summary>Arguments: [address] [commandPort] [messagePort] [dataPort], defaults 127.0.0.1 2000 2001 2002.</summary>
        public static void Main(string[] args)
        {
            IPAddress address = args.Length > 0 ? IPAddress.Parse(args[0]) : IPAddress.Loopback;
            int commandPort = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 2000;
            int messagePort = args.Length > 2 ? int.Parse(args[2], CultureInfo.InvariantCulture) : 2001;
            int dataPort = args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : 2002;
            TextWriter log = TextWriter.Synchronized(Console.Out);

            using (var device = new Device(address, commandPort, messagePort, dataPort, log))
            {
                device.Start();
                log.WriteLine("gateway device stand-in on {0}: command port {1}, message port {2}, data port {3}", address, commandPort, messagePort, dataPort);
                log.WriteLine(Help);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    try
                    {
                        if (!Execute(device, line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries), log)) break;
                    }
                    catch (Exception exception)
                    {
                        log.WriteLine("error: {0}", exception.Message);
                    }
                }
            }
        }

        /// <summary>Runs one command line; returns false for quit.</summary>
        private static bool Execute(Device device, string[] words, TextWriter log)
        {
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "send":
                    if (words.Length < 3) throw new FormatException("usage: send <channel> <typeId> <hex bytes>");
                    byte[] data = Convert.FromHexString(string.Join("", words, 3, words.Length - 3));
                    device.SendMessage(int.Parse(words[1], CultureInfo.InvariantCulture), ushort.Parse(words[2], CultureInfo.InvariantCulture), data);
                    return true;
                case "state":
                    if (words.Length < 2) throw new FormatException("usage: state <id>");
                    device.SetModuleState(byte.Parse(words[1], CultureInfo.InvariantCulture));
                    return true;
                case "alive":
                    device.AliveEcho = OnOff(words);
                    log.WriteLine("alive echo {0}", device.AliveEcho ? "on" : "off");
                    return true;
                case "ack":
                    device.Acknowledge = OnOff(words);
                    log.WriteLine("acknowledging {0}", device.Acknowledge ? "on" : "off");
                    return true;
                case "quit":
                    return false;
                default:
                    log.WriteLine(Help);
                    return true;
            }
        }

        private static bool OnOff(string[] words)
        {
            if (words.Length == 2 && words[1] == "on") return true;
            if (words.Length == 2 && words[1] == "off") return false;
            throw new FormatException("expected on or off");
        }
    }
}
