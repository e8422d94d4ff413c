using System;
using System.Collections.Generic;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides information about an unexpected received message.
    /// </summary>
    public class UnexpectedMessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether the message was processed by an event handler,
        /// or by the gateway itself.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Gets the message content identifier.
        /// </summary>
        /// <value>
        /// The message identifier.
        /// </value>
        public ushort MessageContentId { get; private set; }

        /// <summary>
        /// Gets the message content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public IList<byte> Content { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnexpectedMessageReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="messageTypeId">
        /// The message type identifier.
        /// </param>
        /// <param name="content">
        /// The content.
        /// </param>
        public UnexpectedMessageReceivedEventArgs(ushort messageTypeId, IList<byte> content)
        {
            // The message type id is stored as MessageContentId. Nothing is checked, so the
            // content may be null or empty.
            MessageContentId = messageTypeId;
            // The byte list is kept by reference, so a handler sees exactly the buffer it was
            // given and any changes earlier handlers made to it.
            Content = content;
        }
    }
}
