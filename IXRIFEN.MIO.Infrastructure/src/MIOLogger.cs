using NLog;
using System;
using System.Linq;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Sends application log entries to NLog through the ILogger interface.
    /// </summary>
    public class MIOLogger : ILogger
    {
        /// <summary>
        /// logger
        /// </summary>
        private static NLog.ILogger logger;

        /// <summary>
        /// Initializes a new instance of the MIOLogger class.
        /// </summary>
        public MIOLogger()
        {
            // The logger is static, so each new instance replaces the one shared by all instances.
            logger = NLog.LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Writing logs
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <param name="logLevel"> Trace Debug Info Error Fatal</param>
        public void Log(Exception exception, string message, LogLevel logLevel= LogLevel.Error)
        {                      
            logger.Log(GetLogLevel(logLevel), exception, message);
        }

        /// <summary>
        /// Debugging Log
        /// </summary>
        /// <param name="message">info to be logged.</param>
        public void LogDebug(string message, LogLevel logLevel = LogLevel.Error)
        {
            logger.Log(GetLogLevel(logLevel), message);
        }
        private NLog.LogLevel GetLogLevel(LogLevel logLevel)
        {
            // The level is matched by name; a name NLog does not know returns null, which NLog
            // cannot use as a level.
            return NLog.LogLevel.AllLevels.FirstOrDefault(l => l.Name.Equals(logLevel.ToString()));
        }
    }
}
