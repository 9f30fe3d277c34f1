// The library's start: a short program that does a caller's part of 004_EvbeTix, one command per
// job, over the device stand-in (stubs/ul). Run under Mono: mono example.exe <command>.
using System;
using System.Collections.Generic;
using EvbeTix;

namespace EvbeTixExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "devices":
                    return Devices();
                default:
                    Console.Error.WriteLine("usage: mono example.exe devices");
                    return 2;
            }
        }

        /// <summary>
        /// Lists each device (number, name and type) with the number of its resources of each type,
        /// in the order the device library lists them.
        /// </summary>
        private static int Devices()
        {
            GalsarenDaq.ResourceInfo[] resources = GalsarenDaq.GetResourceInfos();
            if (resources == null)
            {
                Console.Error.WriteLine("The device library could not be read.");
                return 1;
            }
            foreach (GalsarenDaq.ResourceInfo device in resources)
            {
                if (device.type != GalsarenDaq.ResourceType.Device)
                    continue;
                List<GalsarenDaq.ResourceType> types = new List<GalsarenDaq.ResourceType>();
                Dictionary<GalsarenDaq.ResourceType, int> counts = new Dictionary<GalsarenDaq.ResourceType, int>();
                foreach (GalsarenDaq.ResourceInfo resource in resources)
                {
                    if (resource.deviceID != device.deviceID || resource.type == GalsarenDaq.ResourceType.Device)
                        continue;
                    if (!counts.ContainsKey(resource.type))
                    {
                        types.Add(resource.type);
                        counts[resource.type] = 0;
                    }
                    counts[resource.type]++;
                }
                List<string> parts = types.ConvertAll(type => counts[type] + " " + type);
                Console.WriteLine("{0} (type {1}): {2}", device, device.code, string.Join(", ", parts));
            }
            return 0;
        }
    }
}
