/*
 * Event data holding a received byte buffer, the instance id it belongs to and its byte order, all
 * fixed at construction.
 */
namespace postit.abcc {
    using System;
    using System.Collections.Generic;

    public class AdiDataReceivedEventArgs : EventArgs {
        #region properties

        /// <summary>
        /// The only settable property, so a subscriber can flag that it dealt with the data.
        /// </summary>
        public bool Handled { get; set; }

        public ushort InstanceId { get; private set; }

        public IReadOnlyList<byte> ReceivedDataBuffer { get; private set; }

        public bool IsBigEndian { get; private set; }

        #endregion

        #region construction

        public AdiDataReceivedEventArgs(ushort instanceId, IReadOnlyList<byte> receivedDataBuffer, bool isBigEndian) {
            InstanceId = instanceId;
            ReceivedDataBuffer = receivedDataBuffer;
            IsBigEndian = isBigEndian;
        }

        #endregion
    }
}
