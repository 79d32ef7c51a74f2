// Stand-in for the hardware SDK's C# class CPUIDSDK (see README): not the SDK and no device layer.
// It reads what this machine tells without special rights (processors from /proc/cpuinfo, memory
// size from /proc/meminfo, BIOS, system, board and chassis strings from /sys/class/dmi/id) and
// answers the SDK's undefined value, null, false or 0 for all else.
using System;
using System.Collections.Generic;
using System.IO;

public class CPUIDSDK
{
    public const int I_UNDEFINED_VALUE = -1;
    public const float F_UNDEFINED_VALUE = -1f;

    /// <summary>
    /// SMBIOS chassis types, 1 to 36, as /sys/class/dmi/id/chassis_type gives them.
    /// </summary>
    private static readonly string[] CHASSISTYPES = { null, "Other", "Unknown", "Desktop", "Low Profile Desktop", "Pizza Box", "Mini Tower", "Tower", "Portable", "Laptop", "Notebook", "Handheld", "Docking Station", "All in One", "Sub Notebook", "Space-saving", "Lunch Box", "Main Server Chassis", "Expansion Chassis", "SubChassis", "Bus Expansion Chassis", "Peripheral Chassis", "RAID Chassis", "Rack Mount Chassis", "Sealed-case PC", "Multi-system chassis", "Compact PCI", "Advanced TCA", "Blade", "Blade Enclosure", "Tablet", "Convertible", "Detachable", "IoT Gateway", "Embedded PC", "Mini PC", "Stick PC" };

    // ======================================================================
    public void CreateInstance() { }
    /// <summary>
    /// The path, name and config flag are ignored, and both error codes are set to 0, so Init here
    /// always reports success without loading anything; the SDK's own Init loads its library from
    /// the given path and reports a failure through these codes.
    /// </summary>
    public void Init(string _dll_path, string _dll_name, uint _config_flag, ref int _errorcode, ref int _extended_errorcode)
    {
        _errorcode = 0;
        _extended_errorcode = 0;
    }
    /// <summary>
    /// The empty body refreshes nothing; each getter here reads its file again when called, so
    /// values are current without it.
    /// </summary>
    public void RefreshInformation() { }
    public void Close() { }
    public void DestroyInstance() { }

