namespace TORRELIO.AnybusNetGateway.Properties
{
    /// <summary>
    /// The gateway library's settings.
    /// </summary>
    internal sealed class Settings
    {
        private static readonly Settings defaultInstance = new Settings();

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Gets the time after which an acknowledged heartbeat or alive counter is logged as late:
        /// half of the default heartbeat interval and alive acknowledgment timeout.
        /// </summary>
        public int LateResponseWarningThresholdMilliseconds
        {
            get { return 5000; }
        }
    }
}
