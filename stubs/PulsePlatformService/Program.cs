// Stand-in for the Newsfeed platform service (a server that can't be had here): a console program that
// serves the platform's remoting contracts over a TCP channel. Every MarshalByRefObject class in this
// program that implements a contract interface is published as a singleton at the URI its clients
// compute: <endpoint>/<interface's full name>.
//   usage: PulsePlatformService [port]   (default 5167; the state folder is PULSE_STATE_DIR or ./state)
using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Collections;
using System.Threading;

namespace PulsePlatformService
{
    static class Program
    {
        public static string StateDirectory =>
            Environment.GetEnvironmentVariable("PULSE_STATE_DIR") ?? System.IO.Path.Combine(Environment.CurrentDirectory, "state");

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5167;
            var properties = new Hashtable { ["port"] = port, ["bindTo"] = "127.0.0.1" };
            var serverSink = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            ChannelServices.RegisterChannel(new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverSink), false);

            System.Runtime.Remoting.Lifetime.LifetimeServices.LeaseTime = TimeSpan.Zero;
            var contracts = typeof(Melretro.Newsfeed.SharedAssembly).Assembly;
            foreach (var type in typeof(Program).Assembly.GetTypes().Where(t => typeof(MarshalByRefObject).IsAssignableFrom(t) && !t.IsAbstract))
                foreach (var contract in type.GetInterfaces().Where(i => i.Assembly == contracts))
                {
                    RemotingServices.Marshal((MarshalByRefObject)Activator.CreateInstance(type), contract.FullName, contract);
                    Console.WriteLine("Serving " + contract.FullName + " at tcp://127.0.0.1:" + port + "/" + contract.FullName);
                }
            Console.WriteLine("Ready.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
