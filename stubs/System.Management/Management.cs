// Stand-in for the framework's System.Management (WMI) off Windows (see README): only the members
// that WMIInfo calls. It answers Win32_OperatingSystem from /etc/os-release, the kernel and
// /proc/meminfo, and Win32_PhysicalMemory with no instances.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementScope
    {
        public ManagementScope(string path) { }
    }

    public class ObjectQuery
    {
        public string QueryString { get; protected set; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string queryString)
        {
            QueryString = queryString;
        }
    }

    public abstract class ManagementOptions
    {
        public static readonly TimeSpan InfiniteTimeout = TimeSpan.MaxValue;
        public TimeSpan Timeout { get; set; }
    }

    public class EnumerationOptions : ManagementOptions
    {
        public bool Rewindable { get; set; }
        public bool ReturnImmediately { get; set; }
    }

    public class PropertyData
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class PropertyDataCollection : List<PropertyData> { }

    // Nothing here holds a WMI resource, so Dispose has nothing to release.
    public class ManagementObject : IDisposable
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public void Dispose() { }

        internal void Add(string name, object value)
        {
            Properties.Add(new PropertyData { Name = name, Value = value });
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query, EnumerationOptions options)
        {
            this.query = query;
        }

        /// <summary>
        /// The instances of the class after FROM, as "SELECT * FROM Win32_OperatingSystem" asks.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            string className = query.QueryString.Substring(query.QueryString.LastIndexOf(' ') + 1);
            ManagementObjectCollection instances = new ManagementObjectCollection();
            if (className.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                ManagementObject os = new ManagementObject();
                os.Add("Caption", Field(File.ReadAllLines("/etc/os-release"), '=', "PRETTY_NAME").Trim('"'));
                os.Add("Version", File.ReadAllText("/proc/sys/kernel/osrelease").Trim());
                os.Add("OSArchitecture", Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit");
                // Both in KB, as WMI gives them: "MemTotal:  24683716 kB" gives 24683716.
                string[] meminfo = File.ReadAllLines("/proc/meminfo");
                os.Add("TotalVisibleMemorySize", ulong.Parse(Field(meminfo, ':', "MemTotal").Split(' ')[0]));
                os.Add("FreePhysicalMemory", ulong.Parse(Field(meminfo, ':', "MemAvailable").Split(' ')[0]));
                instances.Add(os);
            }
            else if (!className.Equals("Win32_PhysicalMemory", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Invalid class " + className);
            }
            return instances;
        }

        public void Dispose() { }

        /// <summary>
        /// The value after the separator on the line that starts with the name, trimmed.
        /// </summary>
        private static string Field(string[] lines, char separator, string name)
        {
            foreach (string line in lines)
            {
                int at = line.IndexOf(separator);
                if (at > 0 && line.Substring(0, at).Trim() == name)
                    return line.Substring(at + 1).Trim();
            }
            throw new KeyNotFoundException(name);
        }
    }
}