    // ======================================================================
    /// <summary>
    /// The text of a file, trimmed; null where the file is missing or not readable.
    /// </summary>
    private static string ReadText(string path)
    {
        try
        {
            string text = File.ReadAllText(path).Trim();
            return text.Length > 0 ? text : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static string Dmi(string name) => ReadText("/sys/class/dmi/id/" + name);

    /// <summary>
    /// One "name: value" block of /proc/cpuinfo per processor package, the first logical
    /// processor of each "physical id".
    /// </summary>
    private static List<Dictionary<string, string>> Packages()
    {
        List<Dictionary<string, string>> packages = new List<Dictionary<string, string>>();
        HashSet<string> ids = new HashSet<string>();
        string cpuinfo = ReadText("/proc/cpuinfo") ?? string.Empty;
        foreach (string block in cpuinfo.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string line in block.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string id;
            fields.TryGetValue("physical id", out id);
            if (ids.Add(id ?? "0"))
                packages.Add(fields);
        }
        return packages;
    }

    private static string ProcessorField(int _proc_index, string name)
    {
        List<Dictionary<string, string>> packages = Packages();
        string value = null;
        if (_proc_index >= 0 && _proc_index < packages.Count)
            packages[_proc_index].TryGetValue(name, out value);
        return value;
    }

    // ======================================================================
    public int GetNumberOfProcessors() => Packages().Count;
    public int GetProcessorSockets() => I_UNDEFINED_VALUE;
    public string GetProcessorName(int _proc_index) => ProcessorField(_proc_index, "model name");
    public string GetProcessorSpecification(int _proc_index) => ProcessorField(_proc_index, "model name");
    public string GetProcessorCodeName(int _proc_index) => null;
    public string GetProcessorPackage(int _proc_index) => null;
    public float GetProcessorCoreClockFrequency(int _proc_index, int _core_index) => F_UNDEFINED_VALUE;
    public int GetProcessorCoreCount(int _proc_index, int _cluster_index)
    {
        int cores;
        return int.TryParse(ProcessorField(_proc_index, "cpu cores"), out cores) ? cores : I_UNDEFINED_VALUE;
    }

    // ======================================================================
    public virtual int GetMemorySize()
    {
        // "MemTotal:  24683716 kB" gives 24105 MB.
        foreach (string line in (ReadText("/proc/meminfo") ?? string.Empty).Split('\n'))
        {
            string[] parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
            long kb;
            if (parts.Length > 1 && parts[0] == "MemTotal" && long.TryParse(parts[1], out kb))
                return (int)(kb / 1024);
        }
        return I_UNDEFINED_VALUE;
    }
    public int GetMemoryType() => I_UNDEFINED_VALUE;
    public int GetMemoryNumberOfChannels() => I_UNDEFINED_VALUE;
    public float GetMemoryClockFrequency() => F_UNDEFINED_VALUE;
    public float GetMemoryCASLatency() => F_UNDEFINED_VALUE;
    public int GetMemoryRAStoCASDelay() => I_UNDEFINED_VALUE;
    public int GetMemoryRASPrecharge() => I_UNDEFINED_VALUE;
    public int GetMemoryTRAS() => I_UNDEFINED_VALUE;
    public int GetMemoryCommandRate() => I_UNDEFINED_VALUE;
    public bool GetMemoryInfosExt(ref string _location, ref string _usage, ref string _correction) => false;
    public virtual int GetNumberOfMemoryDevices() => 0;
    public virtual bool GetMemoryDeviceInfos(int _device_index, ref int _size, ref string _szFormat) => false;
    public bool GetMemoryDeviceInfosExt(int _device_index, ref string _designation, ref string _type, ref int _total_width, ref int _data_width, ref int _format) => false;

    // ======================================================================
    public string GetNorthBridgeVendor() => null;
    public string GetNorthBridgeModel() => null;
    public string GetNorthBridgeRevision() => null;
    public string GetSouthBridgeVendor() => null;
    public string GetSouthBridgeModel() => null;
    public string GetSouthBridgeRevision() => null;

    // ======================================================================
    public virtual int GetNumberOfSPDModules() => 0;
    public virtual int GetSPDModuleSize(int _spd_index) => I_UNDEFINED_VALUE;
    public string GetSPDModuleFormat(int _spd_index) => null;
    public int GetSPDModuleType(int _spd_index) => I_UNDEFINED_VALUE;
    public bool GetSPDModuleAddress(int _spd_index, ref int _bus, ref int _device, ref int _function) => false;
    public bool GetSPDModuleManufacturerID(int _spd_index, byte[] _id) => false;
    public string GetSPDModuleManufacturer(int _spd_index) => null;
    public string GetSPDModuleSpecification(int _spd_index) => null;
    public int GetSPDModuleMaxFrequency(int _spd_index) => I_UNDEFINED_VALUE;
    public string GetSPDModulePartNumber(int _spd_index) => null;
    public string GetSPDModuleSerialNumber(int _spd_index) => null;
    public int GetSPDModuleManufacturingDate(int _spd_index, ref int _year, ref int _week) => I_UNDEFINED_VALUE;
    public int GetSPDModuleNumberOfBanks(int _spd_index) => I_UNDEFINED_VALUE;
    public int GetSPDModuleNumberOfProfiles(int _spd_index) => 0;
    public bool GetSPDModuleProfileInfos(int _spd_index, int _profile_index, ref float _frequency, ref float _tCL, ref float _nominal_vdd) => false;
    public int GetSPDModuleNumberOfEPPProfiles(int _spd_index, ref int _epp_revision) => 0;
    public int GetSPDModuleNumberOfXMPProfiles(int _spd_index, ref int _xmp_revision) => 0;
    public int GetSPDModuleNumberOfAMPProfiles(int _spd_index, ref int _amp_revision) => 0;
    public float GetSPDModuleMinTRCD(int _spd_index) => F_UNDEFINED_VALUE;
    public float GetSPDModuleMinTRP(int _spd_index) => F_UNDEFINED_VALUE;
    public float GetSPDModuleMinTRAS(int _spd_index) => F_UNDEFINED_VALUE;
    public float GetSPDModuleMinTRC(int _spd_index) => F_UNDEFINED_VALUE;
    public int GetSPDModuleRawData(int _spd_index, int _offset) => I_UNDEFINED_VALUE;

    // ======================================================================
    public string GetBIOSVendor() => Dmi("bios_vendor");
    public string GetBIOSVersion() => Dmi("bios_version");
    public string GetBIOSDate() => Dmi("bios_date");
    public virtual string GetSystemManufacturer() => Dmi("sys_vendor");
    public string GetSystemProductName() => Dmi("product_name");
    public virtual string GetSystemVersion() => Dmi("product_version");
    public string GetSystemSerialNumber() => Dmi("product_serial");
    public string GetSystemUUID() => Dmi("product_uuid");
    public string GetMainboardVendor() => Dmi("board_vendor");
    public string GetMainboardModel() => Dmi("board_name");
    public string GetMainboardRevision() => Dmi("board_version");
    public string GetMainboardSerialNumber() => Dmi("board_serial");
    public string GetChassisManufacturer() => Dmi("chassis_vendor");
    public string GetChassisSerialNumber() => Dmi("chassis_serial");
    public virtual string GetChassisType()
    {
        int type;
        return int.TryParse(Dmi("chassis_type"), out type) && type > 0 && type < CHASSISTYPES.Length ? CHASSISTYPES[type] : null;
    }

    // ======================================================================
    public int GetNumberOfDisplayAdapter() => 0;
    public string GetDisplayAdapterName(int _adapter_index) => null;
    public int GetNumberOfStorageDevice() => 0;
    public string GetStorageDeviceName(int _storage_index) => null;
    public string GetStorageDeviceRevision(int _storage_index) => null;
    public string GetStorageDeviceSerialNumber(int _storage_index) => null;
    public float GetStorageDeviceTotalCapacity(int _storage_index) => F_UNDEFINED_VALUE;
    public int GetStorageDeviceBusType(int _storage_index) => I_UNDEFINED_VALUE;
    public uint GetStorageDeviceFeatureFlag(int _storage_index) => 0;
}
