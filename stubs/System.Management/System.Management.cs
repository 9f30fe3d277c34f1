// Stand-in for the WMI types of System.Management that SyteTia's USBIO uses. Mono leaves
// ManagementObjectSearcher.Get() unimplemented; this one answers the query
// "Select * From Win32_USBControllerDevice" with one object per USB device that Linux lists
// under /sys/bus/usb/devices (or the folder named by the environment variable
// SYSFS_USB_DEVICES), each with a "Dependent" value of the form WMI gives:
//   \\HOST\root\cimv2:Win32_PnPEntity.DeviceID="USB\\VID_xxxx&PID_yyyy\\SERIAL"
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// Only "Select * From Win32_USBControllerDevice" is answered here; any other query throws
    /// NotSupportedException, unlike System.Management, whose searcher passes any WQL query to WMI.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private const string UsbDevicesFolder = "/sys/bus/usb/devices";
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (queryString.Trim().ToLowerInvariant() != "select * from win32_usbcontrollerdevice")
                throw new NotSupportedException("Unsupported WMI query: " + queryString);
            List<ManagementObject> objects = new List<ManagementObject>();
            string folder = Environment.GetEnvironmentVariable("SYSFS_USB_DEVICES");
            if (string.IsNullOrEmpty(folder)) folder = UsbDevicesFolder;
            if (Directory.Exists(folder))
            {
                string[] devices = Directory.GetDirectories(folder);
                Array.Sort(devices, StringComparer.Ordinal);
                foreach (string device in devices)
                {
                    string vendor = ReadAttribute(device, "idVendor");
                    string product = ReadAttribute(device, "idProduct");
                    if (vendor == null || product == null) continue;
                    string serial = ReadAttribute(device, "serial") ?? Path.GetFileName(device);
                    string deviceID = "USB\\\\VID_" + vendor.ToUpperInvariant() + "&PID_" + product.ToUpperInvariant() + "\\\\" + serial.ToUpperInvariant();
                    ManagementObject usbDevice = new ManagementObject();
                    usbDevice.Properties["Dependent"] = "\\\\" + Environment.MachineName + "\\root\\cimv2:Win32_PnPEntity.DeviceID=\"" + deviceID + "\"";
                    objects.Add(usbDevice);
                }
            }
            return new ManagementObjectCollection(objects);
        }

        private static string ReadAttribute(string device, string name)
        {
            string path = Path.Combine(device, name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }
    }

    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object GetPropertyValue(string propertyName)
        {
            object value;
            if (!Properties.TryGetValue(propertyName, out value))
                throw new ManagementException("Not found: " + propertyName);
            return value;
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Here the collection can only be enumerated; the library's ManagementObjectCollection also
    /// has Count and implements IDisposable.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }
}
