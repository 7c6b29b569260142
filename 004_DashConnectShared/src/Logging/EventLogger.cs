/*
 * Writes log entries to a Windows EventLog, mapping the three levels to entry types.
 */
using System;
using System.Diagnostics;

namespace DashConnectShared.Logging {
    public class EventLogger : ILogger {
        private EventLog _eventLog;

        public EventLogger(EventLog eventLog) {
            this._eventLog = eventLog;
        }

        public void Info(LogEventId eventId, string message) {
            EventLog(eventId, message, EventLogEntryType.Information);
        }

        public void Warn(LogEventId eventId, string message) {
            EventLog(eventId, message, EventLogEntryType.Warning);
        }

        public void Error(LogEventId eventId, string message) {
            EventLog(eventId, message, EventLogEntryType.Error);
        }

        private void EventLog(LogEventId logEventId, string message, EventLogEntryType entryType) {
            // The LogEventId number becomes the event ID. Any write failure is swallowed, so
            // logging never throws.
            try {
                _eventLog.WriteEntry(message, entryType, (int)logEventId);
            }
            catch (Exception) {                
            }
        }
    }
}
