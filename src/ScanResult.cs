/*
 * Writes a plain-text system report beside the program and collects key/value pairs for display in
 * the UI. ScanSystem starts tracing, reports the init state, opens the report and writes its
 * header, initializes the CPUID API, clears the UI summary, hands itself and the worker to
 * cpuApi.RetrieveData, then writes the footer. The public Add methods append tab-separated lines
 * to the open writer, so they only work between CreateFiles and the close in ScanSystem's finally
 * block. A value equal to the SDK's undefined sentinel, or a null text, writes the key alone.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Globalization;


namespace RAMinator
{
    // ##########################################################################
    public class ScanResult
    {

        // ######################################################################
        private const string REPTITLE = "AllaRix RAMinator";
        /// <summary>
        /// Used only when the machine name cannot be read; otherwise the host name fills {0}, so
        /// host "PC01" gives "report_pc01.txt".
        /// </summary>
        private const string REPORTFILENAME = "report.txt";
        private const string REPORTHOSTFILENAME = "report_{0}.txt";

        // ------------------------------------------------------------------
        private const string LINESEP1 = "==================================================================\r\n";

        private const string LINESEP2 = "------------------------------------------------------------------\r\n";

        // ------------------------------------------------------------------
        private const string REPHEAD1 = "                       RAMinator {0}\r\n";

        private const string REPHEAD2 = "                        by AllaRix GmbH\r\n";

        // ------------------------------------------------------------------
        private const string RAMART1 = "        ________  ___    __  ____             __\r\n";

        private const string RAMART2 = "        ___  __ \\/   |_ /  |/  (_)___  ____ _/ /_____  _____\r\n";

        private const string RAMART3 = "        __  /_/ / /| |_/ /|_/ / / __ \\/ __ `/ __/ __ \\/ ___/\r\n";

        private const string RAMART4 = "        __ _  _/ ___ |/ /  / / / / / / /_/ / /_/ /_/ / /\r\n";

        private const string RAMART5 = "        /_/ |_/_/  |_/_/  /_/_/_/ /_/\\__,_/\\__/\\____/_/\r\n";

        // ######################################################################
        private readonly CPUIDApi cpuApi = new CPUIDApi();

        // ##########################################################################
        public ScanResult()
        {

        }

        // ##########################################################################
        private String fileNameReport = null;

        // ##########################################################################
        private String hostName = null;

        // ##########################################################################
        private StreamWriter fhReport = null;

        // ##########################################################################
        private Dictionary<String, String> uiSummary = new Dictionary<string, string>();

        // ======================================================================
        public String GetReportFileName()
        {
            return fileNameReport;
        }

        // ======================================================================
        public String GetHostName()
        {
            return hostName;
        }

        // ======================================================================
        public void ScanSystem(BackgroundWorker worker)
        {
            try
            {
                // On success StopTrace runs twice, first with true below and then with false in
                // finally; on an exception only the false call runs.
                Trace.StartTrace();

                // The progress value carries a scan-state enum value rather than a percentage.
                worker.ReportProgress((int)PageScanner.SCANSTATES.INITIALIZE, LT.IDS_STATUS_INIT);

                CreateFiles();

                cpuApi.Init();

                // - just to be sure report summary is empty
                // - when user did not select Welcome page after the scan was done
                uiSummary.Clear();

                cpuApi.RetrieveData(this, worker);

                WriteFooter();

                Trace.StopTrace(true);
            }
            catch (Exception e)
            {
                // The exception is logged to the trace and then rethrown to the caller.
                Trace.Write(e);
                throw e; // rethrow
            }
            finally
            {
                // Closing flushes the buffered text, so a scan that fails midway still leaves a
                // partial report on disk; if the file could not be created the writer is null and
                // Close is skipped.
                if (fhReport != null)
                    fhReport.Close();


                Trace.StopTrace(false);
            }
        }

        // ======================================================================
        public void Destroy()
        {
            cpuApi.Destroy();
        }

        // ##########################################################################
        private void CreateFiles()
        {
            // The directory of the executing assembly, so the report lands beside the program
            // rather than in the working directory.
            String homePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            try
            {
                hostName = Environment.MachineName.ToLower();
                fileNameReport = Path.Combine(homePath, String.Format(REPORTHOSTFILENAME, hostName));
            }
            catch (Exception)
            {
                // Any failure reading the machine name falls back to "n/a" as host and to the
                // plain report.txt file name.
                hostName = "n/a";
                fileNameReport = Path.Combine(homePath, REPORTFILENAME);
            }

            try
            {
                // Passing false overwrites an existing file, so a repeated scan on the same host
                // replaces the earlier report.
                fhReport = new StreamWriter(fileNameReport, false);
            }
            catch (Exception e)
            {
                // Wraps the failure in a localized message that names the path, keeping the
                // original exception as the inner exception.
                throw new Exception(String.Format(LT.IDS_ERR_CREATEFILE, fileNameReport), e);
            }

            WriteHeader();
        }

        // ======================================================================
        private void WriteHeader()
        {
            var info = Assembly.GetExecutingAssembly();
            String version = info.GetName().Version.ToString();
            // Local time in 24-hour format with the invariant custom pattern, e.g. hour 15 prints
            // as "15", not "03 PM".
            String now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // --------------------------------------------------------------
            fhReport.Write(LINESEP1);

            fhReport.Write(String.Format(REPHEAD1, version));
            fhReport.Write(REPHEAD2);

            fhReport.Write(LINESEP1);

            fhReport.Write(RAMART1);
            fhReport.Write(RAMART2);
            fhReport.Write(RAMART3);
            fhReport.Write(RAMART4);
            fhReport.Write(RAMART5);

            fhReport.Write(LINESEP1);

            fhReport.Write(LT.IDS_REPORT_SLOGAN + "\r\n");

            fhReport.Write(LINESEP2);

            fhReport.Write(LT.IDS_REPORT_ADRLINE1 + "\r\n");
            fhReport.Write(LT.IDS_REPORT_ADRLINE2 + "\r\n");
            fhReport.Write(LT.IDS_REPORT_ADRLINE3 + "\r\n");
            // The contact URL is picked by indexing with the current language, like the localized
            // address lines above it.
            fhReport.Write(Constants.URL_ALLARIX_CONTACTURL[LT.GetLanguage()] + "\r\n");

            fhReport.Write(LINESEP1);

            // --------------------------------------------------------------
            AddChapter("RAMinator information");
            AddText("Version", version);
            AddText("Execution time", now);
            AddText("Hostname", hostName);
            AddText("URL", Constants.URL_ALLARIX_RAMINATORURL[LT.GetLanguage()]);

            // --------------------------------------------------------------
            Trace.Write("AllaRix RAMinator V" + version);
            Trace.Write("Execution time: " + now);
            Trace.Write("Output file: " + fileNameReport);
        }

        // ======================================================================
        private void WriteFooter()
        {
            // Closes the data section with a separator followed by an extra blank line.
            fhReport.Write(LINESEP1 + "\r\n");

            object[] attrs =
            Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

            if (attrs.Length > 0)
            {
                var copyright = attrs[0] as AssemblyCopyrightAttribute;
                fhReport.Write(copyright.Copyright.ToString() + "\r\n");
            }

            String now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // The finish time goes only to the trace, not into the report.
            Trace.Write("Finished: " + now);
        }

        // ======================================================================
        public void AddChapter(String title)
        {
            // Produces a blank line, the title, then a full separator, so each chapter starts
            // visually apart from the previous data.
            fhReport.Write("\r\n" + title + "\r\n");
            fhReport.Write(LINESEP1);
        }

        // ======================================================================
        public void AddSubChapter(String title)
        {
            fhReport.Write("\r\n[" + title + "]\r\n");
        }

        // ======================================================================
        public void AddInt(String key, int value)
        {
            // The SDK's undefined sentinel means no value, so the key is written alone;
            // AddInt("Cores", 4) writes "Cores\t4\r\n".
            if (value != CPUIDSDK.I_UNDEFINED_VALUE)
                fhReport.Write(key + "\t" + value.ToString() + "\r\n");
            else
                fhReport.Write(key + "\r\n");

        }

        // ======================================================================
        public void AddInt(String key, int value, String format)
        {
            // Invariant formatting keeps output stable across locales; format "{0:D2}" with value
            // 5 yields "Key\t05".
            if (value != CPUIDSDK.I_UNDEFINED_VALUE)
                fhReport.Write(key + "\t" + String.Format(NumberFormatInfo.InvariantInfo, format, value) + "\r\n");
            else
                fhReport.Write(key + "\r\n");
        }

        // ======================================================================
        public void AddText(String key, String value)
        {
            // Only null writes the key alone; an empty string still writes the key followed by a
            // tab.
            if (value != null)
                fhReport.Write(key + "\t" + value + "\r\n");
            else
                fhReport.Write(key + "\r\n");
        }

        // ======================================================================
        public void AddFloat(String key, String format, float value)
        {
            // Compares exactly with the float sentinel; with format "{0:F2}" and 1.5f the value
            // prints as "1.50" with a dot even under a comma-decimal culture.
            if (value != CPUIDSDK.F_UNDEFINED_VALUE)
                fhReport.Write(key + "\t" + String.Format(NumberFormatInfo.InvariantInfo, format, value) + "\r\n");
            else
                fhReport.Write(key + "\r\n");
        }

        // ======================================================================
        public void AddUISummary(String key, String value)
        {
            // Throws ArgumentException if the key was already added during this scan.
            uiSummary.Add(key, value);
        }

        // ======================================================================
        public Dictionary<String, String> GetUISummary()
        {
            // Returns the live dictionary, so the Clear in the next ScanSystem also empties what
            // earlier callers hold.
            return uiSummary;
        }
    }
}
