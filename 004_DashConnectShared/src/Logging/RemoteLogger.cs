namespace DashConnectShared.Logging {
    /// <summary>
    /// Accepts the practice id and key for remote logging; RemoteLog has an empty body, so all
    /// three levels currently do nothing.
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
        }
    }
}
