/*
 * Forwards change notifications from managed parameter objects and static storage to a native
 * Alarms and Events inner engine held by raw pointer. The constructor keeps the pointer after a
 * null check, and each handler checks it again before use. The shared-parameters handler reads the
 * client static data through a GC root slot inside the engine and passes its SharedParameters to
 * NativeModule.ApplySharedParameters.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal;

namespace BriviNex.EasyOpcRaw.AlarmsAndEvents
{

internal class AEInnerEnginePropertyUpdater
{
/// <summary>
/// Byte offset from the engine's start to the slot that roots its static data object, so it changes
/// only together with the native engine layout.
/// </summary>
private const int StaticDataRootOffset = 812;

private unsafe CAEInnerEngine* m_pInnerEngine;

/// <summary>
/// Constructor. Creates an instance configured with an underlying master inner engine.
/// </summary>
/// <param name="pInnerEngine">
/// Pointer that represents an underlying master inner engine.
/// </param>
public unsafe AEInnerEnginePropertyUpdater(CAEInnerEngine* pInnerEngine)
{
    if (pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    m_pInnerEngine = pInnerEngine;
}

public unsafe void AdaptableParametersOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
{
    CAEInnerEngine* pInnerEngine = m_pInnerEngine;
    if (pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    _ = GetStaticData(pInnerEngine).AdaptableParameters;
    if (m_pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    GC.KeepAlive(this);
}

public unsafe void SharedParametersOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
{
    CAEInnerEngine* pInnerEngine = m_pInnerEngine;
    if (pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    object sharedParameters = GetStaticData(pInnerEngine).SharedParameters;
    NativeModule.ApplySharedParameters(m_pInnerEngine, sharedParameters);
    // Keeps this updater reachable until the native call that used its pointer field has returned.
    GC.KeepAlive(this);
}

public unsafe void StaticStorageOnChanged(object sender, EventArgs eventArgs)
{
    if (m_pInnerEngine == null)
        NativeModule.AfxThrowInvalidArgException();
    NativeModule.OnStaticStorageChanged(m_pInnerEngine);
    GC.KeepAlive(this);
}

private static unsafe Internal.RawEasyAEClientStaticData GetStaticData(CAEInnerEngine* pInnerEngine)
{
    // The slot address is the engine address plus StaticDataRootOffset; the cast fails if the
    // rooted object is another type.
    var pRoot = (GCRootSlot*)((nint)pInnerEngine + StaticDataRootOffset);
    return (Internal.RawEasyAEClientStaticData)NativeModule.GetRootTarget(pRoot);
}
} // class AEInnerEnginePropertyUpdater
} // namespace
