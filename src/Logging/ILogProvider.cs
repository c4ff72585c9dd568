using System;

namespace PriraTor.Server.DocumentQueues.Logging
{
    /// <summary>
    /// A single logging call. The message is passed as a function so it is built only when needed.
    /// </summary>
    internal interface ILog
    {
        /// <summary>
        /// Log a message to the log store.
        /// </summary>
        /// <returns>true if the message was logged. Otherwise false.</returns>
        bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    /// <summary>
    /// Represents a way to get a <see cref="ILog"/>
    /// </summary>
    public interface ILogProvider
    {
        /// <summary>
        /// Gets the specified named logger.
        /// </summary>
        /// <param name="name">Name of the logger.</param>
        /// <returns>The logger reference</returns>
        Logger GetLogger(string name);

        /// <summary>
        /// Opens a nested diagnostics context.
        /// </summary>
        /// <param name="message">The message to add to the diagnostics context.</param>
        /// <returns>A disposable that when disposed removes the message from the context.</returns>
        IDisposable OpenNestedContext(string message);

        /// <summary>
        /// Opens a mapped diagnostics context.
        /// </summary>
        /// <param name="key">A key.</param>
        /// <param name="value">A value.</param>
        /// <returns>A disposable that when disposed removes the map from the context.</returns>
        IDisposable OpenMappedContext(string key, object value, bool destructure = false);
    }

    /// <summary>
    /// The log message signature, which represents a method that handles logging
    /// </summary>
    public delegate bool Logger(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
}
