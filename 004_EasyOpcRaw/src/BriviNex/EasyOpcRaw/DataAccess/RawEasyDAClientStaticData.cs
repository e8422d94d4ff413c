using BriviNex.EasyOpc.DataAccess;

namespace BriviNex.EasyOpcRaw.DataAccess
{
    /// <summary>
    /// Provides access to static members of <see cref="EasyDAClient"/>, implementing the OPC Data Access client in
    /// a static class.
    /// </summary>
    internal class RawEasyDAClientStaticData : EasyDAClientStaticDataBase
    {
        #region Constructors and destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public RawEasyDAClientStaticData()
            : base()
        {
        }

        #endregion
    }
}
