/*
 * Gives EasyAEClientStaticDataBase a concrete subclass with a parameterless constructor and no
 * members of its own, so all behavior comes from the base class.
 */
namespace BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal
{
	#region Used Namespaces

	using BriviNex.EasyOpc.AlarmsAndEvents.Internal;
	#endregion  // Used Namespaces

	internal class RawEasyAEClientStaticData : EasyAEClientStaticDataBase
	{
		// ----------------------------------------------------------------------
		//  Constructors

		#region Constructors

		public RawEasyAEClientStaticData()
		{
		}
		#endregion Constructors
	}
}
