/*
 * Exercises the report upload service against a shared Dash API fixture that records what it
 * receives in a folder per practice. Each test registers a practice through the fixture, writes
 * CSV reports with chosen modification times into a fresh folder, and runs an upload. It then
 * checks which reports were deleted locally and which reached the received folder. The timer test
 * drives the service from saved settings, while the others call FileUploadService directly, and
 * the last test checks that a logged warning arrives remotely.
 */
using DashConnectService;
using DashConnectShared;
using DashConnectShared.Logging;
using System;
using System.IO;
using Xunit;

namespace DashConnect.Tests
{
    /// <summary>
    /// Putting the class in this xUnit collection makes its tests run one at a time with a single
    /// shared fixture instance, which matters because they all write under the same received
    /// folder.
    /// </summary>
    [Collection("Dash API")]
    public class ServiceTests
    {
        private readonly DashApiFixture _dash;

        public ServiceTests(DashApiFixture dash)
        {
            _dash = dash;
        }

        /// <summary>
        /// The content names the file, so a received copy can be matched to its source. The
        /// modification time is set afterwards because uploads pick reports by age.
        /// </summary>
        private static string Report(string folder, string name, DateTime lastWrite)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "report " + name);
            File.SetLastWriteTime(path, lastWrite);
            return path;
        }

        /// <summary>
        /// This is where the fixture places a report it received for the given practice.
        /// </summary>
        private string Sent(string practiceId, string name)
        {
            return Path.Combine(_dash.Received, practiceId, name);
        }

        [Fact]
        public void OnTimer_UploadsTheRecentReportsAndDeletesThem()
        {
            _dash.Connect("bram@example.com", "bram-secret", "p-200");
            string folder = DashApiFixture.NewFolder();
            RegistryManager.SetFolderPath(folder);
            string first = Report(folder, "timer-1.csv", DateTime.Now);
            // At twenty-three hours this report is still inside the one-day window, so both
            // reports are expected to be sent and removed.
            string second = Report(folder, "timer-2.csv", DateTime.Now.AddHours(-23));

            // The timer handler is given no folder here, so it relies on the folder saved through
            // SetFolderPath above.
            new Service().OnTimer(null, null);

            Assert.False(File.Exists(first) || File.Exists(second));
            Assert.Equal("report timer-1.csv", File.ReadAllText(Sent("p-200", "timer-1.csv")));
            Assert.Equal("report timer-2.csv", File.ReadAllText(Sent("p-200", "timer-2.csv")));
        }

        [Fact]
        public void UploadRecentCsvFiles_IsFalseForAMissingFolder()
        {
            string apiKey = _dash.Connect("anna@example.com", "anna-secret", "p-100");
            Assert.False(new FileUploadService("p-100", apiKey, "/no/such/folder").UploadRecentCsvFiles());
        }

        [Fact]
        public void UploadRecentCsvFiles_LeavesAFileOlderThanADayAndDoesNotSendIt()
        {
            string apiKey = _dash.Connect("anna@example.com", "anna-secret", "p-100");
            string folder = DashApiFixture.NewFolder();
            // At twenty-five hours this report falls just outside the one-day window, while
            // recent.csv is inside it.
            string old = Report(folder, "old.csv", DateTime.Now.AddHours(-25));
            string recent = Report(folder, "recent.csv", DateTime.Now);

            Assert.True(new FileUploadService("p-100", apiKey, folder).UploadRecentCsvFiles());
            Assert.True(File.Exists(old));
            Assert.False(File.Exists(recent));
            Assert.False(File.Exists(Sent("p-100", "old.csv")));
            Assert.True(File.Exists(Sent("p-100", "recent.csv")));
        }

        [Fact]
        public void UploadRecentCsvFiles_SkipsTheWholeBatchWhenOneFileIsLocked()
        {
            string apiKey = _dash.Connect("anna@example.com", "anna-secret", "p-100");
            string folder = DashApiFixture.NewFolder();
            string free = Report(folder, "free.csv", DateTime.Now);
            string locked = Report(folder, "locked.csv", DateTime.Now);

            // The file stays open with sharing limited to readers for the whole call. The
            // expectation is that the service returns false and sends neither file, not even
            // free.csv.
            using (new FileStream(locked, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.False(new FileUploadService("p-100", apiKey, folder).UploadRecentCsvFiles());
            }
            Assert.True(File.Exists(free) && File.Exists(locked));
            Assert.False(File.Exists(Sent("p-100", "free.csv")));
        }

        [Fact]
        public void UploadRecentCsvFiles_KeepsEveryFileWhenTheUploadIsRefused()
        {
            _dash.Connect("anna@example.com", "anna-secret", "p-100");
            string folder = DashApiFixture.NewFolder();
            string report = Report(folder, "refused.csv", DateTime.Now);

            // The fixture did not issue this key, so the upload is refused, and the report must
            // stay in place.
            Assert.False(new FileUploadService("p-100", "wrong-key", folder).UploadRecentCsvFiles());
            Assert.True(File.Exists(report));
            Assert.False(File.Exists(Sent("p-100", "refused.csv")));
        }

        [Fact]
        public void RemoteLogger_EntryReachesTheStandInLog()
        {
            string apiKey = _dash.Connect("bram@example.com", "bram-secret", "p-300");
            new RemoteLogger("p-300", apiKey).Warn(LogEventId.ReportFolderNotFound, "folder gone");

            string log = Path.Combine(_dash.Received, "p-300.log");
            // WaitFor repeats the check, so the entry may arrive some time after Warn returns.
            Assert.True(DashApiFixture.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("folder gone")));
        }
    }
}
