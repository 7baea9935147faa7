using System;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Interface for Logger
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// log of exception with message
        /// </summary>
        /// <param name="exception">exception</param>
        /// <param name="message">error message</param>
        void Log(Exception exception, string message, LogLevel logLevel=LogLevel.Error);

        /// <summary>
        ///  debugging
        /// </summary>
        /// <param name="message">debug info</param>
        void LogDebug(string message, LogLevel logLevel = LogLevel.Error);
    }
}
