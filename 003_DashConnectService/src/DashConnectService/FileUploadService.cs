/*
 * Uploads recent CSV exports from one folder as a single batch and removes them once the batch is
 * accepted. The constructor builds a logger that writes to the Windows event log and to a remote
 * logger, keyed by the same practice ID and API key used for the upload. UploadRecentCsvFiles
 * keeps top-level .csv files written in the last 24 hours and gives up the whole cycle if any of
 * them is locked. It then hands the list to DashRestApi.UploadExactReports and deletes the files
 * only when that call returns true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DashConnectShared.Logging;

namespace DashConnectService
{
    public class FileUploadService
    {
        private readonly string _practiceId;
        private readonly string _apiKey;
        private readonly string _exportFolderPath;
        private ILogger _log;

        private const string ApiBaseUrlTemplate = "https://webhook.reports.example/{0}/v1/exact";

        /// <summary>
        /// Each instance repeats the event source check and builds its own logger. A failure to
        /// create the source is swallowed, so construction continues.
        /// </summary>
        public FileUploadService(string practiceId, string apiKey, string exportFolderPath)
        {
          _practiceId = practiceId;
          _apiKey = apiKey;
          _exportFolderPath = exportFolderPath;

          var eventLog = new EventLog();
          // Initialize the custom EventLog
          try
          {
              if (!EventLog.SourceExists("Dash Connect"))
              {
                  // Requires administrator permissions to create the source and log.
                  // Make sure the service account running this has rights, e.g., by running it as an admin initially.
                  EventLog.CreateEventSource("Dash Connect", "FenvoMex");
              }
          }
          catch (Exception)
          {
              // Ignore if insufficient permissions
          }

          eventLog.Source = "Dash Connect";
          eventLog.Log = "FenvoMex";

          _log = new CompoundLogger(new ILogger[] {
              new EventLogger(eventLog),
              new RemoteLogger(practiceId, apiKey)
          });
        }

        /// <summary>
        /// Returns false when the folder is missing, when no file is recent, when any file is
        /// locked or when the upload fails. It returns true only after the upload and the
        /// deletions. Exceptions from GetFiles or File.Delete reach the caller.
        /// </summary>
        public bool UploadRecentCsvFiles()
        {
            if (!Directory.Exists(_exportFolderPath))
            {
                _log.Warn(LogEventId.ReportFolderNotFound, $"Exact report folder '{_exportFolderPath}' does not exist.");
                return false;
            }

            // Uses local time, matching the local LastWriteTime below. At 10:00, a file written at
            // 10:00 the day before is kept and one written at 09:59 is skipped. A skipped file is
            // never deleted, so it is warned about again on every call.
            var oneDayAgo = DateTime.Now.AddDays(-1);

            var csvFiles = new List<string>();
            string[] allFiles = Directory.GetFiles(_exportFolderPath, "*.csv", SearchOption.TopDirectoryOnly);

            // Filter to only last 24hrs
            foreach (var filePath in allFiles)
            {
                var fileInfo = new FileInfo(filePath);
                if (fileInfo.LastWriteTime >= oneDayAgo)
                {
                    csvFiles.Add(filePath);
                }
                else
                {
                    _log.Warn(LogEventId.ReportFileIgnored, $"Ignoring '{fileInfo.Name}'. Not created in the last 24 hours.");
                }
            }

            if (csvFiles.Count == 0)
            {
                return false;
            }

            // Check if any file is locked; if so, skip upload completely
            foreach (var filePath in csvFiles)
            {
                // One locked file holds back the whole batch. Nothing is deleted, so the same
                // files are tried again on the next call.
                if (IsFileLocked(filePath))
                {
                    _log.Info(LogEventId.FileLocked, "At least one file is locked. Skipping upload cycle.");
                    return false;
                }
            }

            _log.Info(LogEventId.FileUpload, $"Uploading {csvFiles.Count} CSV file(s) in one request.");

            if (UploadFilesAsSingleRequest(csvFiles))
            {
                foreach (var filePath in csvFiles)
                {
                    // Deletion runs only after a successful upload. If one Delete throws, the
                    // files later in the list stay in the folder.
                    File.Delete(filePath);
                }
                return true;
            }

            _log.Error(LogEventId.FileUploadFailed, $"Uploading {csvFiles.Count} CSV file(s) failed.");
            return false;
        }

        /// <summary>
        /// Upload multiple CSV files as one single request to /{practiceId}/v1/exact.
        /// </summary>
        private bool UploadFilesAsSingleRequest(List<string> filePaths)
        {
            return DashConnectShared.DashRestApi.UploadExactReports(_practiceId, _apiKey, filePaths);
        }
        private bool IsFileLocked(string filePath)
        {
            FileStream stream = null;

            try
            {
                // Opening with FileShare.None fails while any other handle is open on the file.
                // Every IOException counts as locked; other exception types are not caught here.
                stream = new FileStream(
                    filePath,
                    FileMode.Open,
                    FileAccess.ReadWrite,
                    FileShare.None);
            }
            catch (IOException)
            {
                return true; // Locked
            }
            finally
            {
                // The probe handle is closed at once so that it does not itself block the upload
                // or the deletion.
                stream?.Close();
            }

            return false; // Not locked
        }
    }
}
