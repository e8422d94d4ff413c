using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// The exception that is thrown when the PLC did not answer on the fieldbus in time.
    /// </summary>
    public class FieldbusTimeoutException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldbusTimeoutException"/> class.
        /// </summary>
        public FieldbusTimeoutException( string message )
            : base( message )
        {
        }
    }
}
