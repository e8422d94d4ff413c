using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// The exception that is thrown when communicating with the gateway (the fieldbus side) failed.
    /// </summary>
    public class FieldbusCommunicationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldbusCommunicationException"/> class.
        /// </summary>
        public FieldbusCommunicationException( string message, Exception innerException )
            : base( message, innerException )
        {
        }
    }
}
