/*
 * Checks shared library pieces that need no live upload: a round trip of the registry settings,
 * API key masking, login input validation and fan-out logging. Several recording loggers write
 * into one shared list, so the test can assert the order of entries across loggers.
 */
using DashConnectShared;
using DashConnectShared.Logging;
using System.Collections.Generic;
using Xunit;

namespace DashConnect.Tests
{
    public class SharedLibraryTests
    {
        /// <summary>
        /// Prefixes each entry with its own name and level, so one list shows which logger saw
        /// which call and in what order.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            private readonly string _name;
            private readonly List<string> _entries;

            public RecordingLogger(string name, List<string> entries)
            {
                _name = name;
                _entries = entries;
            }

            public void Info(LogEventId eventId, string message) { _entries.Add($"{_name} info {eventId} {message}"); }
            public void Warn(LogEventId eventId, string message) { _entries.Add($"{_name} warn {eventId} {message}"); }
            public void Error(LogEventId eventId, string message) { _entries.Add($"{_name} error {eventId} {message}"); }
        }

        [Fact]
        public void RegistryManager_StoresAndReadsBackTheSettings()
        {
            RegistryManager.SetPracticeID("p-42");
            RegistryManager.SetPracticeName("Test Practice");
            RegistryManager.SetAPIKey("key-42");
            RegistryManager.SetFolderPath("/tmp/reports-42");

            DashConfiguration config = RegistryManager.GetDashConfiguration();
            Assert.Equal("p-42", config.PracticeId);
            Assert.Equal("Test Practice", config.PracticeName);
            Assert.Equal("key-42", config.ApiKey);
            Assert.Equal("/tmp/reports-42", RegistryManager.GetExactReportFolderPath());
            // A value that was never written reads back as an empty string.
            Assert.Equal("", RegistryManager.GetRegistryString("NeverSetValue"));
        }

        [Fact]
        public void MaskApiKey_KeepsFourCharactersAtEachEndOfALongKeyAndHidesAShortOne()
        {
            // The twelve-character key keeps its first and last four characters but gets 24
            // asterisks between them, 32 characters in all. The masked width therefore does not
            // follow the key's length.
            Assert.Equal("abcd" + new string('*', 24) + "wxyz", RegistryManager.MaskApiKey("abcd1234wxyz"));
            // At eight characters nothing is kept, and every character becomes an asterisk.
            Assert.Equal("********", RegistryManager.MaskApiKey("12345678"));
        }

        [Fact]
        public void AreEmailAndPasswordValid_NeedsAnEmailAndANonBlankPassword()
        {
            Assert.True(DashService.AreEmailAndPasswordValid("anna@example.com", "secret"));
            // A domain without a dot is rejected here, as is a password made only of spaces on the
            // next line.
            Assert.False(DashService.AreEmailAndPasswordValid("anna@example", "secret"));
            Assert.False(DashService.AreEmailAndPasswordValid("anna@example.com", "   "));
        }

        [Fact]
        public void CompoundLogger_HandsEachEntryToEveryLoggerInOrder()
        {
            var entries = new List<string>();
            var logger = new CompoundLogger(new RecordingLogger("first", entries), new RecordingLogger("second", entries));

            logger.Info(LogEventId.FileUpload, "a");
            logger.Error(LogEventId.FileUploadFailed, "b");

            // Each call reaches the first logger and then the second before the next call is
            // handled.
            Assert.Equal(new[] {
                "first info FileUpload a", "second info FileUpload a",
                "first error FileUploadFailed b", "second error FileUploadFailed b"
            }, entries);
        }
    }
}
