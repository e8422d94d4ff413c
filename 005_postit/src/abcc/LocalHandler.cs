/*
 * Keeps registered ILocal objects and routes each received command to the one whose Id matches the
 * message's destination object id.
 */
namespace postit.abcc {
    using System;
    using System.Collections.Generic;
    using postit.enums;
    using postit.local;
    using postit.message;

    internal class LocalHandler {
        #region fields

        private readonly List<ILocal> localList = new List<ILocal>();

        #endregion

        #region methods

        public Message HandleReceivedCommand(Message message) {
            ILocal local = localList.Find(cand => cand.Id == message.DestinationObjectId);

            // When Find finds no match it returns null, and an UNSUPPORTED_OBJECT error response
            // is returned instead of an exception.
            return local == null
                ? message.NewErrorResponse(ErrorCode.UNSUPPORTED_OBJECT)
                : local.HandleReceivedCommand(message);
        }

        public void Register(ILocal local) {
            // Duplicate Ids are rejected, so a lookup finds at most one match.
            bool localExists = localList.Exists(cand => cand.Id == local.Id);

            if (localExists) {
                throw new InvalidOperationException("This object has already been registered");
            }

            localList.Add(local);
        }

        #endregion
    }
}
