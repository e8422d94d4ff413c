/*
 * Wraps a native data-access inner-engine pointer, rejected when null at construction, and passes
 * each change notification that reaches StaticStorageOnChanged to the engine's static-storage
 * change routine in Module1. The handler has the EventHandler shape, so it can be attached
 * directly to a change event.
 */
namespace BriviNex.EasyOpcRaw.DataAccess
{
	using System;

	internal class DAInnerEnginePropertyUpdater
	{
		// ----------------------------------------------------------------------
		//  Data

		#region Data
		private unsafe CDAInnerEngine* m_pInnerEngine;
		#endregion Data

		// ----------------------------------------------------------------------
		//  Constructors

		#region Constructors

		public unsafe DAInnerEnginePropertyUpdater(
			 CDAInnerEngine* pInnerEngine)
		{
			if (pInnerEngine == null)
			{
				Module1.AfxThrowInvalidArgException();
			}
			m_pInnerEngine = pInnerEngine;
		}
		#endregion Constructors

		// ----------------------------------------------------------------------
		//  Methods

		#region Methods

		public unsafe void StaticStorageOnChanged(object sender, EventArgs eventArgs)
		{
			if (m_pInnerEngine == null)
			{
				Module1.AfxThrowInvalidArgException();
			}
			Module1.DAInnerEngineOnChangeStaticStorageRaw(m_pInnerEngine);
			// Keeps this object reachable until the native call has returned.
			GC.KeepAlive(this);
		}
		#endregion Methods
	}
}
