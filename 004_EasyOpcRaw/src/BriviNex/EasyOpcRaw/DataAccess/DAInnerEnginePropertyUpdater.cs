/*
 * Same bridge for a native Data Access inner engine: managed change notifications reach it through
 * the raw pointer that the constructor checks for null and stores. Shared parameters come from the
 * client static data, which is found through a GC root slot at a fixed offset in the engine, and
 * are handed to NativeModule.ApplySharedParameters, while static-storage changes go straight to
 * NativeModule.OnStaticStorageChanged.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using BriviNex.EasyOpcRaw.DataAccess.Internal;

namespace BriviNex.EasyOpcRaw.DataAccess
{

internal class DAInnerEnginePropertyUpdater
{
/// <summary>
/// Byte offset of the static data root slot inside the native engine; it belongs to that engine's
/// layout, not to the Alarms and Events one.
/// </summary>
private const int StaticDataRootOffset = 948;

private unsafe CDAInnerEngine* m_pInnerEngine;

/// <summary>
/// Constructor. Creates an instance configured with an underlying master inner engine.
/// </summary>
/// <param name="pInnerEngine">
/// Pointer that represents an underlying master inner engine.
/// </param>
public unsafe DAInnerEnginePropertyUpdater(CDAInnerEngine* pInnerEngine)
{
    if (pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    m_pInnerEngine = pInnerEngine;
}

public unsafe void AdaptableParametersOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
{
    CDAInnerEngine* pInnerEngine = m_pInnerEngine;
    if (pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    _ = GetStaticData(pInnerEngine).AdaptableParameters;
    if (m_pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    GC.KeepAlive(this);
}

public unsafe void SharedParametersOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
{
    CDAInnerEngine* pInnerEngine = m_pInnerEngine;
    if (pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    object sharedParameters = GetStaticData(pInnerEngine).SharedParameters;
    NativeModule.ApplySharedParameters(m_pInnerEngine, sharedParameters);
    GC.KeepAlive(this);
}

public unsafe void StaticStorageOnChanged(object sender, EventArgs eventArgs)
{
    if (m_pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    NativeModule.OnStaticStorageChanged(m_pInnerEngine);
    // Without this, the updater could be collected while native code still runs with its engine
    // pointer.
    GC.KeepAlive(this);
}

private static unsafe Internal.RawEasyDAClientStaticData GetStaticData(CDAInnerEngine* pInnerEngine)
{
    // The offset is added to the raw address, and the rooted object must be
    // RawEasyDAClientStaticData for the cast to succeed.
    var pRoot = (GCRootSlot*)((nint)pInnerEngine + StaticDataRootOffset);
    return (Internal.RawEasyDAClientStaticData)NativeModule.GetRootTarget(pRoot);
}
} // class DAInnerEnginePropertyUpdater
} // namespace
