#pragma warning disable 1591
using BriviNex.EasyOpc.DataAccess.Internal;

namespace BriviNex.EasyOpcRaw.DataAccess.Internal
{

/// <summary>
/// Static data of the raw OPC Data Access client.
/// </summary>
internal class RawEasyDAClientStaticData : EasyDAClientStaticDataBase
{

/// <summary>
/// Adds nothing to the base; exists so the root slot target can be cast to this type.
/// </summary>
public RawEasyDAClientStaticData()
{
}
} // class RawEasyDAClientStaticData
} // namespace
