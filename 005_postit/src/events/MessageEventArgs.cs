using System;
using JetBrains.Annotations;
using postit.message;

namespace postit.events
{
    /// <summary>
    /// Wraps one received message for event handlers. The constructor does not check for null, even
    /// though the property is marked NotNull.
    /// </summary>
    internal class MessageEventArgs : EventArgs
    {
        private readonly Message message;

        public MessageEventArgs(Message message)
        {
            this.message = message;
        }

        /// <summary>
        ///    The received <see cref="Message" />.
        /// </summary>
        [NotNull]
        public Message Message
        {
            get
            {
                return message;
            }
        } // Message Message { get; }
    } // class MessageEventArgs
} // namespace postit.events
