/*
 * Serves fixed sample hardware data through the CPUIDSDK overrides, all read from one string
 * dictionary filled in the constructor. Each getter looks up a fixed key, or one built from an
 * index, and parses numeric text, scaling sizes by 1024.
 */
using System;
using System.Collections.Generic;

public class CPUIDSDK_TEST: CPUIDSDK
{
    /// <summary>
    /// Numeric values are parsed on every call, so non-numeric text raises a FormatException from
    /// Convert.ToInt32.
    /// </summary>
    private Dictionary<string, string> map;

    public CPUIDSDK_TEST()
    {
        //sample data
        map = new Dictionary<string, string>
        {
            { "hersteller", "Northwind Systems" },
            { "modell", "PS5 Precision Vostro" },
            { "chassis", "Notebook" },
            { "memsize", "6" },
            { "num_dimms", "0" },
            { "size_dimm1", "12" },
            { "size_dimm2", "8" },
            { "num_devs", "0" },
            { "size_dev1", "4" },
            { "size_dev2", "4" },
            { "size_dev3", "5" },
            { "size_dev4", "1" }
        };
    }

    //implementation example
    public override int GetNumberOfMemoryDevices()
    {
        return System.Convert.ToInt32(map["num_devs"]);
    }

    public override string GetSystemManufacturer()
    {
        return map["hersteller"];
    }

    public override string GetSystemVersion()
    {
        return map["modell"];
    }

    public override string GetChassisType()
    {
        return map["chassis"];
    }

    public override int GetMemorySize()
    {
        // The sample value "6" yields 6144.
        return 1024 * System.Convert.ToInt32(map["memsize"]);
    }

    public override int GetNumberOfSPDModules()
    {
        return System.Convert.ToInt32(map["num_dimms"]);
    }

    public override int GetSPDModuleSize(int _spd_index)
    {
        // Indices are zero-based: index 0 reads size_dimm1, while index 2 asks for the absent
        // size_dimm3 and the indexer throws KeyNotFoundException.
        string toConvert = map["size_dimm" + (_spd_index+1).ToString()];
        // An empty stored string marks an unknown size and returns I_UNDEFINED_VALUE without
        // parsing.
        if (toConvert.Length == 0)
            return I_UNDEFINED_VALUE;
        else
            return 1024 * System.Convert.ToInt32(toConvert);
    }


    public override bool GetMemoryDeviceInfos(int _device_index, ref int _size, ref string _szFormat)
    {
        // Same zero-based mapping as GetSPDModuleSize, so index 3 reads size_dev4.
        string toConvert = map["size_dev" + (_device_index+1).ToString()];
        if (toConvert.Length == 0)
            _size = I_UNDEFINED_VALUE;
        else
        {
            _size = 1024 * System.Convert.ToInt32(toConvert);
        }
        // Whenever the key exists, the format is DIMM and the result is true.
        _szFormat = "DIMM";
        return true;
    }
}
