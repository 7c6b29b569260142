using System.Threading.Tasks;

namespace DashConnectShared.Logging {
    /// <summary>
    /// Sends every entry, whatever its level, to the Dash log endpoint with the practice id and
    /// key; fire-and-forget, as MultiLogger.RemoteLog.
    /// </summary>
    public class RemoteLogger : ILogger {
        private string _practiceId;
        private string _apiKey;

        public RemoteLogger(string practiceId, string apiKey) {
            this._practiceId = practiceId;
            this._apiKey = apiKey;
        }

        public void Info(LogEventId eventId, string message) {
            RemoteLog(eventId, message);
        }

        public void Warn(LogEventId eventId, string message) {
            RemoteLog(eventId, message);
        }

        public void Error(LogEventId eventId, string message) {
            RemoteLog(eventId, message);
        }

        private void RemoteLog(LogEventId eventId, string message) {
            try {
                Task.Run(() => {
                    return DashRestApi.RemoteLog(_practiceId, _apiKey, message);
                });
            } catch {}
        }
    }
}
