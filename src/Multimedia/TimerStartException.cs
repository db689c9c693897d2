using System;

namespace Multimedia
{
    /// <summary>
    /// The exception that is thrown when a timer fails to start.
    /// </summary>
    public class TimerStartException : ApplicationException
    {
        /// <summary>
        /// Carries the message describing why the timer could not start.
        /// </summary>
        public TimerStartException(string message) : base(message)
        {
        }
    }
}
