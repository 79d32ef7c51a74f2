/*
 * Subclasses the WMI reader to supply fixed memory figures: the OS query still runs against WMI,
 * but two memory values are replaced, and memory modules come entirely from hard-coded data. The
 * size strings in the constructor's map drive both overrides, so changing them changes the
 * simulated system.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;

namespace RAMinator
{
    public class WMIInfo_TEST : WMIInfo
    {
        Dictionary<string, string> map;
        public WMIInfo_TEST()
        {
            map = new Dictionary<string, string>
            {
                { "size_mem_vis", "16502480" },
                { "size_mem_phys", "5425348" },
                { "num_dimms", "1" },
                { "size_dimm1", "8" },
                { "size_dimm2", "0" },
            };
        }
        public override Dictionary<string, object> GetWMIPropertiesOS()
        {
            Dictionary<string, object> Properties = base.GetWMIPropertiesOS();
            // Real WMI data is kept apart from these two keys, which are overwritten with strings
            // from the map.
            Properties["TotalVisibleMemorySize"] = map["size_mem_vis"];
            Properties["FreePhysicalMemory"] = map["size_mem_phys"];
            return Properties;
        }
        public override Collection<Dictionary<string, object>> GetWMIPhysicalMemoryProperties()
        {
            Collection<Dictionary<string, object>> Strips = new Collection<Dictionary<string, object>>();

            Dictionary<string, object> Properties;

            Properties = new Dictionary<string, object>();
            Properties["SMBIOSMemoryType"] = 26;
            Properties["FormFactor"] = 8;
            Properties["TypeDetail"] = 128;
            Properties["Speed"] = 3200;
            Properties["Manufacturer"] = "Siemens";
            // Sizes in the map are in GiB: "8" becomes 8 * 1024 * 1024 * 1024 = 8589934592 bytes,
            // stored as a UInt64.
            Properties["Capacity"] = System.Convert.ToUInt64(map["size_dimm1"]) * 1024 * 1024 * 1024;
            Properties["PartNumber"] = "8ATF1G64AZ - 3G2J1";
            Properties["SerialNumber"] = "26E889";
            Properties["ConfiguredVoltage"] = 1200;
            Strips.Add(Properties);

            // A second module is only added when its size is nonzero; with the map's "0" just one
            // entry is returned.
            if (System.Convert.ToUInt64(map["size_dimm2"]) != 0)
            {
                Properties = new Dictionary<string, object>();
                Properties["SMBIOSMemoryType"] = 26;
                Properties["FormFactor"] = 8;
                Properties["TypeDetail"] = 128;
                Properties["Speed"] = 3200;
                Properties["Manufacturer"] = "Siemens";
                Properties["Capacity"] = System.Convert.ToUInt64(map["size_dimm2"]) * 1024 * 1024 * 1024;
                Properties["PartNumber"] = "8ATF1G64AZ - 3G2J1";
                Properties["SerialNumber"] = "26E889";
                Properties["ConfiguredVoltage"] = 1200;
                Strips.Add(Properties);
            }
            return Strips;
        }
    }
}
