// Stand-in for the NIR controller hardware: starts the Device listener (see Device.cs).
using System;
using System.Threading;

namespace NirDevice
{
    public static class Program
    {
        /// <summary>Usage: NirDevice.exe [presets.txt]; runs until stopped (Ctrl+C).</summary>
        public static void Main(string[] args)
        {
            var device = new Device();
            if (args.Length > 0) device.Load(args[0]);
            device.Start();
            Console.WriteLine("NirDevice: controller stand-in, version 1.49, on 127.0.0.1:{0}.", Device.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
