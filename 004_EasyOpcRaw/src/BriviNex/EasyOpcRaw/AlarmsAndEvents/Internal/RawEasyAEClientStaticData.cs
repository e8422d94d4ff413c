#pragma warning disable 1591
using BriviNex.EasyOpc.AlarmsAndEvents.Internal;

namespace BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal
{

/// <summary>
/// Static data of the raw OPC Alarms &amp; Events client.
/// </summary>
internal class RawEasyAEClientStaticData : EasyAEClientStaticDataBase
{

/// <summary>
/// Adds no members; this type is used for the cast of the root slot target in the engine property
/// updater.
/// </summary>
public RawEasyAEClientStaticData()
{
}
} // class RawEasyAEClientStaticData
} // namespace
