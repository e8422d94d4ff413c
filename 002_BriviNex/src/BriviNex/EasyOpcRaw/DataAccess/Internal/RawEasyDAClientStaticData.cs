/*
 * Declares an empty concrete subclass of EasyDAClientStaticDataBase that adds no state or behavior
 * of its own.
 */
using System.Runtime.CompilerServices;
using BriviNex.EasyOpc.DataAccess.Internal;

namespace BriviNex.EasyOpcRaw.DataAccess.Internal
{
	internal class RawEasyDAClientStaticData : EasyDAClientStaticDataBase
	{

		public RawEasyDAClientStaticData()
		{
		}
	}

}
