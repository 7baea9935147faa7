// Runs the stand-in header device (HeaderDevice.cs), not the device's firmware, until Ctrl+C:
//   dotnet run --project stubs/MioDevice -- [address[:port]] [--ordering-code CODE] [--version d.c.b.a] [--module CODE=d.c.b.a]...
// The address defaults to 127.0.0.2 and the port to 52034; point the program at it in LAN (EthernetViaHub) mode.
// Started as B-CCB-LCI01, the load-cell block I/O header, it answers the load-cell calibration services for slot 0.
using System;
using System.Net;
using System.Threading;

namespace MioDevice
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var endPoint = HeaderDevice.DefaultEndPoint;
            var options = new HeaderDeviceOptions();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--ordering-code": options.OrderingCode = args[++i]; break;
                    case "--version": options.DeviceVersion = args[++i]; break;
                    case "--module":
                        var module = args[++i].Split('=');
                        options.Modules.Add(new ScannedModule { OrderingCode = module[0], Version = module.Length > 1 ? module[1] : "1.0.0.0" });
                        break;
                    default:
                        endPoint = IPEndPoint.Parse(args[i]);
                        if (endPoint.Port == 0)
                        {
                            endPoint.Port = HeaderDevice.DefaultPort;
                        }
                        break;
                }
            }

            if (options.OrderingCode == "B-CCB-LCI01")
            {
                // The 1-channel load-cell block I/O header calibrates its own input; the program addresses a header
                // that is not in a rack as slot 0.
                options.LoadCells[0] = new LoadCellSettings();
            }

            using (var device = new HeaderDevice(options))
            using (var stop = new ManualResetEventSlim())
            {
                device.Start(endPoint);
                Console.WriteLine($"Stand-in header device {options.OrderingCode} {options.DeviceVersion} listening on UDP {endPoint}; Ctrl+C stops it.");
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
