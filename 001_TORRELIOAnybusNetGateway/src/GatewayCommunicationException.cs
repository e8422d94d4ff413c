using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// The exception that is thrown when connecting to the gateway failed.
    /// </summary>
    public class GatewayCommunicationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GatewayCommunicationException"/> class.
        /// </summary>
        public GatewayCommunicationException( string message, Exception innerException )
            : base( message, innerException )
        {
        }
    }
}
