// Stand-in for WMI (System.Management), which Mono and Linux do not have. It holds only the
// members that PL_HardwareInfo calls, and answers each Win32_* class from this machine's own
// Linux files (/sys and /proc); a class with nothing there, or any other class, has no instances.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class PropertyData
    {
        public object Value { get; set; }
    }

    public class ManagementObject
    {
        public Dictionary<string, PropertyData> Properties { get; } = new Dictionary<string, PropertyData>();

        /// <summary>
        /// A property this stub did not fill throws KeyNotFoundException, whereas a WMI object has
        /// every property of its class, null when unset.
        /// </summary>
        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }

        internal ManagementObject With(string name, object value)
        {
            Properties[name] = new PropertyData { Value = value };
            return this;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObjectSearcher
    {
        private readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            // Only the class name is taken from the query. Any WHERE clause or property list is
            // ignored, whereas WMI filters by them.
            className = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public ManagementObjectCollection Get()
        {
            return LinuxInstances.Of(className);
        }
    }

    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return LinuxInstances.Of(className);
        }
    }

    internal static class LinuxInstances
    {
        public static ManagementObjectCollection Of(string className)
        {
            ManagementObjectCollection found = new ManagementObjectCollection();
            // An unknown class gives an empty collection here, whereas WMI throws a
            // ManagementException for an invalid class.
            switch (className.ToLowerInvariant())
            {
                case "win32_systemenclosure":
                    string chassis = Read("/sys/class/dmi/id/chassis_type");
                    if (chassis != null)
                        found.Add(new ManagementObject().With("ChassisTypes", new short[] { short.Parse(chassis) }));
                    break;
                case "win32_diskdrive":
                    foreach (string model in Models("*"))
                        found.Add(new ManagementObject().With("Model", model));
                    break;
                case "win32_cdromdrive":
                    foreach (string model in Models("sr*"))
                        found.Add(new ManagementObject().With("Name", model));
                    break;
                case "win32_scsicontroller":
                    AddPciDevices(found, pciClass => pciClass == 0x0100);
                    break;
                case "win32_idecontroller":
                    AddPciDevices(found, pciClass => pciClass == 0x0101);
                    break;
                case "win32_videocontroller":
                    AddPciDevices(found, pciClass => (pciClass >> 8) == 0x03);
                    break;
                case "win32_baseboard":
                    string vendor = Read("/sys/class/dmi/id/board_vendor");
                    string board = Read("/sys/class/dmi/id/board_name");
                    if (vendor != null || board != null)
                        found.Add(new ManagementObject().With("Manufacturer", vendor).With("Product", board));
                    break;
                case "win32_networkadapterconfiguration":
                    foreach (string adapter in Entries("/sys/class/net").Where(name => Path.GetFileName(name) != "lo"))
                        found.Add(new ManagementObject()
                            .With("IPEnabled", Read(adapter + "/operstate") == "up")
                            .With("MACAddress", Read(adapter + "/address")?.ToUpperInvariant()));
                    break;
                case "win32_processor":
                    AddProcessor(found);
                    break;
            }
            return found;
        }

        private static string Read(string file)
        {
            try
            {
                return File.ReadAllText(file).Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static IEnumerable<string> Entries(string folder, string pattern = "*")
        {
            return Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder, pattern).OrderBy(name => name, StringComparer.Ordinal) : Enumerable.Empty<string>();
        }

        private static IEnumerable<string> Models(string blockPattern)
        {
            return Entries("/sys/block", blockPattern).Select(block => Read(block + "/device/model")).Where(model => model != null);
        }

        // PCI class files hold base class, subclass and programming interface ("0x010601").
        private static void AddPciDevices(ManagementObjectCollection found, Func<int, bool> wanted)
        {
            foreach (string device in Entries("/sys/bus/pci/devices"))
            {
                string pciClass = Read(device + "/class");
                if (pciClass != null && wanted(Convert.ToInt32(pciClass, 16) >> 8))
                    found.Add(new ManagementObject().With("Name", Read(device + "/vendor") + " " + Read(device + "/device")));
            }
        }

        // One instance, from the first processor that /proc/cpuinfo lists.
        private static void AddProcessor(ManagementObjectCollection found)
        {
            string cpuinfo = Read("/proc/cpuinfo");
            if (cpuinfo == null)
                return;
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string line in cpuinfo.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                string name = line.Substring(0, colon).Trim();
                if (name == "processor" && fields.Count > 0)
                    break;
                if (!fields.ContainsKey(name))
                    fields[name] = line.Substring(colon + 1).Trim();
            }
            Func<string, string> field = name => fields.ContainsKey(name) ? fields[name] : null;
            found.Add(new ManagementObject()
                .With("Name", field("model name") ?? field("CPU part"))
                .With("ProcessorId", (field("vendor_id") ?? field("CPU implementer")) + field("cpu family") + field("model") + field("stepping")));
        }
    }
}
