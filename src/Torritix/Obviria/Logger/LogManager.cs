/*
 * Builds a new logger on each call, named by the type's full name. Each logger writes one Trace
 * line of the level, that name and the message, so the output goes to whatever Trace listeners are
 * registered.
 */
using System;
using System.Diagnostics;

namespace Torritix.Obviria.Logger
{
    /// <summary>
    /// Hands out loggers that write the level, the logger's name and the message through Trace.
    /// </summary>
    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            return new TraceLog(type.FullName);
        }

        private class TraceLog : ILog
        {
            private readonly string _name;

            public TraceLog(string name)
            {
                _name = name;
            }

            public void Info(object message) => Write("INFO", message);
            public void Warn(object message) => Write("WARN", message);
            public void Error(object message) => Write("ERROR", message);
            /// <summary>
            /// The exception's text follows the message on a new line, for example "ERROR A.B:
            /// failed" and then the exception's type, text and stack.
            /// </summary>
            public void Error(object message, Exception exception) => Write("ERROR", message + Environment.NewLine + exception);

            private void Write(string level, object message)
            {
                Trace.WriteLine($"{level} {_name}: {message}");
            }
        }
    }
}
