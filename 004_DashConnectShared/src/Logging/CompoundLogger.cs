/*
 * Fans each log call out to every logger it was built with, in array order. An exception from one
 * logger stops the rest and reaches the caller.
 */
namespace DashConnectShared.Logging {
    public class CompoundLogger : ILogger {
        private ILogger[] _loggers;

        /// <summary>
        /// With no arguments, logging does nothing. A null array makes every call throw.
        /// </summary>
        public CompoundLogger(params ILogger[] loggers) {
            this._loggers = loggers;
        }

        public void Info(LogEventId eventId, string message) {
            foreach (var logger in this._loggers) {
                logger.Info(eventId, message);
            }
        }

        public void Warn(LogEventId eventId, string message)
        {
            foreach (var logger in this._loggers) {
                logger.Warn(eventId, message);
            }
        }

        public void Error(LogEventId eventId, string message)
        {
            foreach (var logger in this._loggers) {
                logger.Error(eventId, message);
            }
        }
    }
}
