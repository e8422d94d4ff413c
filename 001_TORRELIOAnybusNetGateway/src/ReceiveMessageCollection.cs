using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Represents a collection of messages that are contained in a message channel.
    /// </summary>
    public class ReceiveMessageCollection
    {
        /// <summary>
        /// Shared sentinel that starts every chain. It holds no message.
        /// </summary>
        private static ReceiveMessageCollection emptyCollection = new ReceiveMessageCollection();
        private ReceiveMessageCollection previousMessages;
        private ushort messageTypeId;
        private ParameterCollection parameters;
        private EventHandler<MessageReceivedEventArgs> messageReceivedEventHandler;

        /// <summary>
        /// Gets an empty collection.
        /// </summary>
        public static ReceiveMessageCollection EmptyCollection
        {
            get { return emptyCollection; }
        }

        /// <summary>
        /// Private so that chains can only start from EmptyCollection.
        /// </summary>
        private ReceiveMessageCollection()
        {
        }

        /// <summary>
        /// Adds the specified message.
        /// </summary>
        /// <param name="receiveMessageTypeId">
        /// The message type identifier.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="messageReceivedEventHandler">
        /// The message received event handler.
        /// </param>
        /// <returns>
        /// A new collection with the message added.
        /// </returns>
        public ReceiveMessageCollection AddMessage(ushort receiveMessageTypeId, ParameterCollection parameters, EventHandler<MessageReceivedEventArgs> messageReceivedEventHandler = null)
        {
            // We cannot create an immutable list without subclassing List<Tuple<ushort, int, EventHandler<MessageReceivedEventArgs>>>,
            // and we do not want to expose this implementation, so we create a new collection instead.
            return new ReceiveMessageCollection { previousMessages = this, messageTypeId = receiveMessageTypeId, parameters = parameters, messageReceivedEventHandler = messageReceivedEventHandler };
        }

        /// <summary>
        /// Yields messages in the order they were added. The same type id may appear more than
        /// once, because AddMessage does not check for duplicates.
        /// </summary>
        internal IEnumerable<Tuple<ushort, ParameterCollection, EventHandler<MessageReceivedEventArgs>>> GetMessages()
        {
            // The sentinel is found by reference and yields nothing.
            if (this != emptyCollection)
            {
                if (previousMessages != null)
                {
                    foreach (var item in previousMessages.GetMessages())
                    {
                        yield return item;
                    }
                }
                // The handler may be null when none was given to AddMessage, and parameters are
                // not null-checked either.
                yield return Tuple.Create(messageTypeId, parameters, messageReceivedEventHandler);
            }
        }
    }
}
