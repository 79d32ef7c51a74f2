/*
 * Reads operating-system and memory-module data from the local WMI namespace root\CIMV2 and
 * returns each instance's properties as name-to-value dictionaries. Both query methods are virtual
 * so a subclass can replace or adjust their results. Any WMI failure is logged and rethrown as a
 * localized exception with a fixed code. GetWindowsVersionString builds on the OS query and caches
 * its result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;
using System.Security.Principal;

namespace RAMinator
{
    public class WMIInfo
    {
        /// <summary>
        /// Null until a successful call of GetWindowsVersionString fills it.
        /// </summary>
        private string VersionText = null;
        public virtual Dictionary<string, object> GetWMIPropertiesOS()
        {
            Dictionary<string, object> Properties = new Dictionary<string, object>();

            try
            {
                ManagementScope scope = new ManagementScope(@"\\.\root\CIMV2");
                ObjectQuery query = new SelectQuery("SELECT * FROM Win32_OperatingSystem");

                EnumerationOptions options = new EnumerationOptions();
                // Forward-only, streaming enumeration that waits without limit for WMI.
                options.Timeout = ManagementOptions.InfiniteTimeout;
                options.Rewindable = false;
                options.ReturnImmediately = true;

                // The searcher, its results and each object are disposed once read.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query, options))
                using (ManagementObjectCollection objects = searcher.Get())
                foreach (ManagementObject operatingSystem in objects)
                {
                    PropertyDataCollection props = operatingSystem.Properties;

                    foreach (PropertyData property in props)
                    {
                        // Properties of every returned instance go into one dictionary, and Add
                        // throws if a name repeats. An exception from this, like any other, ends
                        // in the catch below.
                        Properties.Add(property.Name, property.Value);
                    }
                    operatingSystem.Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.Write("WMI-Access problems: " + ex.Message);
                // The original exception is only written to the trace and is not attached as the
                // inner exception.
                throw new Exception(String.Format(LT.IDS_ERR_APIINIT, "WMIAccess", "4290"));
            }
            return Properties;
        }
        public virtual Collection<Dictionary<string, object>> GetWMIPhysicalMemoryProperties()
        {
            // One dictionary per installed module; an empty collection when WMI reports none.
            Collection<Dictionary<string, object>> Strips = new Collection<Dictionary<string, object>>();

            Dictionary<string, object> Properties;

            try
            {
                ManagementScope scope = new ManagementScope(@"\\.\root\CIMV2");
                ObjectQuery query = new SelectQuery("SELECT * FROM WIN32_PhysicalMemory");

                EnumerationOptions options = new EnumerationOptions();
                options.Timeout = ManagementOptions.InfiniteTimeout;
                options.Rewindable = false;
                options.ReturnImmediately = true;

                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query, options))
                using (ManagementObjectCollection objects = searcher.Get())
                foreach (ManagementObject PhysicalMemory in objects)
                {
                    Properties = new Dictionary<string, object>();

                    PropertyDataCollection props = PhysicalMemory.Properties;

                    foreach (PropertyData property in props)
                    {
                        Properties.Add(property.Name, property.Value);
                    }
                    Strips.Add(Properties);
                    PhysicalMemory.Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.Write("WMI-Access problems: " + ex.Message);
                throw new Exception(String.Format(LT.IDS_ERR_APIINIT, "WMIAccess", "4291"));
            }
            return Strips;
        }

        public virtual string GetWindowsVersionString()
        {
            Dictionary<string, object> os;
            string caption, version, arch;

            // The first successful call caches the text; later calls return it without querying
            // WMI.
            if (VersionText == null)
            {
                try
                {
                    os = GetWMIPropertiesOS();
                    caption = os["Caption"].ToString();
                    version = os["Version"].ToString();
                    arch = os["OSArchitecture"].ToString();
                    // Caption "Win", Version "1.2.3" and OSArchitecture "64-bit" give "Win (1.2.3)
                    // 64-bit".
                    VersionText = caption + " (" + version + ") " + arch;
                    return VersionText;
                }
                catch
                {
                    // A failed query or a missing key yields "n/a" without caching, so the next
                    // call tries again.
                    return "n/a";
                }
            }
            else
            {
                return VersionText;
            }
        }
    }
}
