/*
 * Runs ScanResult.ScanSystem end to end on a BackgroundWorker and checks the report file and the
 * UI summary against this machine's /proc and /etc/os-release. The Scan helper wires the worker as
 * the app does, waits up to a minute, and returns the number of progress reports. The second test
 * swaps the private SDK and WMI objects inside ScanResult's CPUIDApi through reflection before
 * scanning. This lets it feed a notebook with no maker, two SPD modules and three memory devices.
 * Each test calls Destroy in finally to release the scan's resources.
 */
using RAMinator;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace RAMinator.Tests
{
    public class ScanTests
    {
        /// <summary>
        /// Each chapter must appear on its own line, directly followed by a line of "=====".
        /// </summary>
        private static readonly string[] CHAPTERS = { "RAMinator information", "Processors information", "Chipset information", "Memory SPD information", "Monitoring", "DMI", "Device controller information", "Display adapter", "Drive information", "Software" };

        [Fact]
        public void ScanWritesTheReportAndFillsTheSummaryTwice()
        {
            ScanResult scanResult = new ScanResult();
            try
            {
                // A scan sends 12 progress reports.
                Assert.Equal(12, Scan(scanResult));
                int entries = scanResult.GetUISummary().Count;
                // A second scan on the same ScanResult must replace the summary entries, not add
                // to them, so the count stays the same.
                Assert.Equal(12, Scan(scanResult));
                Assert.Equal(entries, scanResult.GetUISummary().Count);

                string report = File.ReadAllText(scanResult.GetReportFileName());
                Assert.StartsWith("=====", report);
                Assert.Contains("by AllaRix GmbH\r\n", report);
                foreach (string chapter in CHAPTERS)
                    Assert.Contains("\r\n" + chapter + "\r\n=====", report);

                var summary = scanResult.GetUISummary();
                foreach (string key in new[] { "Manufacturer", "Product", "O/S", "BIOS", "RAM-Type" })
                    Assert.True(summary.ContainsKey(key), key);

                long memTotalKB = long.Parse(ProcField("/proc/meminfo", "MemTotal").Split(' ')[0]);
                // RAM is rounded to the nearest whole GB. For example, 24683716 kB is 23.54 GB,
                // which gives "24GB". RAM_PT keeps one decimal, "23.5GB".
                Assert.Equal((int)(memTotalKB / 1024 / 1024d + 0.5) + "GB", summary["RAM"]);
                Assert.Equal((memTotalKB / 1024d / 1024d).ToString("0.0", CultureInfo.InvariantCulture) + "GB", summary["RAM_PT"]);
                // One decimal and a K, M or G unit, such as "17.2GB".
                Assert.Matches(@"^\d+\.\d[KMG]B$", summary["RAM_PA"]);
                // Matches the first "model name" line, which belongs to the first package.
                Assert.Equal(ProcField("/proc/cpuinfo", "model name"), summary["CPU #1"]);
                Assert.StartsWith(ProcField("/etc/os-release", "PRETTY_NAME").Trim('"') + " (", summary["O/S"]);
            }
            finally
            {
                scanResult.Destroy();
            }
        }

        [Fact]
        public void NotebookWithoutMakerGetsItsSlotsInTheSummary()
        {
            ScanResult scanResult = new ScanResult();
            try
            {
                // The SDK is handed in before the scan, so CPUIDApi.Init keeps it.
                object cpuApi = typeof(ScanResult).GetField("cpuApi", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scanResult);
                // Set before the scan so that CPUIDApi.Init keeps these objects and does not
                // create its own.
                typeof(CPUIDApi).GetField("m_pSDK", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cpuApi, new NotebookWithoutMaker());
                typeof(CPUIDApi).GetField("m_pWMI", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cpuApi, new WMIInfo());

                Scan(scanResult);

                var summary = scanResult.GetUISummary();
                // A null system maker must show as "n/a" and not drop the key.
                Assert.Equal("n/a", summary["Manufacturer"]);
                // Two slots are expected, following the two SPD modules even though three memory
                // devices are reported.
                Assert.Equal("12GB", summary["Slot #1"]);
                Assert.Equal("8GB", summary["Slot #2"]);
            }
            finally
            {
                scanResult.Destroy();
            }
        }

        /// <summary>
        /// The sample notebook with two modules in three memory devices and no system maker.
        /// </summary>
        private class NotebookWithoutMaker : CPUIDSDK_TEST
        {
            /// <summary>
            /// Null here drives the "n/a" case; everything not overridden comes from CPUIDSDK_TEST.
            /// </summary>
            public override string GetSystemManufacturer() => null;
            public override int GetNumberOfSPDModules() => 2;
            public override int GetNumberOfMemoryDevices() => 3;
        }

        /// <summary>
        /// Runs the scan on a worker set up as AppViewModel.StartScan sets it up and counts its
        /// progress reports.
        /// </summary>
        private static int Scan(ScanResult scanResult)
        {
            int reports = 0;
            Exception error = null;
            ManualResetEventSlim completed = new ManualResetEventSlim();
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            // DoWork runs on a pool thread. An exception from ScanSystem reaches
            // RunWorkerCompleted as e.Error and is checked below.
            worker.DoWork += (sender, e) => scanResult.ScanSystem(worker);
            worker.ProgressChanged += (sender, e) => Interlocked.Increment(ref reports);
            worker.RunWorkerCompleted += (sender, e) => { error = e.Error; completed.Set(); };
            worker.RunWorkerAsync();

            // The test fails if the scan takes longer than one minute.
            Assert.True(completed.Wait(TimeSpan.FromMinutes(1)));
            Assert.Null(error);
            // Progress reports are posted to the thread pool and may arrive after the completion.
            SpinWait.SpinUntil(() => Volatile.Read(ref reports) >= 12, 5000);
            // The count can be under 12 if the reports still had not all arrived after the
            // five-second spin.
            return reports;
        }

        private static string ProcField(string path, string name)
        {
            // Takes the first line whose text before the first ':' or '=' is the name, and returns
            // the rest after that separator, trimmed. First throws if no line matches.
            return File.ReadAllLines(path).First(line => line.Split(':', '=')[0].Trim() == name).Split(new[] { ':', '=' }, 2)[1].Trim();
        }
    }
}
