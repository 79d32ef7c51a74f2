/*
 * Declares SetupAPI functions, constants and the device-info structure for enumerating devices and
 * reading their registry properties. It also has a helper that releases a loaded module by its
 * file path. The ANSI ("A") variants are used, so string properties arrive as single-byte text.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RAMinator
{
    public class Native
    {
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);
        public const int DIGCF_PRESENT = 0x02;
        public const int DIGCF_ALLCLASSES = 0x04;
        public const int MAX_DEV_LEN = 1000;

        /// <summary>
        /// SPDRP codes select which property SetupDiGetDeviceRegistryPropertyA reads.
        /// </summary>
        public const int SPDRP_FRIENDLYNAME = (0x0000000C);  // FriendlyName (R/W)
        public const int SPDRP_CLASS = (0x00000007); // Class 
        public const int SPDRP_HARDWAREID = (0x00000001);  // HardwareID (R/W)
        public const int SPDRP_DEVICEDESC = (0x00000000);  // DeviceDesc (R/W)

        /// <summary>
        /// Declared as a class, so it is marshalled by reference. Under SetupAPI's rules the caller
        /// must set cbSize to the structure's size before passing it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SP_DEVINFO_DATA
        {
            public UInt32 cbSize;
            public Guid ClassGuid;
            public UInt32 DevInst;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll")]
        public static extern IntPtr SetupDiGetClassDevsA(
        ref Guid ClassGuid,
        uint Enumerator,
        IntPtr hwndParent,
        uint Flags
        );

        [DllImport("setupapi.dll")]
        public static extern bool SetupDiEnumDeviceInfo(
        IntPtr DeviceInfoSet,
        uint MemberIndex,
        SP_DEVINFO_DATA DeviceInfoData
        );

        [DllImport("setupapi.dll")]
        public static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        [DllImport("setupapi.dll")]
        public static extern bool SetupDiGetDeviceRegistryPropertyA(
        IntPtr DeviceInfoSet,
        SP_DEVINFO_DATA DeviceInfoData,
        uint Property,
        uint PropertyRegDataType,
        StringBuilder PropertyBuffer,
        uint PropertyBufferSize,
        IntPtr RequiredSize);

        /// <summary>
        /// Compares each module's full path to DllPath with exact, case-sensitive string equality.
        /// Each match gets one FreeLibrary call, which lowers that module's load count by one.
        /// </summary>
        public static void UnloadImportedDll(string DllPath)
        {
            foreach (ProcessModule mod in Process.GetCurrentProcess().Modules)
            {
                if (mod.FileName == DllPath)
                {
                    FreeLibrary(mod.BaseAddress);
                }
            }
        }
    }
}
