using BriviNex.EasyOpc.AlarmsAndEvents;

namespace BriviNex.EasyOpcRaw.AlarmsAndEvents
{
    /// <summary>
    /// Provides access to static members of <see cref="EasyAEClient"/>, implementing the OPC Alarms and Events client in
    /// a static class.
    /// </summary>
    internal class RawEasyAEClientStaticData : EasyAEClientStaticDataBase
    {
        #region Constructors and destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public RawEasyAEClientStaticData()
            : base()
        {
        }

        #endregion
    }
}
