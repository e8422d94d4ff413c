namespace NormeTra.UaBase
{
    /// <summary>
    /// Diagnostics data of a PubSub WriterGroup.
    /// </summary>
    public class WriterGroupDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// The number of NetworkMessages that have been sent.
        /// </summary>
        public uint SentNetworkMessagesCounter { get; set; }

        /// <summary>
        /// An incrementing counter for the number of failed sends.
        /// </summary>
        public uint FailedTransmissionsCounter { get; set; }

        /// <summary>
        /// An incrementing counter for the number of encryption errors.
        /// </summary>
        public uint EncryptionErrorsCounter { get; set; }

        /// <summary>
        /// The current TokenId for periodic key updates. Null if not encrypted.
        /// </summary>
        public uint? SecurityTokenId { get; set; }

        /// <summary>
        /// The time left until the KeyExchange method is called to get new keys. Null if not encrypted.
        /// </summary>
        public double? TimeToNextTokenId { get; set; }
    }
}
