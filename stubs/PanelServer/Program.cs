// Start of the stand-in for the configuration server and the panel (PanelServer.cs), for tries:
//     mono PanelServer.exe <port> <serial> <password> [remote code] [system id] [USB link port]
using System;
using System.Threading;
using Fiber.Model;
using Fiber.Service;

namespace Fiber.Stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: mono PanelServer.exe <port> <serial> <password> [remote code] [system id] [USB link port]");
                return 1;
            }
            // The panel holds as many blocks as the program counts for its code.
            Constants.SetVal(DeviceType.OP4Gsm);

            var server = new PanelServer(int.Parse(args[0]), uint.Parse(args[1]), uint.Parse(args[2]),
                args.Length > 3 ? uint.Parse(args[3]) : 0, args.Length > 4 ? uint.Parse(args[4]) : 0,
                args.Length > 5 ? int.Parse(args[5]) : -1);
            server.Start();
            Console.WriteLine($"Panel stand-in {args[1]} listens on 127.0.0.1:{server.Port}");
            if (args.Length > 5) Console.WriteLine($"Its USB link: 127.0.0.1:{server.UsbPort}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
