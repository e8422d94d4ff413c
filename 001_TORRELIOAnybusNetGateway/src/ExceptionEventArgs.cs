using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides information about an exception.
    /// </summary>
    /// <typeparam name="T">The type of the exception.</typeparam>
    public class ExceptionEventArgs<T> : EventArgs where T : Exception
    {
        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public T Exception { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionEventArgs{T}"/> class.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public ExceptionEventArgs(T exception)
        {
            // Stored as given, with no null check, so handlers must be ready for a null Exception.
            Exception = exception;
        }
    }
}
