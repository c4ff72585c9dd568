// Stand-in for the part of the LibLog source package that this project does not hold (LibLog is
// not served by NuGet): LogLevel, LogProvider.GetCurrentClassLogger and the ILog extensions that
// QueueItemService calls. Each message goes to the console with its level, logger name and
// exception.
using System;
using System.Diagnostics;

namespace PriraTor.Server.DocumentQueues.Logging
{
    /// <summary>
    /// The level of a log message.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    /// <summary>
    /// Hands out loggers named after the class that asks for them.
    /// </summary>
    internal static class LogProvider
    {
        /// <summary>
        /// Gets a logger named after the class whose code calls this.
        /// </summary>
        public static ILog GetCurrentClassLogger()
        {
            var caller = new StackFrame(1, false).GetMethod().DeclaringType;
            return new ConsoleLog(caller.FullName);
        }

        private class ConsoleLog : ILog
        {
            private readonly string _name;

            public ConsoleLog(string name)
            {
                _name = name;
            }

            public bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                if (messageFunc != null)
                {
                    Console.WriteLine($"{DateTimeOffset.Now:O} [{logLevel}] {_name}: {messageFunc()}{(exception == null ? "" : Environment.NewLine + exception)}");
                }

                return true;
            }
        }
    }

    /// <summary>
    /// The ILog calls made by this project's code.
    /// </summary>
    internal static class LogExtensions
    {
        public static void Trace(this ILog logger, string message)
        {
            logger.Log(LogLevel.Trace, () => message);
        }

        public static void Info(this ILog logger, string message)
        {
            logger.Log(LogLevel.Info, () => message);
        }

        public static void TraceException(this ILog logger, string message, Exception exception)
        {
            logger.Log(LogLevel.Trace, () => message, exception);
        }

        public static void ErrorException(this ILog logger, string message, Exception exception)
        {
            logger.Log(LogLevel.Error, () => message, exception);
        }
    }
}
