/*
 * Hosts the upload job as a Windows service. On start it reads the practice ID, API key and export
 * folder from the registry, reports start states to the service control manager through
 * SetServiceStatus, and starts a five-minute timer. Each tick rereads the registry and runs a
 * fresh FileUploadService with the current values. The configuration fields and the static logger
 * are shared by start, ticks and stop. A successful registry read replaces the logger with one
 * that also logs remotely.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Timers;
using DashConnectService;
using DashConnectShared;
using DashConnectShared.Logging;
using System.Diagnostics;

namespace DashConnectService
{
    /// <summary>
    /// Values match the Win32 service state codes that SetServiceStatus expects in dwCurrentState.
    /// </summary>
    public enum ServiceState
    {
        SERVICE_STOPPED = 0x00000001,
        SERVICE_START_PENDING = 0x00000002,
        SERVICE_STOP_PENDING = 0x00000003,
        SERVICE_RUNNING = 0x00000004,
        SERVICE_CONTINUE_PENDING = 0x00000005,
        SERVICE_PAUSE_PENDING = 0x00000006,
        SERVICE_PAUSED = 0x00000007,
    }

    /// <summary>
    /// Sequential layout keeps the fields in declared order, so the struct marshals as the native
    /// SERVICE_STATUS.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ServiceStatus
    {
        public int dwServiceType;
        public ServiceState dwCurrentState;
        public int dwControlsAccepted;
        public int dwWin32ExitCode;
        public int dwServiceSpecificExitCode;
        public int dwCheckPoint;
        public int dwWaitHint;
    };

    public class Service : ServiceBase
    {
        private Timer _timer;
        private const double FiveMinutesInMilliseconds = 300_000;
        private string _practiceID;
        private string _apiKey;
        private string _maskedApiKey;
        private string _exactReportFolderPath;
        /// <summary>
        /// Static, so one logger is shared by every Service instance. It is replaced on each
        /// successful registry read.
        /// </summary>
        private static ILogger _log;
        private System.ComponentModel.IContainer components;
        private System.Diagnostics.EventLog eventLog;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);

        public Service()
        {
            InitializeComponent();

            eventLog = new System.Diagnostics.EventLog();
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

            // Starts with only the event log, because the remote logger needs the practice ID and
            // key, which are read later in OnStart.
            _log = new CompoundLogger(new ILogger[] {
                new EventLogger(eventLog)
            });
        }

        protected override void OnStart(string[] args)
        {
            _log.Info(LogEventId.ServiceStarting, "Windows Service Starting");

            ServiceStatus serviceStatus = new ServiceStatus
            {
                dwCurrentState = ServiceState.SERVICE_START_PENDING,
                dwWaitHint = 100000
            };
            // The wait hint is in milliseconds, so the control manager allows 100 seconds before
            // it expects the next status report.
            SetServiceStatus(ServiceHandle, ref serviceStatus);

            // Passing false only picks the initial-load error text. On failure the fields stay
            // null, the timer still starts, and each tick retries the read.
            LoadOrUpdateRegistryConfiguration(false);

            // Elapsed runs on a thread-pool thread and keeps firing every interval regardless of
            // whether the previous tick finished. OnTimer is synchronized, so a tick slower than
            // five minutes makes the next one wait instead of overlapping it.
            _timer = new Timer
            {
                Interval = FiveMinutesInMilliseconds // set to 5 minutes (300,000 ms)
            };

            _timer.Elapsed += new ElapsedEventHandler(OnTimer);
            // AutoReset keeps its default of true, so the first tick comes five minutes after
            // start and then every five minutes after that.
            _timer.Start();

            serviceStatus.dwCurrentState = ServiceState.SERVICE_RUNNING;
            SetServiceStatus(ServiceHandle, ref serviceStatus);

            _log.Info(LogEventId.ServiceStarted, "Windows Service Started");
        }

        protected override void OnStop()
        {
            _log.Info(LogEventId.ServiceStopping, "Windows Service Stopping");

            ServiceStatus serviceStatus = new ServiceStatus
            {
                dwCurrentState = ServiceState.SERVICE_STOP_PENDING,
                dwWaitHint = 100000
            };
            SetServiceStatus(ServiceHandle, ref serviceStatus);

            // The null check covers a stop that arrives before OnStart created the timer.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }

            serviceStatus.dwCurrentState = ServiceState.SERVICE_STOPPED;
            SetServiceStatus(ServiceHandle, ref serviceStatus);

            _log.Info(LogEventId.ServiceStopped, "Windows Service Stopped");
        }
        /// <summary>
        /// useFallback changes only the error message. Fields are assigned in order, so if
        /// GetExactReportFolderPath throws, the practice ID, key and masked key already hold new
        /// values while the folder path and logger keep the old ones.
        /// </summary>
        private void LoadOrUpdateRegistryConfiguration(bool useFallback)
        {
            try
            {
                _practiceID = RegistryManager.GetPracticeID();
                _apiKey = RegistryManager.GetAPIKey();
                _maskedApiKey = RegistryManager.MaskApiKey(_apiKey);
                _exactReportFolderPath = RegistryManager.GetExactReportFolderPath();
                _log = new CompoundLogger(new ILogger[] {
                  new EventLogger(eventLog),
                  new RemoteLogger(_practiceID, _apiKey)
                });
                // The API key appears in the log only in masked form.
                _log.Info(LogEventId.RegistryLookup, $"Registry Lookup - PracticeID=\"{_practiceID}\", APIKey=\"{_maskedApiKey}\", ExportFolder=\"{_exactReportFolderPath}\"");
            }
            catch (Exception ex)
            {
                if (useFallback) {
                    _log.Error(LogEventId.RegistryLookupFailed, $"Registry Lookup - Failed to read from registry. Continuing with old values. Error: {ex.Message}");
                } else {
                    _log.Error(LogEventId.RegistryLookupFailed, $"Initial registry load failed: {ex.Message}");
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void OnTimer(object sender, ElapsedEventArgs args)
        {
            // A failed reread keeps the previous values, so the upload below still runs with them.
            LoadOrUpdateRegistryConfiguration(true);

            try {
              // A new FileUploadService is built on each tick, with its own logger. If the folder
              // path was never loaded it is null, so Directory.Exists returns false and the cycle
              // ends with a warning.
              var uploadService = new FileUploadService(_practiceID, _apiKey, _exactReportFolderPath);
              if (uploadService.UploadRecentCsvFiles()) {
                _log.Info(LogEventId.FileUpload, "File(s) Uploaded Successfully");
              }
            }
            catch (Exception ex)
            {
                // Catching here means upload errors, such as a failing File.Delete, are logged
                // instead of escaping the tick, and the timer keeps firing.
                _log.Error(LogEventId.FileUploadFailed, $"Error during file upload process: {ex.Message}");
            }
        }

        private void eventLog_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.eventLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
            this.eventLog.EntryWritten += new System.Diagnostics.EntryWrittenEventHandler(this.eventLog_EntryWritten);
            this.ServiceName = "Service1";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();
        }
    }
  }
