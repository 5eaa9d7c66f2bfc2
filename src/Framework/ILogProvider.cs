/*
 * Defines combinable log format flags, ordered severity levels, and an interface that receives one
 * log entry per call.
 */
using System;

namespace Framework
{
    [Flags]
    public enum LogFormat
    {
        /// <summary>
        /// Raw is zero, meaning no flags set; the other values are separate bits.
        /// </summary>
        Raw = 0, Sender = 1, DateTime = 2, Type = 4
    }

    public enum LogType
    {
        Debug = 0, Info, Warn, Error, Fatal
    }

    public interface ILogProvider
    {
        void Log(LogType type, object sender, string group, string message, string meta, string callStack);
    }
}
