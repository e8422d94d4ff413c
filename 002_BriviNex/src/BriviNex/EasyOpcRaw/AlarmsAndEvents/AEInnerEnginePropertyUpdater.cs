/*
 * Wraps a native inner-engine pointer, rejected when null at construction, and passes each change
 * notification that reaches StaticStorageOnChanged to the native engine through Module1. The
 * handler has the EventHandler shape, so it can be attached directly to a change event.
 */
namespace BriviNex.EasyOpcRaw.AlarmsAndEvents
{
	using System;

	internal class AEInnerEnginePropertyUpdater
	{
		// ----------------------------------------------------------------------
		//  Data

		#region Data
		private unsafe CAEInnerEngine* m_pInnerEngine;
		#endregion Data

		// ----------------------------------------------------------------------
		//  Constructors

		#region Constructors

		public unsafe AEInnerEnginePropertyUpdater(
			 CAEInnerEngine* pInnerEngine)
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
			Module1.AEInnerEngineOnChangePropertyRaw(m_pInnerEngine);
			// Keeps this object reachable until the native call has returned.
			GC.KeepAlive(this);
		}
		#endregion Methods
	}
}
