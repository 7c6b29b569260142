/*
 * Event IDs are grouped by hundreds: 1xx information, 2xx warnings, 3xx errors. EventLogger writes
 * these numbers as Windows event IDs, and ILogger is the common interface its logger classes
 * implement.
 */
namespace DashConnectShared.Logging {
    public enum LogEventId {
        //Information
        ServiceStarting = 100,
        ServiceStarted = 101,
        ServiceStopping = 102,
        ServiceStopped = 103,
        RegistryLookup = 104,
        FileUpload = 105,
        FileLocked = 106,

        //Warning
        ReportFolderNotFound = 201, 
        ReportFileIgnored = 202,

        //Exception
        RegistryLookupFailed = 301,
        FileUploadFailed = 302
    }

    public interface ILogger {
        void Info(LogEventId eventId, string message);
        void Warn(LogEventId eventId, string message);
        void Error(LogEventId eventId, string message);
    }
}
