/*
 * Event data asking for bytes for an instance id, carrying the outgoing buffer and a byte order
 * flag.
 */
namespace postit.abcc {
    using System;
    using System.Collections.Generic;

    public class AdiDataRequestedEventArgs : EventArgs {
        #region properties

        public bool Handled { get; set; }

        public ushort InstanceId { get; private set; }

        /// <summary>
        /// Typed as IList rather than read-only, so a subscriber can write the bytes into this
        /// list.
        /// </summary>
        public IList<byte> SendDataBuffer { get; private set; }

        public bool IsBigEndian { get; private set; }

        #endregion

        #region construction

        public AdiDataRequestedEventArgs(ushort instanceId, IList<byte> sendDataBuffer, bool isBigEndian) {
            InstanceId = instanceId;
            SendDataBuffer = sendDataBuffer;
            IsBigEndian = isBigEndian;
        }

        #endregion
    }
}
