/*
 * Runs OnlineHandler's version check, rating upload and report upload against a Python report
 * server started per test on a loopback port. Each test builds a ReportServer, which starts the
 * script, waits for its "listening" line and points the program's "ReportServer" setting at it.
 * The test then checks what the server stored in its temporary folder. Disposing the server kills
 * the process before deleting that folder. Tests run one after another, as the assembly attribute
 * in LTTests sets, because they share that one setting.
 */
using RAMinator;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace RAMinator.Tests
{
    public class OnlineHandlerTests
    {
        /// <summary>
        /// The program's own version and the one after it, for the server's current and lowest
        /// allowed version.
        /// </summary>
        private static readonly Version OWN = typeof(OnlineHandler).Assembly.GetName().Version;
        /// <summary>
        /// One revision above the running version, so a server given this as its current version is
        /// newer than the program.
        /// </summary>
        private static readonly string NEXT = new Version(OWN.Major, OWN.Minor, OWN.Build, OWN.Revision + 1).ToString();

        /// <summary>
        /// A newer current version with the own version still allowed gives "outdated"; a newer
        /// lowest allowed version gives "forbidden"; the own version for both gives an empty
        /// verdict.
        /// </summary>
        [Theory]
        [InlineData("next", "own", "outdated")]
        [InlineData("next", "next", "forbidden")]
        [InlineData("own", "own", "")]
        public async Task CheckVersionGetsTheServersVerdict(string current, string lowest, string expected)
        {
            using (ReportServer server = new ReportServer(current == "own" ? OWN.ToString() : NEXT, lowest == "own" ? OWN.ToString() : NEXT))
            {
                Assert.Equal(expected, await OnlineHandler.CheckVersion());
            }
        }

        [Fact]
        public async Task SendRatingIsRecorded()
        {
            using (ReportServer server = new ReportServer(OWN.ToString(), OWN.ToString()))
            {
                Assert.True(await OnlineHandler.SendRating(4));
                // The server writes each rating on its own line, so one call leaves exactly "4".
                Assert.Equal(new[] { "4" }, File.ReadAllLines(Path.Combine(server.Store, "ratings.txt")));
            }
        }

        [Fact]
        public async Task UploadReportReturnsTheIdOfTheStoredReport()
        {
            using (ReportServer server = new ReportServer(OWN.ToString(), OWN.ToString()))
            {
                string report = Path.Combine(server.Store, "upload.txt");
                File.WriteAllText(report, "RAMinator\r\nMemory size\t8GB\r\n");
                Dictionary<string, string> summary = new Dictionary<string, string> { { "RAM", "8GB" }, { "CPU #1", "Test CPU" } };

                string id = await OnlineHandler.UploadReport(report, summary);

                // The id returned names the folder the server stored the upload in, so the stored
                // copy must match the sent file byte for byte.
                Assert.Equal(File.ReadAllText(report), File.ReadAllText(Path.Combine(server.Store, id, "report.txt")));
                // Each summary entry is expected as a "SI_" key, then "=" and the value, in the
                // dictionary's order.
                Assert.Equal(new[] { "SI_RAM=8GB", "SI_CPU #1=Test CPU" }, File.ReadAllLines(Path.Combine(server.Store, id, "fields.txt")));
            }
        }

        /// <summary>
        /// The stand-in report server of stubs/ on a free loopback port, with the program's setting
        /// pointed at it.
        /// </summary>
        private sealed class ReportServer : IDisposable
        {
            private readonly Process process;
            public readonly string Store = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            public ReportServer(string current, string lowest)
            {
                // Port 0 lets the system choose a free port. The listener is stopped again at once
                // so the Python server can bind that port.
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();

                string root = Path.GetDirectoryName(typeof(ReportServer).Assembly.Location);
                // Walks up from the test assembly's folder until one holds stubs/report_server.py.
                // If none does, root becomes null and Path.Combine throws.
                while (!File.Exists(Path.Combine(root, "stubs", "report_server.py")))
                    root = Path.GetDirectoryName(root);

                // Arguments are the script, port, current version, lowest version and store
                // folder, in the order the script reads them.
                process = Process.Start(new ProcessStartInfo("python3", string.Join(" ", Path.Combine(root, "stubs", "report_server.py"), port, current, lowest, Store))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                // The server names its address once it listens.
                Assert.StartsWith("listening", process.StandardOutput.ReadLine());
                // Set only after the server listens, so every OnlineHandler call in the test goes
                // to this server.
                Properties.Settings.Default["ReportServer"] = "http://127.0.0.1:" + port;
            }

            public void Dispose()
            {
                // Killing and waiting first means the server no longer writes into Store when it
                // is deleted.
                process.Kill();
                process.WaitForExit();
                Directory.Delete(Store, true);
            }
        }
    }
}
