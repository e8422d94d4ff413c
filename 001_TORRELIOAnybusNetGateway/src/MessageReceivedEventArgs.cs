using System;
using System.Collections.Generic;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides information about a received message.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the message type identifier.
        /// </summary>
        /// <value>
        /// The message identifier.
        /// </value>
        public ushort MessageTypeId { get; private set; }

        /// <summary>
        /// Gets the message values.
        /// </summary>
        /// <value>
        /// The values.
        /// </value>
        public IList<Object> Values { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="messageTypeId">The message type identifier.</param>
        /// <param name="values">The message values.</param>
        public MessageReceivedEventArgs(ushort messageTypeId, IList<Object> values)
        {
            // The id and values are stored as given, with no check that the values match the
            // parameters registered for this id.
            MessageTypeId = messageTypeId;
            // The list is kept by reference, so changes a handler makes to it can be seen by later
            // handlers of the same event.
            Values = values;
        }
    }
}
