/*
 * A logging contract with info, warning and error levels; an error may carry an exception.
 */
using System;

namespace Torritix.Obviria.Logger
{
    /// <summary>
    /// A named logger.
    /// </summary>
    public interface ILog
    {
        void Info(object message);
        void Warn(object message);
        void Error(object message);
        void Error(object message, Exception exception);
    }
}
