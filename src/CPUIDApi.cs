/*
 * Collects hardware and system details for one scan through a native hardware-information SDK, WMI
 * queries and the Windows SetupDi device APIs, and writes them as chapters, sub-chapters and rows
 * into a ScanResult. Init extracts the SDK library from the assembly's resources to the temp
 * folder and starts the SDK. Destroy closes it and deletes the file. RetrieveData must run after
 * Init; it refreshes the SDK once and then calls the Add* steps in a fixed order, reporting
 * progress after each. Fields filled by the chipset and DMI steps (memory sums, ECC mode) are read
 * by the final UI summary step, so that order matters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace RAMinator
{
	/// <summary>
	/// Holds one SDK instance and one WMI helper for the life of a session. Calls are not guarded,
	/// so RetrieveData on an instance that was never initialised, or was destroyed, fails on the
	/// null SDK field.
	/// </summary>
	public class CPUIDApi
	{
		#region Fields

		/// <summary>
		/// Name and folder of the extracted library, set when it is written out. Destroy uses a
		/// non-empty name to know that a file exists to unload and delete.
		/// </summary>
		private string szTempDllFileName = string.Empty;
		private string szTempDllFilePath = string.Empty;
		/// <summary>
		/// Null before Init and after Destroy. Init uses it as its "already initialised" flag.
		/// </summary>
		private CPUIDSDK m_pSDK = null;
		/// <summary>
		/// WMI helper created in Init next to the SDK. It supplies OS memory totals, the Windows
		/// version and the fallback physical-memory list.
		/// </summary>
		private WMIInfo m_pWMI = null;
		/// <summary>
		/// Only source of the random delay between progress steps.
		/// </summary>
		private Random random = new Random();

		/// <summary>
		/// Total memory in MB as reported by the SDK, set on every scan by AddChipsetData and read
		/// later by AddUISummary. It can hold the SDK's undefined marker.
		/// </summary>
		private int sumTotal = 0;
		/// <summary>
		/// Memory in MB not covered by detected modules (total minus module sum). It is set only
		/// for notebooks whose total is at least the module sum, otherwise zero.
		/// </summary>
		private int sumOnBoard = 0;
		/// <summary>
		/// Number of modules found on a notebook, from SPD sizes or, when the SDK reports no SPD
		/// modules, from WMI entries.
		/// </summary>
		private int countDIMM = 0;
		/// <summary>
		/// Sum in MB of all counted notebook modules.
		/// </summary>
		private int sumDIMM = 0;
		/// <summary>
		/// Size in MB of the first module with a non-zero size. AddUISummary uses it for "Slot #1"
		/// and subtracts it from sumDIMM for "Slot #2".
		/// </summary>
		private int sumDIMM1 = 0;
		/// <summary>
		/// ECC text appended to each slot line in the UI summary. AddDMIData resets it to null on
		/// every scan and may set it to "ECC" or "Non-ECC". While it is null, AddUISummary falls
		/// back to the device total width.
		/// </summary>
		private string ecc_mode = string.Empty;
		#endregion

		/**
		* Initializes the API an creates an instance of the CPUIDSDK
		*/
		public void Init()
		{
			// A second Init on a live instance returns here, so the library is not extracted again
			// and a second SDK is not created.
			if (m_pSDK != null)
				return;

			// Any failure below, including the user-facing errors, first tears down whatever was
			// created through Destroy and then propagates to the caller.
			try
			{
                //create temp file of CPUIDSDK.DLL
                LoadUnmanagedLibraryFromResource(Assembly.GetExecutingAssembly(), "RAMinator.External.cpuidsdk.dll");
				// The working directory points at the folder of the extracted library only while
				// the SDK is created and initialised. The finally block restores it on both
				// success and failure.
				Directory.SetCurrentDirectory(szTempDllFilePath);

				// Status outputs filled by the SDK's Init call. A non-zero first status marks
				// failure, and the second gives detail for one of the cases.
				int dilReturnStatus = 0;
				int sdkReturnStatus = 0;
				
				//create the instance
				m_pSDK = new CPUIDSDK();
                // The WMI helper is created before SDK initialisation. A later init failure leaves
                // it assigned, because Destroy clears only the SDK.
                m_pWMI = new WMIInfo();
				m_pSDK.CreateInstance();
                // The SDK receives the folder and file name of the extracted copy, so the library
                // must already be on disk at this point.
                m_pSDK.Init(szTempDllFilePath, szTempDllFileName, 0x7FFFFFFFu, ref dilReturnStatus, ref sdkReturnStatus);

				// Two status combinations become UserErrorException with a resource key. Every
				// other non-zero status becomes a generic exception whose message is formatted
				// with both status values.
				if (dilReturnStatus != 0)
				{
                    if (dilReturnStatus == 2 && sdkReturnStatus == 0x43C)
                        throw new UserErrorException("IDS_ERR_SAFEMODE");

                    if (dilReturnStatus == 4)
                        throw new UserErrorException("IDS_ERR_VMRUNNING");

                    throw new Exception(string.Format(LT.IDS_ERR_APIINIT, dilReturnStatus, sdkReturnStatus));
				}
			}
			catch (Exception ex)
			{
				// Destroy closes the partially initialised SDK and removes the temp library, so a
				// failed Init leaves the object ready for a fresh Init attempt.
				Destroy();
				throw ex;
			}
			finally
			{
                // The executable's own folder is used as the directory to return to, not the
                // directory that was current before Init.
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				Directory.SetCurrentDirectory(path);
			}
		}

		/// <summary>
		/// The SDK is closed and its instance destroyed before the library file is unloaded and
		/// deleted, so no SDK code is running from the file when it goes away. Calling Destroy
		/// twice is harmless: both blocks are skipped once their fields are cleared.
		/// </summary>
		public void Destroy()
		{
			// Close then DestroyInstance, in that order, and only when an instance exists. Setting
			// the field to null re-enables Init.
			if (m_pSDK != null)
			{
				//close the instance
				m_pSDK.Close();
				m_pSDK.DestroyInstance();
				m_pSDK = null;
			}

			// An empty file name means no library was extracted, so nothing is unloaded or
			// deleted.
			if (szTempDllFileName != string.Empty)
			{
                //Remove the dll file
				string temppath = Path.Combine(szTempDllFilePath, szTempDllFileName);
				// The module must be unloaded from the process before File.Delete, or the loaded
				// file could not be removed.
				Native.UnloadImportedDll(temppath);
				File.Delete(temppath);
                // Clearing both names keeps a repeated Destroy from touching a file that is
                // already gone.
                szTempDllFilePath = string.Empty;
                szTempDllFileName = string.Empty;
			}
		}

		/// <summary>
		/// Copies the embedded cpuidsdk.dll to the temp folder (File must be set to EmbeddedResource in the Resources and the Namepace prefix in static method addressation)
		/// </summary>
		/// <param name="assembly"></param>
		/// <param name="libraryResourceName"></param>
		private void LoadUnmanagedLibraryFromResource(Assembly assembly, string libraryResourceName)
		{
            // The embedded resource is read completely into memory before anything is written to
            // disk.
            using (Stream resourceStream = assembly.GetManifestResourceStream(libraryResourceName))
            {
                // The byte count comes from the stream length, cast to int, and the whole image is
                // read in one call.
                byte[] unmanagedLibraryImage = new BinaryReader(resourceStream).ReadBytes((int)resourceStream.Length);

                // Full path of the file written below, built only after the folder and name are
                // set.
                string temppath = string.Empty;
                // Failures while picking the temp folder are replaced by an exception carrying a
                // localised text, so the original error is not passed on.
                try
                {
                    szTempDllFilePath = Path.GetTempPath();
                    // The file name is fixed, so every run writes to the same path in the user's
                    // temp folder and overwrites a previous copy.
                    szTempDllFileName = "cpramapi.dll";
                    Trace.Write("Used temporary folder: " + szTempDllFilePath);
                }
                catch
                {
                    throw new Exception(LT.IDS_ERR_NOTMPFOLDER);
                }

                // Writing the image is wrapped separately so that a write failure gets its own
                // localised message, different from the folder failure above.
                try
                {
                    temppath = Path.Combine(szTempDllFilePath, szTempDllFileName);
                    File.WriteAllBytes(temppath, unmanagedLibraryImage);
                    Trace.Write("Create API file: " + temppath);
                    // The written size is traced by reading the file back from disk, which
                    // confirms the write landed.
                    Trace.Write("File size of API file: " + new FileInfo(temppath).Length.ToString());
                }
                catch
                {
                    throw new Exception(LT.IDS_ERR_NOTMPFILE);
                }
			}
		}

		#region Methods

		/**
		* Reports a progress step to the background worker
		*/
        private void UpdateProgress(BackgroundWorker worker, string text)
        {
            // Each progress text is also written to the trace log.
            Trace.Write(text);

            //update progress bar
            worker.ReportProgress(0, text);
            // sleep for visual effect
            System.Threading.Thread.Sleep(random.Next(100, 500));
        }
        /// <summary>
        /// Requires a successful Init. The chapters appear in the result in call order: processor,
        /// chipset, SPD, monitoring, DMI, device controllers, display adapters, drives and
        /// software. AddUISummary runs last because it reads the memory sums set by AddChipsetData
        /// and the ECC mode set by AddDMIData.
        /// </summary>
        public void RetrieveData(ScanResult result, BackgroundWorker worker)
        {
            Trace.Write("Scan system data...");
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING);

            // Refreshes the SDK's data before any getter is read in the steps below.
            m_pSDK.RefreshInformation();

            Trace.Write("Classify informations...");
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP1);

            // Each Add* call appends its own chapter, and the progress text after it announces the
            // next step.
            AddProcessorData(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP2);

            AddChipsetData(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP3);

            AddMemorySPDData(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP4);

            AddMonitoringData(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP5);

            AddDMIData(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP6);

            AddStorageDevices(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP7);

            AddDisplayAdapters(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP8);

            AddDriveInfos(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP9);

            AddOSData(result);
            UpdateProgress(worker, LT.IDS_STATUS_SCANNING_STEP10);

            // No progress is reported after the summary, so the caller sees the step-10 text until
            // the worker completes.
            AddUISummary(result);
        }

        /// <summary>
        /// Builds the short summary as key/value pairs in a fixed order: manufacturer, product,
        /// CPUs, OS, BIOS, RAM, RAM type, clock and per-slot sizes. Missing values are written as
        /// "n/a". The slot part either estimates notebook slots from the module sums or lists the
        /// SDK's memory devices.
        /// </summary>
        private void AddUISummary(ScanResult result)
        {
            string item;

            // Manufacturer
            string value = m_pSDK.GetSystemManufacturer();
            // When the DMI manufacturer is the literal "System manufacturer", the mainboard vendor
            // is used instead. The normalised chassis type is appended in parentheses, for example
            // "Vendor (Notebook)".
            if (value != null)
            {
                if (value == "System manufacturer")
                {
                    value = m_pSDK.GetMainboardVendor();
                }
                string chassis = this.GetChassisType();
                if (chassis != null)
                {
                    value += " (" + chassis + ")";
                }
            }
            result.AddUISummary("Manufacturer", value != null ? value : "n/a");

            // Product
            value = m_pSDK.GetSystemProductName();
            // The literal "System Product Name" is replaced by the mainboard model. The system
            // version, when present, is appended after " / ".
            if (value != null)
            {
                if (value == "System Product Name")
                {
                    value = m_pSDK.GetMainboardModel();
                }
                string version = m_pSDK.GetSystemVersion();
                if (version != null)
                {
                    value += " / " + version;
                }
            }
            result.AddUISummary("Product", value != null ? value : "n/a");

            // Processor
            for (int i = 0; i < m_pSDK.GetNumberOfProcessors(); i++)
            {
                item = string.Format("CPU #{0}", i + 1);
                value = m_pSDK.GetProcessorSpecification(i);
                result.AddUISummary(item, (value != null) ? value : "n/a");

                item = string.Format("Cores #{0}", i + 1);
                // Core counts from 1 to 4 are written as the count followed, in parentheses, by
                // Lookup.GetChannelNumber's text for that count and "-Core". Zero, negative or
                // larger counts appear as the bare number.
                if (m_pSDK.GetProcessorCoreCount(i, -1) > 0 && m_pSDK.GetProcessorCoreCount(i, -1) <= 4)
                {
                    value = string.Format("{0} ({1}-Core)", m_pSDK.GetProcessorCoreCount(i, -1), Lookup.GetChannelNumber(m_pSDK.GetProcessorCoreCount(i, -1)));
                }
                else
                {
                    value = string.Format("{0}", m_pSDK.GetProcessorCoreCount(i, -1));
                }
                result.AddUISummary(item, value);                
            }

            // Operation System
            value = m_pWMI.GetWindowsVersionString();
            result.AddUISummary("O/S", value != null ? value : "n/a");

            // BIOS
            value = String.Format("{0} {1} {2}", m_pSDK.GetBIOSVendor(), m_pSDK.GetBIOSVersion(), m_pSDK.GetBIOSDate());
            result.AddUISummary("BIOS", value);

            // RAM
            if (!(sumTotal == CPUIDSDK.I_UNDEFINED_VALUE))
            {
                result.AddUISummary("RAM", GetSizeString(sumTotal));

                // Physical memory total/free
                Dictionary<string, object> win32_OperatingSystem = m_pWMI.GetWMIPropertiesOS();
                result.AddUISummary("RAM_PT", GetSizeKBytesAsString(System.Convert.ToUInt64(win32_OperatingSystem["TotalVisibleMemorySize"])));
                result.AddUISummary("RAM_PA", GetSizeKBytesAsString(System.Convert.ToUInt64(win32_OperatingSystem["FreePhysicalMemory"])));
            }

            // RAM-Type
            value = string.Empty;
            // Only the first SPD module's format is used. Three known format strings are expanded
            // to long names, and any other non-null value is kept as is.
            if (m_pSDK.GetNumberOfSPDModules() > 0)
            {
                value = m_pSDK.GetSPDModuleFormat(0);
                if (value != null)
                {
                    if (value == "RDIMM")
                        value = "Registered DIMM";
                    else if ( value == "Regular UDIMM" || value == "UDIMM" )
                        value = "Unbuffered DIMM";
                    else if (value == "unknown-loadreduced")
                        value = "Load Reduced DIMM";
                }
            }
            // The memory type text is always followed by a space, so with no SPD modules or a null
            // format the value ends in a trailing space.
            result.AddUISummary("RAM-Type", Lookup.GetMemoryType(m_pSDK.GetMemoryType()) + " " + value);

            // Frequency
            float frequency = m_pSDK.GetMemoryClockFrequency();
            // The clock row is the nearest multiple of 66.67 MHz. The speed grade is double the
            // clock rounded the same way, for example a clock of 800 gives "800MHz" and "min.
            // 1600MHz".
            if (frequency > 0d)
            {
                result.AddUISummary("Clock", GetFrequencyRounded(frequency) + "MHz");
                result.AddUISummary("Speedgrade", "min. " + GetFrequencyRounded(2 * frequency) + "MHz");
            }

            // total RAM on laptops is equal to the sum of all DIMM's
            // (if CPUID does not provide the total RAM in GetMemorySize(),
            // we add a section that shows the separate DIMM sizes, if there is more than one DIMM installed
            string deviceType = string.Empty;
            string designation = string.Empty;
            string format = string.Empty;
            int capacity = 0;
            // Stays true unless one of the notebook estimates below produces slot rows. When true,
            // the per-device listing from the SDK runs instead.
            bool skipCPUIDChecks = true;

            // The notebook estimates rely on the sums AddChipsetData computed during this scan.
            if (GetChassisType() == "Notebook")
            {
                int noOfMemDevices = m_pSDK.GetNumberOfMemoryDevices();
                string hersteller = m_pSDK.GetSystemManufacturer() ?? string.Empty;
                string model = m_pSDK.GetSystemVersion() + ", " + m_pSDK.GetSystemProductName();

                // Soldered memory plus at most one module. For a total of 8192 MB with one 4096 MB
                // module, this shows "On-board 4GB" and "Slot #1 4GB". With no module, the slot is
                // shown as empty, and the "?" in the key marks it as a guess.
                if (sumOnBoard > 0 && countDIMM < 2)
                {
                    result.AddUISummary("On-board", GetSizeString(sumOnBoard));
                    if (countDIMM == 0)
                        result.AddUISummary("Slot #1?", LT.IDS_DATA_EMPTYSOCKET);
                    else
                        result.AddUISummary("Slot #1", GetSizeString(sumDIMM));
                    skipCPUIDChecks = false;
                }
                else if (sumOnBoard == 0 && noOfMemDevices > 2 && ! isWhiteListedForNotebookSlots(hersteller, model) )
                {
                    if (countDIMM == 1)
                    {
                        result.AddUISummary("Slot #1", GetSizeString(sumDIMM1));
                        result.AddUISummary("Slot #2?", LT.IDS_DATA_EMPTYSOCKET);
                        skipCPUIDChecks = false;
                    }
                    else if (countDIMM == 2)
                    {
                        result.AddUISummary("Slot #1", GetSizeString(sumDIMM1));
                        result.AddUISummary("Slot #2", GetSizeString(sumDIMM - sumDIMM1));
                        skipCPUIDChecks = false;
                    }
                }
            }

            if (skipCPUIDChecks)
            {
                int index = 1;
                // Devices whose type is "Chip" are skipped and do not use up a slot number, so
                // slot keys count only the remaining devices from 1.
                for (int deviceIndex = 0; deviceIndex < m_pSDK.GetNumberOfMemoryDevices(); deviceIndex++)
                {
                    m_pSDK.GetMemoryDeviceInfos(deviceIndex, ref capacity, ref deviceType);
                    if (deviceType != "Chip")
                    {
                        string capacityString = GetSizeString(capacity);
                        // Capacities that format as "n/a" (the SDK's undefined marker) are shown
                        // as an empty socket.
                        if (capacityString != "n/a")
                        {
                            string slotText = capacityString;

                            // The ECC text found by AddDMIData wins. Otherwise a total width of 72
                            // bits gives " ECC", 64 bits gives " Non-ECC", and any other width
                            // adds nothing.
                            if (ecc_mode != null)
                            {
                                slotText = slotText + " " + ecc_mode;
                            }
                            else
                            {
                                // use WMI informations "TotalWidth" and "DataWidth" when no ECC-Mode was assign while reading DMI
                                int dataWidth = 0;
                                int totalWidth = 0;
                                int memoryFormat = 0;

                                m_pSDK.GetMemoryDeviceInfosExt(deviceIndex, ref designation, ref format, ref totalWidth, ref dataWidth, ref memoryFormat);

                                if (totalWidth == 72)
                                    slotText = slotText + " ECC";
                                else if (totalWidth == 64)
                                    slotText = slotText + " Non-ECC";
                            }

                            result.AddUISummary("Slot #" + index.ToString(), slotText);
                        }
                        else
                        {
                            result.AddUISummary("Slot #" + index.ToString(), LT.IDS_DATA_EMPTYSOCKET);
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the manufacturer contains one of a fixed set of substrings. For two
        /// entries the model must also contain a given substring. Matching is case-insensitive
        /// under the current culture and finds the text anywhere in the string, not only as a whole
        /// word. A true result turns off the two-slot estimate in AddUISummary.
        /// </summary>
        private bool isWhiteListedForNotebookSlots(string hersteller, string model)
        {
            return  hersteller.IndexOf("alienware", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    hersteller.IndexOf("ibm", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    (hersteller.IndexOf("lenovo", StringComparison.CurrentCultureIgnoreCase) >= 0 && model.IndexOf("thinkpad", StringComparison.CurrentCultureIgnoreCase) >= 0) ||
                    hersteller.IndexOf("fujitsu", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    hersteller.IndexOf("hewlett-packard", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    hersteller.IndexOf("hp", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    (hersteller.IndexOf("dell", StringComparison.CurrentCultureIgnoreCase) >= 0 && model.IndexOf("precision", StringComparison.CurrentCultureIgnoreCase) >= 0) ||
                    hersteller.IndexOf("sony", StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

		/**
		* Adds cpu data to the scan result
		*/
		private void AddProcessorData(ScanResult result)
		{
			// Writes the processor count, socket count and, for each processor, a sub-chapter with
			// name, code name, specification, package, the first core's clock and the core count.
			string item = String.Empty;

			// Processor Information
			result.AddChapter("Processors information");
			result.AddInt("Number of processors", m_pSDK.GetNumberOfProcessors());
			result.AddInt("Number of processor sockets", m_pSDK.GetProcessorSockets());
			for (int i = 0; i < m_pSDK.GetNumberOfProcessors(); i++)
			{
				item = string.Format("Processor #{0}", i + 1);
				result.AddSubChapter(item);
				result.AddText("Name", m_pSDK.GetProcessorName(i));
				result.AddText("Codename", m_pSDK.GetProcessorCodeName(i));
				result.AddText("Specification", m_pSDK.GetProcessorSpecification(i));
				result.AddText("Package", m_pSDK.GetProcessorPackage(i));
				// The clock of core 0 only is reported, formatted with one decimal.
				result.AddFloat("Core speed", "{0:.0} MHz", m_pSDK.GetProcessorCoreClockFrequency(i, 0));

                // Same core-count rule as the summary: 1 to 4 cores get the parenthesised Lookup
                // text, and other counts are written as a plain number.
                if (m_pSDK.GetProcessorCoreCount(i, -1) > 0 && m_pSDK.GetProcessorCoreCount(i, -1) <= 4)
                {
                    item = string.Format("{0} ({1}-Core)", m_pSDK.GetProcessorCoreCount(i, -1), Lookup.GetChannelNumber(m_pSDK.GetProcessorCoreCount(i, -1)));
                    result.AddText("Number of cores", item);
                }
                else
                {
                    result.AddInt("Number of cores", m_pSDK.GetProcessorCoreCount(i, -1));
                }
			}
		}

		/**
		* Adds chipset data to the scan result
		*/
		private void AddChipsetData(ScanResult result)
        {
            // Reports bridges, memory size and timings, and also computes the notebook module sums
            // that AddUISummary reads later, so this step must run before the summary.
            result.AddChapter("Chipset information");

            string vendor = m_pSDK.GetNorthBridgeVendor();
            string model = m_pSDK.GetNorthBridgeModel();
            string revision = m_pSDK.GetNorthBridgeRevision();

            // A bridge line is built only when vendor, model and revision are all present. If any
            // one is null, the whole row is "n/a".
            if (vendor != null && model != null && revision != null)
            {
                result.AddText("Northbridge", vendor + " " + model + " rev. " + revision + "");
            }
            else
            {
                result.AddText("Northbridge", "n/a");
            }
            vendor = m_pSDK.GetSouthBridgeVendor();
            model = m_pSDK.GetSouthBridgeModel();
            revision = m_pSDK.GetSouthBridgeRevision();
            if (vendor != null && model != null && revision != null)
            {
                result.AddText("Southbridge", vendor + " " + model + " rev. " + revision + "");
            }
            else
            {
                result.AddText("Southbridge", "n/a");
            }

            result.AddText("Memory type", Lookup.GetMemoryType(m_pSDK.GetMemoryType()));

            // The module sums and the soldered size are reset on every scan; they are only filled
            // for notebooks, so on other chassis types they stay zero.
            sumTotal = m_pSDK.GetMemorySize();

            sumOnBoard = 0;
            sumDIMM = 0;
            sumDIMM1 = 0;
            countDIMM = 0;
            if (GetChassisType() == "Notebook")
            {
                // Sizes come from SPD when the SDK found modules, skipping undefined sizes.
                // Otherwise WMI physical-memory entries are used, with their byte capacity divided
                // by 1024 twice to get MB, for example 4294967296 bytes become 4096.
                if (m_pSDK.GetNumberOfSPDModules() > 0)
                {
                    for (int i = 0; i < m_pSDK.GetNumberOfSPDModules(); i++)
                    {
                        int s = m_pSDK.GetSPDModuleSize(i);
                        if (s != CPUIDSDK.I_UNDEFINED_VALUE)
                        {
                            countDIMM++;
                            // Keeps the first non-zero module size as sumDIMM1. A zero-size module
                            // does not take that place.
                            if (sumDIMM1 == 0)
                                sumDIMM1 = s;

                            sumDIMM += s;
                        }
                    }
                }
                else
                {
                    Collection<Dictionary<string, object>> win32_PhysicalMemoryCollection = m_pWMI.GetWMIPhysicalMemoryProperties();
                    foreach (Dictionary<string, object> win32_PhysicalMemory in win32_PhysicalMemoryCollection)
                    {
                        int s = System.Convert.ToInt32(System.Convert.ToUInt64(win32_PhysicalMemory["Capacity"]) / 1024 / 1024);
                        countDIMM++;
                        if (sumDIMM1 == 0)
                            sumDIMM1 = s;

                        sumDIMM += s;
                    }
                }
            }

            // The on-board amount is the part of the total the modules do not explain, for example
            // 8192 MB total with 4096 MB of modules gives 4096 MB on-board. If the modules add up
            // to more than the total, it stays zero.
            if (GetChassisType() == "Notebook" && sumTotal >= sumDIMM)
            {
                sumOnBoard = sumTotal - sumDIMM;
            }


            result.AddText("Memory size", GetSizeString(sumTotal));
            // The DIMM and on-board rows appear only when some memory is soldered, which can only
            // happen on notebooks.
            if (0 < sumOnBoard)
            {
                result.AddText("DIMM size", GetSizeString(sumDIMM));
                result.AddText("Onboard size", GetSizeString(sumOnBoard));
            }

            Dictionary<string, object> win32_OperatingSystem = m_pWMI.GetWMIPropertiesOS();
            result.AddText("Physical memory total", GetSizeKBytesAsString(System.Convert.ToUInt64(win32_OperatingSystem["TotalVisibleMemorySize"])));
            result.AddText("Physical memory available", GetSizeKBytesAsString(System.Convert.ToUInt64(win32_OperatingSystem["FreePhysicalMemory"])));

            result.AddText("Channels", Lookup.GetChannelNumber(m_pSDK.GetMemoryNumberOfChannels()));

            // The raw frequency is shown with one decimal, and the rounded clock and speed grade
            // rows follow only for positive values.
            float dramFrequency = m_pSDK.GetMemoryClockFrequency();
            result.AddFloat("Memory Frequency", "{0:0.0} MHz", dramFrequency);
            
            if (dramFrequency > 0d)
            {
                result.AddText("Clock", GetFrequencyRounded(dramFrequency) + " MHz");
                result.AddText("Speedgrade", "min. " + GetFrequencyRounded(2 * dramFrequency) + " MHz");
            }

            result.AddFloat("CAS# latency(CL)", "{0:0.0}", m_pSDK.GetMemoryCASLatency());
            result.AddInt("RAS# to CAS# delay(tRCD)", m_pSDK.GetMemoryRAStoCASDelay());
            result.AddInt("RAS# Precharge(tRP)", m_pSDK.GetMemoryRASPrecharge());
            result.AddInt("Cycle Time(tRAS)", m_pSDK.GetMemoryTRAS());
            // The command rate is rendered with a "T" suffix, for example 2 becomes "2T".
            result.AddInt("Command Rate(CR)", m_pSDK.GetMemoryCommandRate(), "{0}T");
        }

        /// <summary>
        /// Returns the value of floor(66.667 × i) nearest to the input, scanning i upward and
        /// stopping at the first candidate that is not closer than the best so far. For 800: i = 12
        /// gives 800 with difference 0, i = 13 gives 866, which is not closer, so 800 is returned.
        /// The difference is truncated to an int, so a later candidate must beat it by a whole
        /// unit. An input of 0 or less returns 66.
        /// </summary>
        private int GetFrequencyRounded(float freqValue)
        {
            int result = 0;
            // Bsp: Trifft alle Taktraten (maximale Prozesserfrequenz je nach Vervielfacher)
            // 1 * 66.666 = 66         2 * 66.666 = 133        3 * 66.666 = 200         
            // 4 * 66.666 = 266        5 * 66.666 = 333        6 * 66.666 = 399         
            // 7 * 66.666 = 466        8 * 66.666 = 533         9 * 66.666 = 600 (normal max DRAM speed)         
            // 10 * 66.666 = 666      11 * 66.666 = 733       12 * 66.666 = 800
            // 13 * 66.666 = 866      14 * 66.666 = 933       15 * 66.666 = 1000
            // 16 * 66.666 = 1066     17 * 66.666 = 1133      18 * 66.666 = 1200 (personal max DRAM speed)       
            // 19 * 66.666 = 1266     20 * 66.666 = 1333      21 * 66.666 = 1400
            // 22 * 66.666 = 1466     23 * 66.666 = 1533      24 * 66.666 = 1600 (OCed DRAM speed)
            // 25 * 66.666 = 1666     26 * 66.666 = 1733      27 * 66.666 = 1800 (OCed DRAM speed)
            // 28 * 66.666 = 1866     29 * 66.666 = 1933      30 * 66.666 = 2000 (OCed DRAM speed)         
            int difference = 100000;
            for (int i = 1; i < 400; i++)
            {
                // The constant is 200/3, so every third step lands on a whole hundred: 200, 400,
                // 600 and so on.
                int val = (int)Math.Floor(66.66666666666667 * i);
                if (Math.Abs(val - freqValue) < difference)
                {
                    difference = (int)Math.Abs(val - freqValue);
                    result = val;
                }
                else
                    break;
            }
            return result;
        }

		/**
		* Adds the memory spd data
		*/
		private void AddMemorySPDData(ScanResult result)
        {
            result.AddChapter("Memory SPD information");

            // Full SPD details come from the SDK when it sees any module. Otherwise a smaller set
            // of fields is taken from WMI.
            if (m_pSDK.GetNumberOfSPDModules() > 0)
            {
                AddMemorySPDDataFromCPUID(result);
            }
            else
            {
                AddMemorySPDDataFromWMI(result);
            }

        }    

        /*
         * Uses CPU-ID function to retrieve DIMM informations
         */
        private void AddMemorySPDDataFromCPUID(ScanResult result)
        {
            // The SDK fills bus, device and function by reference and they are reused across
            // slots. Only the function value is printed, as the SMBus address in hexadecimal.
            int bus = 0;
            int device = 0;
            int function = 0;
            int specs = 0;
            string spec = string.Empty;

            for (int slot = 0; slot < m_pSDK.GetNumberOfSPDModules(); slot++)
            {
                result.AddSubChapter("DIMM #" + (slot + 1).ToString());

                if (m_pSDK.GetSPDModuleAddress(slot, ref bus, ref device, ref function))
                {
                    result.AddInt("SMBus address", function, "0x{0:X}");
                }

                result.AddText("Memory type", Lookup.GetMemoryType(m_pSDK.GetSPDModuleType(slot)));
                result.AddText("Module format", m_pSDK.GetSPDModuleFormat(slot));

                // The eight ID bytes are printed as 16 hex digits in order and appended in
                // parentheses to the manufacturer name. A null name replaces the whole row, ID
                // included, with "n/a".
                byte[] manufacturerId = new byte[8];
                string id = string.Empty;
                if (m_pSDK.GetSPDModuleManufacturerID(slot, manufacturerId))
                {
                    for (int i = 0; i < manufacturerId.Length; i++)
                    {
                        id += string.Format("{0:X2}", manufacturerId[i]);
                    }
                }
                else
                {
                    id = "n/a";
                }
                spec = m_pSDK.GetSPDModuleManufacturer(slot);
                if (spec != null)
                {
                    spec = spec + " (" + id + ")";
                }
                else
                {
                    spec = "n/a";
                }
                result.AddText("Manufacturer(ID)", spec);

                result.AddText("Size", GetSizeString(m_pSDK.GetSPDModuleSize(slot)));

                spec = m_pSDK.GetSPDModuleSpecification(slot);
                if (spec != null)
                {
                    // The maximum frequency is appended in MHz only when it is positive.
                    if (m_pSDK.GetSPDModuleMaxFrequency(slot) > 0)
                    {
                        spec = spec + " (" + m_pSDK.GetSPDModuleMaxFrequency(slot) + " MHz)";
                    }
                }
                else
                {
                    spec = "n/a";
                }
                result.AddText("Max bandwidth", spec);

                spec = m_pSDK.GetSPDModulePartNumber(slot);
                if (spec != null)
                {
                    // The trimmed part number gets a "/" after every fourth character to make it
                    // easier to read, for example "ABCDEFGHIJ" becomes "ABCD/EFGH/IJ".
                    spec = spec.Trim();
                    string partnumber = string.Empty;
                    for (int j = 0; j < spec.Length; j++)
                    {
                        if (j > 0 && j % 4 == 0)
                            partnumber += "/";
                        partnumber += spec.Substring(j, 1);
                    }
                    result.AddText("Part number", partnumber);
                }
                else
                {
                    result.AddText("Part number", "n/a");
                }

                result.AddText("Serial number", m_pSDK.GetSPDModuleSerialNumber(slot));

                int year = 0;
                int week = 0;
                // The date is shown only when the call does not return the undefined marker and
                // both year and week are positive, formatted with two digits each, for example
                // week 7 of year 12 gives "Week 07/Year 12".
                if (m_pSDK.GetSPDModuleManufacturingDate(slot, ref year, ref week) != CPUIDSDK.I_UNDEFINED_VALUE && year > 0 && week > 0)
                {
                    result.AddText("Manufacturing date", string.Format("Week {0:00}/Year {1:00}", week, year));
                }
                else
                {
                    result.AddText("Manufacturing date", "n/a");
                }

                result.AddInt("Number of banks", m_pSDK.GetSPDModuleNumberOfBanks(slot));

                // The nominal voltage comes from the first JEDEC profile (index 0). A non-positive
                // voltage or no profiles gives "n/a".
                if (m_pSDK.GetSPDModuleNumberOfProfiles(slot) > 0)
                {
                    float profileCasLatency = 0;
                    float profileVoltage = 0;
                    float profileFrequency = 0;

                    m_pSDK.GetSPDModuleProfileInfos(slot, 0, ref profileFrequency, ref profileCasLatency, ref profileVoltage);
                    if (profileVoltage > 0f)
                    {
                        result.AddText("Nominal Voltage", string.Format(NumberFormatInfo.InvariantInfo, "{0:0.00} Volt", profileVoltage));
                    }
                    else
                    {
                        result.AddText("Nominal Voltage", "n/a");
                    }
                }
                else
                {
                    result.AddText("Nominal Voltage", "n/a");
                }


                // The same variable receives each profile version. A positive profile count prints
                // the high and low nibbles as "major.minor", for example 0x12 gives "1.2", and a
                // count of zero gives "no".
                if (m_pSDK.GetSPDModuleNumberOfEPPProfiles(slot, ref specs) > 0)
                {
                    result.AddText("EPP", string.Format("{0}.{1}", (specs >> 4) & 0xF, specs & 0xF));
                }
                else
                {
                    result.AddText("EPP", "no");
                }

                if (m_pSDK.GetSPDModuleNumberOfXMPProfiles(slot, ref specs) > 0)
                {
                    result.AddText("XMP", string.Format("{0}.{1}", (specs >> 4) & 0xF, specs & 0xF));
                }
                else
                {
                    result.AddText("XMP", "no");
                }

                if (m_pSDK.GetSPDModuleNumberOfAMPProfiles(slot, ref specs) > 0)
                {
                    result.AddText("AMP", string.Format("{0}.{1}", (specs >> 4) & 0xF, specs & 0xF));
                }
                else
                {
                    result.AddText("AMP", "no");
                }

                float minTrcd;
                float minTrp;
                float minTras;
                float minTrc;
                float profileCas;
                float profileFreq;
                float profileVdd;
                string profile;

                // The module's minimum tRCD, tRP, tRAS and tRC times are read once and converted
                // to clock counts for each profile's frequency.
                if (m_pSDK.GetSPDModuleNumberOfProfiles(slot) > 0)
                {
                    result.AddText("JEDEC timings table", "CL-tRCD-tRP-tRAS-tRC@frequency");

                    minTrcd = m_pSDK.GetSPDModuleMinTRCD(slot);
                    minTrp = m_pSDK.GetSPDModuleMinTRP(slot);
                    minTras = m_pSDK.GetSPDModuleMinTRAS(slot);
                    minTrc = m_pSDK.GetSPDModuleMinTRC(slot);

                    for (int profileIndex = 0; profileIndex < m_pSDK.GetSPDModuleNumberOfProfiles(slot); profileIndex++)
                    {
                        profileCas = 0;
                        profileVdd = 0;
                        profileFreq = 0;

                        // The output values are the frequency, the CAS latency and the nominal
                        // voltage, in that order, as in the voltage call above.
                        m_pSDK.GetSPDModuleProfileInfos(slot, profileIndex, ref profileFreq, ref profileCas, ref profileVdd);

                        profile = "JEDEC #" + (profileIndex + 1).ToString();

                        spec = string.Format(NumberFormatInfo.InvariantInfo, "{0:0.0}-", profileCas);
                        // Each count is the time multiplied by the profile frequency divided by
                        // 1000, rounded up: 13.125 at 800 MHz gives 10.5 and then 11. The tRC part
                        // is left out when its minimum is not positive. A full line looks like
                        // "9.0-11-11-28-39-@ 800 MHz".
                        spec += string.Format("{0}-", (int)Math.Ceiling((float)(minTrcd * profileFreq / 1000)));
                        spec += string.Format("{0}-", (int)Math.Ceiling((float)(minTrp * profileFreq / 1000)));
                        spec += string.Format("{0}-", (int)Math.Ceiling((float)(minTras * profileFreq / 1000)));
                        if (minTrc > 0f)
                        {
                            spec += string.Format("{0}-", (int)Math.Ceiling((float)(minTrc * profileFreq / 1000)));
                        }
                        spec += string.Format("@ {0} MHz", (int)profileFreq);
                        result.AddText(profile, spec);
                    }
                }
                else
                {
                    result.AddText("JEDEC timings table", "n/a");
                }
            }

            // raw data
            for (int slot = 0; slot < m_pSDK.GetNumberOfSPDModules(); slot++)
            {
                result.AddSubChapter("DIMM #" + (slot + 1).ToString());
                result.AddText("SPD registers", null);
                int numberOfBytes = 256;
                if (m_pSDK.GetSPDModuleType(slot) == 10) // DDR4
                {
                    numberOfBytes = 512;
                }

                string line = "";
                result.AddText("    00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F", null);
                // Builds one line per 16 bytes, prefixed with the offset in hex (for example "10:
                // "). Each full line is emitted when the next line starts, and the last line is
                // emitted after the loop. 256 bytes give 16 lines and 512 give 32.
                for (int i = 0; i < numberOfBytes; i++)
                {
                    if (i % 16 == 0)
                    {
                        if (i > 0)
                            result.AddText(line, null);

                        line = string.Format("{0:X2}: ", i);
                    }
                    line += string.Format("{0:X2} ", (int)m_pSDK.GetSPDModuleRawData(slot, i));
                }
                result.AddText(line, null);

            }
        }

        /*
         * Uses Windows WMI function to retrieve DIMM informations
         */
        private void AddMemorySPDDataFromWMI(ScanResult result)
        {
            // Slot numbering starts at 1 through the pre-increment in the sub-chapter title.
            int slot = 0;
            object val;
            string pn;

            Collection<Dictionary<string, object>> win32_PhysicalMemoryCollection = this.m_pWMI.GetWMIPhysicalMemoryProperties();
            foreach (Dictionary<string, object> win32_PhysicalMemory in win32_PhysicalMemoryCollection)
            {
                result.AddSubChapter("DIMM #" + (++slot).ToString());

                // Written as the first row of every WMI-based module sub-chapter, and not by the
                // SDK path.
                result.AddText("Flux", "Enabled");
                result.AddText("Memory type", Lookup.WMI_MemoryType(GetWMIDictionaryValueAsInt32(win32_PhysicalMemory, "SMBIOSMemoryType")));
                result.AddText("Module format", GetWMIModuleFormat(GetWMIDictionaryValueAsInt32(win32_PhysicalMemory, "FormFactor"), GetWMIDictionaryValueAsInt32(win32_PhysicalMemory, "TypeDetail")));
                // The bandwidth row joins the WMI memory-type text and the Speed property with
                // "-". A missing speed shows as "n/a" and a null one as "NULL".
                result.AddText("Max bandwidth", Lookup.WMI_MemoryType(GetWMIDictionaryValueAsInt32(win32_PhysicalMemory, "SMBIOSMemoryType")) + "-" + GetWMIDictionaryValueAsString(win32_PhysicalMemory, "Speed"));
                result.AddText("Manufacturer(ID)", GetWMIDictionaryValueAsString(win32_PhysicalMemory, "Manufacturer"));
                result.AddText("Size", GetSizeBytesAsString(GetWMIDictionaryValueAsUInt64(win32_PhysicalMemory, "Capacity")));
                // Three outcomes are kept apart: a missing key gives "n/a", a null value gives
                // "NULL", and otherwise the part number is grouped in fours like the SPD path.
                if (win32_PhysicalMemory.TryGetValue("PartNumber", out val))
                {
                    if (val != null)
                    {
                        pn = val.ToString().Trim();
                        string partnumber = string.Empty;
                        for (int j = 0; j < pn.Length; j++)
                        {
                            if (j > 0 && j % 4 == 0)
                                partnumber += "/";
                            partnumber += pn.Substring(j, 1);
                        }
                        result.AddText("Part number", partnumber);
                    }
                    else
                    {
                        result.AddText("Part number", "NULL");
                    }
                }
                else
                {
                    result.AddText("Part number", "n/a");
                }

                result.AddText("Serial number", GetWMIDictionaryValueAsString(win32_PhysicalMemory, "SerialNumber"));

                if (win32_PhysicalMemory.TryGetValue("ConfiguredVoltage", out val))
                {
                    if (val != null)
                    {
                        // The voltage from WMI is divided by 1000 for display, for example 1200
                        // shows as "1.20 Volt".
                        float voltage = System.Convert.ToSingle(val);
                        if (voltage > 0f)
                        {
                            result.AddText("Nominal Voltage", string.Format(NumberFormatInfo.InvariantInfo, "{0:0.00} Volt", voltage / 1000f));
                        }
                        else
                        {
                            result.AddText("Nominal Voltage", "0.0 Volt");
                        }
                    }
                    else
                    {
                        result.AddText("Nominal Voltage", "NULL");
                    }
                }
                else
                {
                    result.AddText("Nominal Voltage", "n/a");
                }

            }
        }

        /// <summary>
        /// Missing key gives "n/a", present but null gives "NULL", otherwise the value's ToString
        /// text.
        /// </summary>
        private string GetWMIDictionaryValueAsString(Dictionary<string, object> memory, string key)
        {
            object val;
            if (memory.TryGetValue(key, out val))
                return val != null ? val.ToString() : "NULL";
            else
                return "n/a";
        }

        /// <summary>
        /// Missing and null both give 0. Other values are parsed from their string form, so text
        /// that is not an integer throws.
        /// </summary>
        private int GetWMIDictionaryValueAsInt32(Dictionary<string, object> memory, string key)
        {
            object val;
            if (memory.TryGetValue(key, out val))
                return val != null ? System.Convert.ToInt32(val.ToString()) : 0;
            else
                return 0;
        }

        /// <summary>
        /// Same rules as the Int32 helper, with 0 for missing or null and parsing of the string
        /// form for anything else.
        /// </summary>
        private ulong GetWMIDictionaryValueAsUInt64(Dictionary<string, object> memory, string key)
        {
            object val;
            if (memory.TryGetValue(key, out val))
                return val != null ? System.Convert.ToUInt64(val.ToString()) : 0;
            else
                return 0;
        }

        /// <summary>
        /// Joins the form-factor text and the type-detail text with a space. The detail is left out
        /// when Lookup returns an empty string.
        /// </summary>
        private string GetWMIModuleFormat(int format, int detail)
        {
            string f = Lookup.WMI_ModuleFormat(format);
            string d = Lookup.WMI_ModuleFormatDetail(detail);

            return d.Length > 0 ? f + " " + d : f;
        }

		/**
		* Adds the monitoring data
		*/
		private void AddMonitoringData(ScanResult result)
		{
			result.AddChapter("Monitoring");
			result.AddText("Mainboard Model", m_pSDK.GetMainboardModel());
		}

		/**
		* Adds the dmi data to the scan result
		*/
		private void AddDMIData(ScanResult result)
		{
			// Writes the BIOS, system, baseboard and enclosure sub-chapters and the memory array
			// and devices. It also sets the ecc_mode field used by AddUISummary, so it must run
			// before the summary.
			result.AddChapter("DMI");
			result.AddSubChapter("DMI BIOS");
			result.AddText("Vendor", m_pSDK.GetBIOSVendor());
			result.AddText("Version", m_pSDK.GetBIOSVersion());
			result.AddText("Date", m_pSDK.GetBIOSDate());

			// Bios Informations
			result.AddSubChapter("DMI system information");
			result.AddText("Manufacturer", m_pSDK.GetSystemManufacturer());
			result.AddText("Product", m_pSDK.GetSystemProductName());
			result.AddText("Version", m_pSDK.GetSystemVersion());
			result.AddText("Serial", m_pSDK.GetSystemSerialNumber());
			result.AddText("UUID", m_pSDK.GetSystemUUID());

			// Main Board Informations
			result.AddSubChapter("DMI Baseboard");
			result.AddText("Vendor", m_pSDK.GetMainboardVendor());
			result.AddText("Model", m_pSDK.GetMainboardModel());
			result.AddText("Revision", m_pSDK.GetMainboardRevision());
			result.AddText("Serial", m_pSDK.GetMainboardSerialNumber());

			result.AddSubChapter("DMI System enclosure");
			result.AddText("Manufacturer", m_pSDK.GetChassisManufacturer());
			result.AddText("Chassis type", this.GetChassisType());
			// The SDK's own chassis text is added as "Chassis original" only when normalisation
			// changed it, for example "Laptop" is shown as "Notebook" plus an original row
			// "Laptop".
			if ((m_pSDK.GetChassisType() != null) && (m_pSDK.GetChassisType() != this.GetChassisType()))
			{
				result.AddText("Chassis original", m_pSDK.GetChassisType());
			}
			result.AddText("Chassis serial", m_pSDK.GetChassisSerialNumber());

			result.AddSubChapter("DMI Physical Memory Array");

            // Reset on every scan. It stays null when the array information is unavailable, or
            // when neither the correction value nor the SPD bytes settle the mode.
            this.ecc_mode = null;
            string location = string.Empty;
            string usage = string.Empty;
            string correction = string.Empty;
			if (m_pSDK.GetMemoryInfosExt(ref location, ref usage, ref correction))
			{
                result.AddText("Location", location);
                result.AddText("Usage", usage);
                result.AddText("Correction", correction);
                // A correction value other than "None", "Unknown" or "Other" is taken as ECC; for
                // these three the first module's SPD bytes are read.
                if ( correction != "None" && correction != "Unknown" && correction != "Other" )
                {
                    ecc_mode = "ECC";
                }
                else if (GetSizeString(m_pSDK.GetSPDModuleSize(0)) != "0MB" && GetSizeString(m_pSDK.GetSPDModuleSize(0)) != "n/a")
                {
                    byte[] hextable = GetDIMMHexTable(0);
                    ecc_mode = GetECCModeFromSPDR(hextable);
                }
			}
			else
			{
				result.AddText("Location", "n/a");
				result.AddText("Usage", "n/a");
				result.AddText("Correction", "n/a");
			}
			

			// One "DMI Memory Device" sub-chapter is added per SDK memory device, including
			// soldered chips.
			result.AddInt("Number of devices", m_pSDK.GetNumberOfMemoryDevices());
            for (int deviceIndex = 0; deviceIndex < m_pSDK.GetNumberOfMemoryDevices(); deviceIndex++)
			{
				result.AddSubChapter("DMI Memory Device");

                string deviceType = string.Empty;
                string designation = string.Empty;
                string format = string.Empty;
                int capacity = 0;
                int memTotalWidth = 0;
                int memDataWidth = 0;
                int memFormat = 0;

                m_pSDK.GetMemoryDeviceInfosExt(deviceIndex, ref designation, ref format, ref memTotalWidth, ref memDataWidth, ref memFormat);
                m_pSDK.GetMemoryDeviceInfos(deviceIndex, ref capacity, ref deviceType);

                result.AddText("Designation", designation);
                result.AddText("Format", deviceType);

                // An empty type text from the SDK is shown as "unknown".
                if (format.Length == 0)
                    format = "unknown";

				result.AddText("Type", format);
				result.AddInt("Total width", memTotalWidth, "{0} bits");
				result.AddInt("Data width", memDataWidth, "{0} bits");
				result.AddText("Size", GetSizeString(capacity));
			}
		}

        /*
         * Returns a list with all bytes out of the SPD module located in the DIMM
         */
        private byte[] GetDIMMHexTable ( int idx )
        {
            // Reads 256 raw SPD bytes, or 512 for the DDR4 type code, from the given module
            // through the SDK, one byte per call. The index sets of GetECCModeFromSPDR all lie
            // below 256, so either size is long enough.
            List<byte> hextable = new List<byte>();

            int numberOfBytes = 256;
            if (m_pSDK.GetSPDModuleType(idx) == 10) // DDR4
            {
                numberOfBytes = 512;
            }
            for (int i = 0; i < numberOfBytes; i++)
            {
                hextable.Add((byte)m_pSDK.GetSPDModuleRawData(idx, i));
            }

            return hextable.ToArray();
        }

        /*
         * Returns if DIMM supports ECC (evaluate Data from SPD module)
         */
        private string GetECCModeFromSPDR(byte[] hexTable)
        {
            // The memory type chosen here is the system-wide one from the SDK, not the type stored
            // in the module's own SPD bytes.
            string memTypeStr = Lookup.GetMemoryType(m_pSDK.GetMemoryType());
            string ecc_mode = null;

            if (memTypeStr == "DDR3")
            {
                /* Indicated by the bus width in byte 8:
                11 (64 bit + 8 bit extension) => ECC
                3 (64 bit, no extension) => NON-ECC
                 */
                if (hexTable[8] == 11)
                    ecc_mode = "ECC";
                else if (hexTable[8] == 3)
                    ecc_mode = "Non-ECC";
            }
            else if (memTypeStr == "DDR2")
            {
                /* Indicated by the module data width in byte 6:
                72 => ECC
                64 => NON-ECC
                 */
                if (hexTable[6] == 72)
                    ecc_mode = "ECC";
                else if (hexTable[6] == 64)
                    ecc_mode = "Non-ECC";
            }
            else if (memTypeStr == "DDR4")
            {
                /* Indicated by the bus width in byte 13:
                11 (64 bit + 8 bit extension) => ECC
                3 (64 bit, no extension) => NON-ECC
                 */
                if (hexTable[13] == 11)
                    ecc_mode = "ECC";
                else if (hexTable[13] == 3)
                    ecc_mode = "Non-ECC";
            }
            else if (memTypeStr == "DDR")
            {
                /* Indicated by the configuration type in byte 11:
                1 or 2 => ECC
                0 => NON-ECC
                 */
                if (hexTable[11] == 1 || hexTable[11] == 2)
                    ecc_mode = "ECC";
                else if (hexTable[11] == 0)
                    ecc_mode = "Non-ECC";
            }

            // Null for memory types other than the four handled, or when the checked byte has
            // neither listed value. The caller then falls back to the device total width.
            return ecc_mode;
        }

        /*
         * Read out and add display adapter name as info
         */
        private void AddDisplayAdapters(ScanResult result)
        {
            result.AddChapter("Display adapter");

            // One sub-chapter with the adapter name per adapter the SDK reports, in the SDK's
            // order.
            for (int adapterIndex = 0; adapterIndex < m_pSDK.GetNumberOfDisplayAdapter(); adapterIndex++)
            {
                result.AddSubChapter("Display adapter #" + (adapterIndex + 1).ToString());
                result.AddText("Name", m_pSDK.GetDisplayAdapterName(adapterIndex));
            }
        }

		/**
		* Adds the storage devices data to the scan result
		*/
        private void AddStorageDevices(ScanResult result)
        {
            // An empty class GUID together with the all-classes flag lists every present device,
            // not one device class.
            Guid classGuid = Guid.Empty;

            IntPtr deviceInfoSet = Native.SetupDiGetClassDevsA(ref classGuid, 0, IntPtr.Zero, Native.DIGCF_ALLCLASSES | Native.DIGCF_PRESENT);
            // When the device list cannot be created, the error is traced and the chapter is not
            // added at all.
            if (deviceInfoSet.ToInt32() == -1)
            {
                Trace.Write("*** Error in SetupDiCreateDeviceInfoList: " + Marshal.GetLastWin32Error().ToString());
                return;
            }

            result.AddChapter("Device controller information");
            Native.SP_DEVINFO_DATA deviceInfoData = new Native.SP_DEVINFO_DATA();
            // cbSize must hold the structure size before the first enumeration call, or the API
            // rejects the structure.
            deviceInfoData.cbSize = (uint)Marshal.SizeOf(deviceInfoData);
            // Index 0 is fetched before the loop, so the loop counter starts at 1 and each pass
            // fetches the device at the current counter for the next pass. The loop ends when
            // enumeration returns false after the last device.
            bool getMoreInfo = Native.SetupDiEnumDeviceInfo( deviceInfoSet, 0, deviceInfoData );
            int controllerCount = 0;

            StringBuilder className = new StringBuilder(Native.MAX_DEV_LEN);
            StringBuilder deviceDescription = new StringBuilder(Native.MAX_DEV_LEN);
            
            for (uint i = 1; getMoreInfo; i++)
            {
                bool success = Native.SetupDiGetDeviceRegistryPropertyA(deviceInfoSet, deviceInfoData, Native.SPDRP_CLASS, 0, className, Native.MAX_DEV_LEN, IntPtr.Zero);
                if (!success)
                {
                    Trace.Write("> SetupDiGetDeviceRegistryProperty[SPDRP_CLASS]: " + i.ToString() + ":=" + Marshal.GetLastWin32Error().ToString());
                    // A device that lacks a class or description is skipped and the next one is
                    // read.
                    getMoreInfo = Native.SetupDiEnumDeviceInfo(deviceInfoSet, i, deviceInfoData);
                    continue;
                }
                success = Native.SetupDiGetDeviceRegistryPropertyA(deviceInfoSet, deviceInfoData, Native.SPDRP_DEVICEDESC, 0, deviceDescription, Native.MAX_DEV_LEN, IntPtr.Zero);
                if (!success)
                {
                    Trace.Write("> SetupDiGetDeviceRegistryProperty[SPDRP_DEVICEDESC]: " + i.ToString() + ":=" + Marshal.GetLastWin32Error().ToString());
                    getMoreInfo = Native.SetupDiEnumDeviceInfo(deviceInfoSet, i, deviceInfoData);
                    continue;
                }
                // The description is copied to a string here because the same buffer is reused
                // below for the friendly name and hardware ID.
                string description = deviceDescription.ToString();

                // A device counts as a controller when its description contains "controller" or
                // "Controller", or starts with "hdc" or "scsiadapter" in any case. Controllers are
                // numbered from 1 in enumeration order.
                if (description.Contains("controller") ||
                    description.Contains("Controller") ||
                    description.StartsWith("hdc", StringComparison.OrdinalIgnoreCase) ||
                    description.StartsWith("scsiadapter", StringComparison.OrdinalIgnoreCase)
                    )
                {
                    controllerCount++;

                    result.AddSubChapter("Device controller #" + controllerCount.ToString());

                    result.AddText("ClassName", className.ToString());

                    result.AddText("Name", description);

                    success = Native.SetupDiGetDeviceRegistryPropertyA(deviceInfoSet, deviceInfoData, Native.SPDRP_FRIENDLYNAME, 0, deviceDescription, Native.MAX_DEV_LEN, IntPtr.Zero);
                    if (!success)
                    {
                        result.AddText("FriendlyName", "n/a");
                    }
                    else
                    {
                        result.AddText("FriendlyName", deviceDescription.ToString());
                    }

                    // Only the text the string builder yields is shown. For a multi-string
                    // property that is the first entry.
                    success = Native.SetupDiGetDeviceRegistryPropertyA(deviceInfoSet, deviceInfoData, Native.SPDRP_HARDWAREID, 0, deviceDescription, Native.MAX_DEV_LEN, IntPtr.Zero);
                    if (!success)
                    {
                        result.AddText("Hardware-ID", "n/a");
                    }
                    else
                    {
                        result.AddText("Hardware-ID", deviceDescription.ToString());
                    }
                }

                getMoreInfo = Native.SetupDiEnumDeviceInfo(deviceInfoSet, i, deviceInfoData);
            }
            // The device list handle is released after the last device has been read.
            Native.SetupDiDestroyDeviceInfoList(deviceInfoSet);
        }

        /**
		* Adds the drive info data to the scan result
		*/
        private void AddDriveInfos ( ScanResult result)
        {
            result.AddChapter("Drive information");

            for (int i = 0; i < m_pSDK.GetNumberOfStorageDevice(); i++)
            {
                result.AddSubChapter("Drive #" + (i + 1).ToString());

                result.AddText("Name", m_pSDK.GetStorageDeviceName(i));

                result.AddText("Revision", m_pSDK.GetStorageDeviceRevision(i));

                // The capacity is given in MB and scaled by 1024 until below 1024, with two
                // decimals, for example 476940 shows as "465.76GB".
                result.AddText("Capacity", GetSizeCapacityMBytesAsString(m_pSDK.GetStorageDeviceTotalCapacity(i)));

                result.AddText("Serial number", m_pSDK.GetStorageDeviceSerialNumber(i));

                result.AddText("BusType", Lookup.GetStorageDeviceBusType(m_pSDK.GetStorageDeviceBusType(i)));

                // Bit 0 adds SSD, bit 1 SMART and bit 2 TRIM, joined by ", ", for example flags
                // 0x5 give "SSD, TRIM". When no bit is set the row is left out.
                uint featureFlags = m_pSDK.GetStorageDeviceFeatureFlag(i);

                string features = string.Empty;

                if ( (featureFlags & 0x1) == 0x1 )
                {
                    if (features.Length > 0)
                        features += ", ";
                    features += "SSD";
                }
                if ((featureFlags & 0x2) == 0x2)
                {
                    if (features.Length > 0)
                        features += ", ";
                    features += "SMART";
                }
                if ((featureFlags & 0x4) == 0x4)
                {
                    if (features.Length > 0)
                        features += ", ";
                    features += "TRIM";
                }

                if (features.Length > 0)
                {
                    result.AddText("DriveFeature", features);
                }
            }
        }

        /**
		* Adds the operating system data to the scan result
		*/
        private void AddOSData(ScanResult result)
        {
            result.AddChapter("Software");

            // Same Windows version text as the summary's "O/S" entry, with "n/a" when null.
            string value = m_pWMI.GetWindowsVersionString();
            result.AddText("O/S", value != null ? value : "n/a");
        }

		//////////////////////////////////////
		#endregion

		#region Strings
		private string GetSizeString(int value)
		{
			if (value == CPUIDSDK.I_UNDEFINED_VALUE)
			{
				return "n/a";
			}
			
			if (value >= 1024)
			{
				return ((int)(value / 1024d + 0.5d)).ToString() + "GB";
			}
			
			return value.ToString() + "MB";
		}

        /// <summary>
        /// Divides by 1024 while at least one whole unit would remain, then prints with no decimals
        /// in invariant format, for example 8589934592 bytes give "8GB" and 0 gives "0B".
        /// </summary>
        private string GetSizeBytesAsString(ulong bytes)
        {
            string[] sizes = new string[9] { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

            int i = 0;
            double size = System.Convert.ToDouble(bytes);
            while ((int)(size / 1024d) > 0 && i < 9)
            {
                size = size / 1024d;
                i++;
            }

            return String.Format(NumberFormatInfo.InvariantInfo, "{0:0}{1}", size, sizes[i]);
        }

        /// <summary>
        /// Same scaling starting from kilobytes, printed with one decimal: 8388608 KB becomes 8192
        /// and then 8, giving "8.0GB".
        /// </summary>
        private string GetSizeKBytesAsString(ulong kilobytes)
        {
            string[] sizes = new string[8] { "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

            int i = 0;
            double size = System.Convert.ToDouble(kilobytes);
            while ((int)(size / 1024d) > 0 && i < 8)
            {
                size = size / 1024d;
                i++;
            }

            return String.Format(NumberFormatInfo.InvariantInfo, "{0:0.0}{1}", size, sizes[i]);
        }

        /// <summary>
        /// Same scaling starting from megabytes, printed with two decimals: 2048 gives "2.00GB".
        /// </summary>
        private string GetSizeCapacityMBytesAsString(float megabytes)
        {
            string[] sizes = new string[7] { "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

            int i = 0;
            double size = System.Convert.ToDouble(megabytes);
            while ((int)(size / 1024d) > 0 && i < 7)
            {
                size = size / 1024d;
                i++;
            }

            return String.Format(NumberFormatInfo.InvariantInfo, "{0:0.00}{1}", size, sizes[i]);
        }

		/// <summary>
		/// Returns the SDK's chassis text, with five portable-style values (matched
		/// case-insensitively) replaced by "Notebook". Several callers compare the result against
		/// "Notebook" to switch on notebook-only memory handling. A null chassis type stays null.
		/// </summary>
		private string GetChassisType()
		{
			string value = m_pSDK.GetChassisType();
			if (value != null)
			{
				if ((value.ToLower() == "portable") || (value.ToLower() == "1fx") || (value.ToLower() == "1x") || (value.ToLower() == "handheld") || (value.ToLower() == "laptop"))
				{
					value = "Notebook";
				}
			}
			return value;
		}
		#endregion
	}
}
