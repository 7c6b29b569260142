/*
 * Sends each message to the Windows event log with a level, and in the background to
 * DashRestApi.RemoteLog without the level. The practice ID and API key come from the setters and
 * are read when each task runs.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace DashConnectShared
{
    public class MultiLogger
    {
        private readonly EventLog _eventLog;
        private string _apiKey;
        private string _practiceId;

        public MultiLogger(EventLog eventLog)
        {
            _eventLog = eventLog;
        }

        public void setApiKey(string apiKey)
        {
            this._apiKey = apiKey;
        }

        public void setPracticeId(string practiceId)
        {
            this._practiceId = practiceId;
        }

        public void Info(string message)
        {
            EventLog(message, EventLogEntryType.Information);
            RemoteLog(message);
        }

        public void Warn(string message)
        {
            EventLog(message, EventLogEntryType.Warning);
            RemoteLog(message);
        }

        public void Error(string message)
        {
            EventLog(message, EventLogEntryType.Error);
            RemoteLog(message);
        }

        private void EventLog(string message, EventLogEntryType entryType)
        {
            _eventLog.WriteEntry(message, entryType);
        }

        private void RemoteLog(string message)
        {
            // The catch covers only scheduling the task. The task is not awaited, so failures
            // inside RemoteLog are not caught here.
            try {
                Task.Run(() => {
                    return DashRestApi.RemoteLog(_practiceId, _apiKey, message);
                });
            } catch {}
        }
    }
}
