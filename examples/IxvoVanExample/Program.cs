/*
 * Sets up an IxvoVanGateway from the arguments and subscribes printers to its status, exception
 * and twelve machine events. It then starts communication and turns each input line into a gateway
 * call. Every call goes through Run, so a failing command never ends the loop, and the gateway is
 * disposed after quit or end of input.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using Anybus.IxvoVan;
using TORRELIO.AnybusNetGateway;

namespace IxvoVanExample
{
    /// <summary>
    /// Connects to the gateway through the IxvoVan wrapper, prints what arrives and posts the
    /// output parameters typed on standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Arguments are positional: address, connection port, local data port. A missing one
            // falls back to loopback, the wrapper's default port or 2003, and a malformed one
            // throws before anything connects.
            IPAddress address = IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.1");
            int connectionPort = args.Length > 1 ? int.Parse(args[1]) : IxvoVanGateway.DefaultConnectionTcpPort;
            int localDataPort = args.Length > 2 ? int.Parse(args[2]) : 2003;

            using (var gateway = new IxvoVanGateway(address, connectionPort, localDataPort))
            {
                gateway.GatewayStatusChanged += (sender, e) => Console.WriteLine("status: {0} -> {1}", e.OldStatus, e.NewStatus);
                gateway.CommunicationException += (sender, e) => Console.WriteLine("communication exception: {0}", e.Exception.Message);
                MessageChannelType channel = gateway.MessageChannel;
                channel.Machine1Received += (sender, e) => Print("Machine1", e);
                channel.Machine2Received += (sender, e) => Print("Machine2", e);
                channel.Machine3Received += (sender, e) => Print("Machine3", e);
                channel.Machine4Received += (sender, e) => Print("Machine4", e);
                channel.Machine5Received += (sender, e) => Print("Machine5", e);
                channel.Machine6Received += (sender, e) => Print("Machine6", e);
                channel.Machine7Received += (sender, e) => Print("Machine7", e);
                channel.Machine8Received += (sender, e) => Print("Machine8", e);
                channel.Machine9Received += (sender, e) => Print("Machine9", e);
                channel.Machine10Received += (sender, e) => Print("Machine10", e);
                channel.Machine11Received += (sender, e) => Print("Machine11", e);
                channel.Machine12Received += (sender, e) => Print("Machine12", e);

                Console.WriteLine("commands: twelve 0/1 digits (post the output parameters), stop, start, reset, quit");
                // Handlers are attached first, so events raised once communication starts already
                // reach them.
                Run(gateway.StartCommunication);

                string line;
                // The loop stops at end of input or on quit with surrounding spaces. The trim is
                // repeated below because the loop test does not keep the trimmed text.
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    line = line.Trim();
                    // Exactly twelve characters, each 0 or 1, become the twelve flags in order;
                    // for example 100000000001 sets only the first and last.
                    if (line.Length == 12 && line.All(c => c == '0' || c == '1'))
                    {
                        bool[] p = line.Select(c => c == '1').ToArray();
                        Run(() => channel.PostOutput_Parameters(p[0], p[1], p[2], p[3], p[4], p[5], p[6], p[7], p[8], p[9], p[10], p[11]));
                    }
                    else if (line == "stop") Run(gateway.StopCommunication);
                    else if (line == "start") Run(gateway.StartCommunication);
                    else if (line == "reset") Run(gateway.ResetGateway);
                    else if (line.Length > 0) Console.WriteLine("unknown command: {0}", line);
                }
            }
        }

        /// <summary>
        /// Catches every exception and prints its type name and message instead of ok, so one
        /// failed call leaves the input loop running.
        /// </summary>
        private static void Run(Action action)
        {
            try
            {
                action();
                Console.WriteLine("ok");
            }
            catch (Exception exception)
            {
                Console.WriteLine("{0}: {1}", exception.GetType().Name, exception.Message);
            }
        }

        private static void Print(string name, EventArgs e)
        {
            Console.WriteLine("{0} received:", name);
            foreach (var property in e.GetType().GetProperties())
            {
                object value = property.GetValue(e);
                var list = value as IList;
                // Properties are read by reflection. A list value has its items read as chars,
                // joined into a string and stripped of trailing nul characters; any other value
                // prints through its ToString.
                Console.WriteLine("  {0} = {1}", property.Name, list != null ? new string(list.Cast<char>().ToArray()).TrimEnd('\0') : value);
            }
        }
    }
}
