namespace RAMinator
{
    /// <summary>
    /// Turns the codes of the hardware SDK and of WMI into the words the report and the summary
    /// show. An unknown code gives "n/a".
    /// </summary>
    public static class Lookup
    {
        /// <summary>
        /// The SDK's memory types: DDR4 is code 10, and the older generations are taken to stand one
        /// code each before it.
        /// </summary>
        private static readonly string[] MEMORYTYPES = { "n/a", "n/a", "n/a", "n/a", "n/a", "n/a", "n/a", "DDR", "DDR2", "DDR3", "DDR4" };

        private static readonly string[] CHANNELS = { "n/a", "Single", "Dual", "Triple", "Quad" };

        /// <summary>
        /// Windows' STORAGE_BUS_TYPE, 0 to 19.
        /// </summary>
        private static readonly string[] BUSTYPES = { "Unknown", "SCSI", "ATAPI", "ATA", "IEEE 1394", "SSA", "Fibre Channel", "USB", "RAID", "iSCSI", "SAS", "SATA", "SD", "MMC", "Virtual", "File Backed Virtual", "Storage Spaces", "NVMe", "SCM", "UFS" };

        /// <summary>
        /// SMBIOS memory device types (SMBIOSMemoryType), 1 to 36; 21 to 23 are reserved.
        /// </summary>
        private static readonly string[] WMI_MEMORYTYPES = { "n/a", "Other", "Unknown", "DRAM", "EDRAM", "VRAM", "SRAM", "RAM", "ROM", "Flash", "EEPROM", "FEPROM", "EPROM", "CDRAM", "3DRAM", "SDRAM", "SGRAM", "RDRAM", "DDR", "DDR2", "DDR2 FB-DIMM", "n/a", "n/a", "n/a", "DDR3", "FBD2", "DDR4", "LPDDR", "LPDDR2", "LPDDR3", "LPDDR4", "Logical non-volatile device", "HBM", "HBM2", "DDR5", "LPDDR5", "HBM3" };

        /// <summary>
        /// Win32_PhysicalMemory FormFactor, 0 to 23.
        /// </summary>
        private static readonly string[] WMI_FORMFACTORS = { "Unknown", "Other", "SIP", "DIP", "ZIP", "SOJ", "Proprietary", "SIMM", "DIMM", "TSOP", "PGA", "RIMM", "SODIMM", "SRIMM", "SMD", "SSMP", "QFP", "TQFP", "SOIC", "LCC", "PLCC", "BGA", "FPBGA", "LGA" };

        /// <summary>
        /// SMBIOS memory type detail, one name per bit from bit 1; bit 0 is reserved.
        /// </summary>
        private static readonly string[] WMI_TYPEDETAILS = { null, "Other", "Unknown", "Fast-paged", "Static column", "Pseudo-static", "RAMBUS", "Synchronous", "CMOS", "EDO", "Window DRAM", "Cache DRAM", "Non-volatile", "Registered", "Unbuffered", "LRDIMM" };

        // ======================================================================
        private static string Find(string[] table, int code)
        {
            return code >= 0 && code < table.Length ? table[code] : "n/a";
        }

        // ======================================================================
        public static string GetMemoryType(int type)
        {
            return Find(MEMORYTYPES, type);
        }

        // ======================================================================
        public static string GetChannelNumber(int channels)
        {
            return Find(CHANNELS, channels);
        }

        // ======================================================================
        public static string GetStorageDeviceBusType(int busType)
        {
            return Find(BUSTYPES, busType);
        }

        // ======================================================================
        public static string WMI_MemoryType(int type)
        {
            return Find(WMI_MEMORYTYPES, type);
        }

        // ======================================================================
        public static string WMI_ModuleFormat(int format)
        {
            return Find(WMI_FORMFACTORS, format);
        }

        // ======================================================================
        public static string WMI_ModuleFormatDetail(int detail)
        {
            // The names of all set bits, e.g. 0x2080 gives "Synchronous Registered"; no known bit
            // gives an empty text, which the caller leaves out.
            string text = string.Empty;
            for (int bit = 1; bit < WMI_TYPEDETAILS.Length; bit++)
            {
                if ((detail & (1 << bit)) != 0)
                    text += (text.Length > 0 ? " " : "") + WMI_TYPEDETAILS[bit];
            }
            return text;
        }
    }
}
