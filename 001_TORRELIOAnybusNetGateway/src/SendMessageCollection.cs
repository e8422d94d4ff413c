using System;
using System.Collections;
using System.Collections.Generic;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Represents a collection of messages that are to be sent.
    /// </summary>
    public class SendMessageCollection
    {
        /// <summary>
        /// Shared sentinel for every send chain. It carries no message itself.
        /// </summary>
        private static SendMessageCollection emptyCollection = new SendMessageCollection();
        private SendMessageCollection previousMessages;
        private ushort messageTypeId;
        private ParameterCollection parameters;

        /// <summary>
        /// Gets an empty collection.
        /// </summary>
        public static SendMessageCollection EmptyCollection
        {
            get { return emptyCollection; }
        }

        /// <summary>
        /// Private so that chains can only start from EmptyCollection.
        /// </summary>
        private SendMessageCollection()
        {
        }

        /// <summary>
        /// Adds the specified message to this collection.
        /// </summary>
        /// <param name="sendMessageTypeId">
        /// The message type identifier.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <returns>
        /// A new collection with the message added.
        /// </returns>
        public SendMessageCollection AddMessage(ushort sendMessageTypeId, ParameterCollection parameters)
        {
            // Returns a new node and leaves this one unchanged. Duplicate ids and null parameters
            // are accepted.
            return new SendMessageCollection { previousMessages = this, messageTypeId = sendMessageTypeId, parameters = parameters };
        }

        /// <summary>
        /// Yields messages oldest first by recursing back to the sentinel. For example,
        /// Empty.Add(1,p).Add(2,q) yields (1,p) and then (2,q).
        /// </summary>
        internal IEnumerable<Tuple<ushort, ParameterCollection>> GetMessages()
        {
            // The empty sentinel, compared by reference, yields nothing.
            if (this != emptyCollection)
            {
                if (previousMessages != null)
                {
                    foreach (var item in previousMessages.GetMessages())
                    {
                        yield return item;
                    }
                }
                yield return Tuple.Create(messageTypeId, parameters);
            }
        }
    }
}
