/*
 * Bridges native OPC engine structures and managed objects. Engine, pump, client, item and
 * subscription entry points check their native pointer and forward it to helper calls. A family of
 * Alloc, Set, Get/Read and Free methods keeps managed objects reachable from native memory by
 * storing a GCHandle's 64-bit value in a pointer-sized slot. Such a slot is filled by Alloc, then
 * read or retargeted, and finally released by Free, which also zeroes it. The remaining helpers
 * normalise and validate OPC alarm-and-event fields and data-access qualities, and sanitize or
 * move COM VARIANT data, mostly reporting bad input through AfxThrowInvalidArgException.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using ATL;
using BriviNex.EasyOpc;
using BriviNex.EasyOpc.AlarmsAndEvents;
using BriviNex.EasyOpc.AlarmsAndEvents.OperationModel;
using BriviNex.EasyOpc.DataAccess;
using BriviNex.EasyOpc.DataAccess.OperationModel;
using BriviNex.EasyOpcRaw;
using BriviNex.EasyOpcRaw.AlarmsAndEvents;
using BriviNex.EasyOpcRaw.DataAccess;

internal partial class Module1
{
  /// <summary>
  /// Allocates 544 bytes and constructs an inner A&amp;E subscription in place through jbs with the
  /// argument 1, returning null when the allocation yields null. The engine pointer is only
  /// null-checked and is not otherwise read.
  /// </summary>
  internal static unsafe CEAEAbstractSubscription* CreateAeSubscription(CAEInnerEngine* e)
  {
    if (e == null)
      AfxThrowInvalidArgException();
    CAEInnerSubscription* p = (CAEInnerSubscription*) @new(544UL);
    // The flag turns true only after the constructor call returns, so the finally block can tell a
    // throwing construction from a normal exit.
    bool constructed = false;
    CAEInnerSubscription* s;
    try
    {
      s = p != null ? jbs(p, 1) : null;
      constructed = true;
    }
    finally
    {
      // When construction threw, the raw block goes to the unwind-delete routine together with hqd
      // so it is not leaked. On success the object is kept and returned.
      if (!constructed)
        ___CxxCallUnwindDelDtor((delegate*<void*, void>) &hqd, (void*) p);
    }
    return (CEAEAbstractSubscription*) s;
  }

  /// <summary>
  /// Forwards to VariantChangeTypeToCLSCompliant with true and returns its HRESULT unchanged,
  /// positive success codes included. The engine pointer is not read.
  /// </summary>
  internal static unsafe int ChangeVariantTypeCompliant(
    CAEInnerEngine* e,
    tagVARIANT* pvargDest,
    tagVARIANT* pvarSrc)
  {
    return VariantChangeTypeToCLSCompliant(pvargDest, pvarSrc, true);
  }

  /// <summary>
  /// Each accessor below that builds a GCHandle reads the slot's first 8 bytes as the handle's
  /// IntPtr. The slot must therefore hold a value from GCHandle allocation that has not yet been
  /// freed.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe object GetHandleTarget(ObjectHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe ObjectHandle* SetHandleTarget(ObjectHandle* e, object t)
  {
    // Retargets the existing handle instead of allocating a new one, so the slot value stays the
    // same and the previous target is no longer reachable through it.
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = t;
    return e;
  }

  [SecuritySafeCritical]
  internal static unsafe AEInnerEnginePropertyUpdater GetAeEnginePropertyUpdater(AeEnginePropertyUpdaterHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    // The cast throws InvalidCastException if the handle was set to an object of another type,
    // while a null target simply returns null.
    return (AEInnerEnginePropertyUpdater) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe AeEnginePropertyUpdaterHandle* SetAeEnginePropertyUpdater(AeEnginePropertyUpdaterHandle* e, AEInnerEnginePropertyUpdater t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  /// <summary>
  /// Frees the handle and then zeroes the slot, so the slot no longer carries the freed handle
  /// value. Call it exactly once for each Alloc.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe void FreeAeEnginePropertyUpdaterHandle(AeEnginePropertyUpdaterHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Free();
    *(long*) e = 0L;
  }

  /// <summary>
  /// Allocates a normal, strong GCHandle with no target and writes its 64-bit value into the slot.
  /// The target is supplied later by the Set method and stays alive until Free.
  /// </summary>
  [SecuritySafeCritical]
  [DebuggerStepThrough]
  internal static unsafe AeEnginePropertyUpdaterHandle* AllocAeEnginePropertyUpdaterHandle(AeEnginePropertyUpdaterHandle* e)
  {
    IntPtr intPtr = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) e = intPtr.ToInt64();
    return e;
  }

  /// <summary>
  /// Reinterprets the event attribute id list as an AttributeIdListHandle and passes it to kqv.
  /// </summary>
  internal static unsafe void DisposeEventAttributeIdList(COPCEAIDList* e)
  {
    kqv((AttributeIdListHandle*) e);
  }

  [SecuritySafeCritical]
  internal static unsafe EasyAENotificationEventHandler GetAeNotificationHandler(AeNotificationHandlerHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (EasyAENotificationEventHandler) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe AeNotificationHandlerHandle* SetAeNotificationHandler(AeNotificationHandlerHandle* e, EasyAENotificationEventHandler t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe RawAeClientHandle* SetRawAeClientHandle(RawAeClientHandle* e, RawEasyAEClient64 t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  [SecuritySafeCritical]
  internal static unsafe EasyAEEventsSubscriptionArguments GetAeSubscriptionArguments(AeSubscriptionArgumentsHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (EasyAEEventsSubscriptionArguments) handle.Target;
  }

  /// <summary>
  /// Has the same body as GetAeSubscriptionArguments: both read the handle target and cast it.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe EasyAEEventsSubscriptionArguments ReadAeSubscriptionArguments(AeSubscriptionArgumentsHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (EasyAEEventsSubscriptionArguments) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe AeSubscriptionArgumentsHandle* SetAeSubscriptionArguments(AeSubscriptionArgumentsHandle* e, EasyAEEventsSubscriptionArguments t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  /// <summary>
  /// Release and terminate both reject a null engine, then hand it, viewed as its
  /// CEasyAbstractEngine base, to jpx or jpy respectively.
  /// </summary>
  internal static unsafe void ReleaseDaEngine(CDAInnerEngine* e)
  {
    if (e == null)
      AfxThrowInvalidArgException();
    jpx((CEasyAbstractEngine*) e);
  }

  internal static unsafe void TerminateDaEngine(CDAInnerEngine* e)
  {
    if (e == null)
      AfxThrowInvalidArgException();
    jpy((CEasyAbstractEngine*) e);
  }

  /// <summary>
  /// Follows the allocate-then-construct pattern of CreateAeSubscription with 416 bytes constructed
  /// through kty. A throwing constructor frees the block via hqd.
  /// </summary>
  internal static unsafe CEDAAbstractItem* CreateDaItem(CDAInnerEngine* e)
  {
    if (e == null)
      AfxThrowInvalidArgException();
    CDAInnerItem* p = (CDAInnerItem*) @new(416UL);
    bool constructed = false;
    CDAInnerItem* s;
    try
    {
      s = p != null ? kty(p, 1) : null;
      constructed = true;
    }
    finally
    {
      if (!constructed)
        ___CxxCallUnwindDelDtor((delegate*<void*, void>) &hqd, (void*) p);
    }
    return (CEDAAbstractItem*) s;
  }

  /// <summary>
  /// Folds every non-negative result to 0, so a result of 1 returns 0 while -5 is returned as -5.
  /// Callers therefore see only 0 or a failure code.
  /// </summary>
  internal static unsafe int ChangeVariantTypeNonNegative(
    CDAInnerEngine* e,
    tagVARIANT* pvargDest,
    tagVARIANT* pvarSrc)
  {
    int result = VariantChangeTypeToCLSCompliant(pvargDest, pvarSrc, true);
    return result < 0 ? result : 0;
  }

  [SecuritySafeCritical]
  internal static unsafe DAInnerEnginePropertyUpdater GetDaPropertyUpdater(DaPropertyUpdaterHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (DAInnerEnginePropertyUpdater) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe DaPropertyUpdaterHandle* SetDaPropertyUpdater(DaPropertyUpdaterHandle* e, DAInnerEnginePropertyUpdater t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe void FreeDaPropertyUpdaterHandle(DaPropertyUpdaterHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Free();
    *(long*) e = 0L;
  }

  [SecuritySafeCritical]
  [DebuggerStepThrough]
  internal static unsafe DaPropertyUpdaterHandle* AllocDaPropertyUpdaterHandle(DaPropertyUpdaterHandle* e)
  {
    IntPtr intPtr = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) e = intPtr.ToInt64();
    return e;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe void FreeServerDescriptorHandle(ServerDescriptorHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Free();
    *(long*) e = 0L;
  }

  [SecuritySafeCritical]
  [DebuggerStepThrough]
  internal static unsafe ServerDescriptorHandle* AllocServerDescriptorHandle(ServerDescriptorHandle* e)
  {
    IntPtr intPtr = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) e = intPtr.ToInt64();
    return e;
  }

  [SecuritySafeCritical]
  internal static unsafe RawEasyDAClient64 GetRawDaClient(RawDaClientHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (RawEasyDAClient64) handle.Target;
  }

  /// <summary>
  /// Has the same body as GetRawDaClient.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe RawEasyDAClient64 ReadRawDaClient(RawDaClientHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (RawEasyDAClient64) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe void FreeRawDaClientHandle(RawDaClientHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Free();
    *(long*) e = 0L;
  }

  [DebuggerStepThrough]
  [SecuritySafeCritical]
  internal static unsafe RawDaClientHandle* AllocRawDaClientHandle(RawDaClientHandle* e)
  {
    IntPtr intPtr = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) e = intPtr.ToInt64();
    return e;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeDaItemDescriptorHandle(DaItemDescriptorHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Free();
    *(long*) e = 0L;
  }

  [DebuggerStepThrough]
  [SecuritySafeCritical]
  internal static unsafe DaItemDescriptorHandle* AllocDaItemDescriptorHandle(DaItemDescriptorHandle* e)
  {
    IntPtr intPtr = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) e = intPtr.ToInt64();
    return e;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeDaGroupParametersHandle(DaGroupParametersHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Free();
    *(long*) e = 0L;
  }

  [DebuggerStepThrough]
  [SecuritySafeCritical]
  internal static unsafe DaGroupParametersHandle* AllocDaGroupParametersHandle(DaGroupParametersHandle* e)
  {
    IntPtr intPtr = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) e = intPtr.ToInt64();
    return e;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeDaItemChangedHandle(DaItemChangedHandlerHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Free();
    *(long*) e = 0L;
  }

  [DebuggerStepThrough]
  [SecuritySafeCritical]
  internal static unsafe DaItemChangedHandlerHandle* AllocDaItemChangedHandle(DaItemChangedHandlerHandle* e)
  {
    IntPtr intPtr = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) e = intPtr.ToInt64();
    return e;
  }

  /// <summary>
  /// Returns the 64-bit value stored in the slot reinterpreted as a CDAInnerItem** pointer,
  /// dereferencing nothing beyond the slot itself.
  /// </summary>
  internal static unsafe CDAInnerItem** GetInnerItemPointerSlot(ATL.InnerItemSlot* e)
  {
    return (CDAInnerItem**) *(long*) e;
  }

  /// <summary>
  /// Passes the stored value to nbu and then zeroes the slot, so a repeated call passes 0 to nbu.
  /// The slot-handle and InnerHandleSlot release methods below follow the same pattern.
  /// </summary>
  internal static unsafe void ReleaseInnerItemSlot(ATL.InnerItemSlot* e)
  {
    nbu(*(long*) e);
    *(long*) e = 0L;
  }

  internal static unsafe void ReleaseInnerItemSlotHandle(ATL.InnerItemSlotHandle* e)
  {
    nbu(*(long*) e);
    *(long*) e = 0L;
  }

  [SecuritySafeCritical]
  internal static unsafe ServerDescriptor GetServerDescriptor(ServerDescriptorHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (ServerDescriptor) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe ServerDescriptorHandle* SetServerDescriptor(ServerDescriptorHandle* e, ServerDescriptor t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe RawDaClientHandle* SetRawDaClient(RawDaClientHandle* e, RawEasyDAClient64 t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  [SecuritySafeCritical]
  internal static unsafe DAItemDescriptor GetDaItemDescriptor(DaItemDescriptorHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (DAItemDescriptor) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe DaItemDescriptorHandle* SetDaItemDescriptor(DaItemDescriptorHandle* e, DAItemDescriptor t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  [SecuritySafeCritical]
  internal static unsafe DAGroupParameters GetDaGroupParameters(DaGroupParametersHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (DAGroupParameters) handle.Target;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe DaGroupParametersHandle* SetDaGroupParameters(DaGroupParametersHandle* e, DAGroupParameters t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  [SecuritySafeCritical]
  internal static unsafe EasyDAItemChangedEventHandler GetDaItemChangedHandler(DaItemChangedHandlerHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (EasyDAItemChangedEventHandler) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe DaItemChangedHandlerHandle* SetDaItemChangedHandler(DaItemChangedHandlerHandle* e, EasyDAItemChangedEventHandler t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  [SecuritySafeCritical]
  internal static unsafe EasyDAItemSubscriptionArguments GetDaSubscriptionArguments(DaSubscriptionArgumentsHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (EasyDAItemSubscriptionArguments) handle.Target;
  }

  [SecuritySafeCritical]
  internal static unsafe EasyDAItemSubscriptionArguments ReadDaSubscriptionArguments(DaSubscriptionArgumentsHandle* e)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    return (EasyDAItemSubscriptionArguments) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe DaSubscriptionArgumentsHandle* SetDaSubscriptionArguments(DaSubscriptionArgumentsHandle* e, EasyDAItemSubscriptionArguments t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) e);
    handle.Target = (object) t;
    return e;
  }

  internal static unsafe void ReleaseInnerHandleSlotJ(ATL.InnerHandleSlotJ* e)
  {
    nbu(*(long*) e);
    *(long*) e = 0L;
  }

  internal static unsafe void ReleaseInnerHandleSlotK(ATL.InnerHandleSlotK* e)
  {
    nbu(*(long*) e);
    *(long*) e = 0L;
  }

  /// <summary>
  /// Calls kwx with 3 only when the slot holds a non-null CComVariant pointer, and zeroes the slot
  /// in either case, so a second call does nothing but rewrite 0.
  /// </summary>
  internal static unsafe void ReleaseComVariantSlot(ATL.ComVariantSlot* e)
  {
    ATL.CComVariant* comVariantPtr = (ATL.CComVariant*) *(long*) e;
    if (comVariantPtr != null)
      kwx(comVariantPtr, 3U);
    *(long*) e = 0L;
  }

  /// <summary>
  /// These cleanup hooks have empty bodies, so calling them has no effect.
  /// </summary>
  internal static unsafe void EmptyExceptionCleanup(CException* e)
  {
  }

  internal static unsafe void EmptyAtlModuleCleanup(ATL._ATL_MODULE70* e)
  {
  }

  /// <summary>
  /// Reports success (0) without touching the module or the registrar.
  /// </summary>
  internal static unsafe int RegisterModuleStub(CInnerModule* e, IRegistrarBase* pRegistrar)
  {
    return 0;
  }

  /// <summary>
  /// Raises a Win32 structured exception with the given code and flags and with no arguments.
  /// </summary>
  internal static unsafe void RaiseWin32Exception(uint dwExceptionCode, uint dwExceptionFlags)
  {
    RaiseException(dwExceptionCode, dwExceptionFlags, 0U, null);
  }

  /// <summary>
  /// Null-checks the pump and then hands it to kyq.
  /// </summary>
  internal static unsafe void DisposeDaPump(CDAInnerPump* e)
  {
    if (e == null)
      AfxThrowInvalidArgException();
    kyq(e);
  }

  /// <summary>
  /// Routes a native event to the managed client that kyn returns for the pump. A null pump and a
  /// null client both end in an invalid-argument exception before RaiseEvent is reached.
  /// </summary>
  internal static unsafe void RaiseDaPumpEvent(CDAInnerPump* e, CEasyEvent* Event)
  {
    if (e == null)
      AfxThrowInvalidArgException();
    RawEasyDAClient64 rawEasyDaClient64 = kyn(e);
    if ((object) rawEasyDaClient64 == null)
      AfxThrowInvalidArgException();
    rawEasyDaClient64.RaiseEvent(Event);
  }

  /// <summary>
  /// Checks only the pump pointer, and the exception argument is not read in this body; the next
  /// handler behaves the same way.
  /// </summary>
  internal static unsafe void OnDaPumpError(CDAInnerPump* e, Exception exception)
  {
    if (e == null)
      AfxThrowInvalidArgException();
  }

  internal static unsafe void OnDaPumpException(CDAInnerPump* e, Exception exception)
  {
    if (e == null)
      AfxThrowInvalidArgException();
  }

  internal static unsafe void NoOpEventSlotInit(EventSlot* e)
  {
  }

  internal static unsafe void NoOpEventSlotCleanup(EventSlot* e)
  {
  }

  /// <summary>
  /// Null-checks the attribute value container, and nothing is done with eaid or OldValue here.
  /// </summary>
  internal static unsafe void OnEventAttributeChanged(COPCEventAttributeValues* e, uint eaid, tagVARIANT* OldValue)
  {
    if (e == null)
      AfxThrowInvalidArgException();
  }

  /// <summary>
  /// This hook and the following condition-state change hooks have empty bodies, so a change
  /// reported through them has no effect in this code.
  /// </summary>
  internal static unsafe void OnConditionActiveChanged(COPCEventConditionState* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
  {
  }

  internal static unsafe void OnConditionEnabledChanged(COPCEventConditionState* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
  {
  }

  internal static unsafe void OnConditionAckedChanged(COPCEventConditionState* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
  {
  }

  internal static unsafe void OnConditionSeverityChanged(COPCEventConditionState* e, ushort OldValue)
  {
  }

  internal static unsafe void OnConditionActiveTimeChanged(COPCEventConditionState* e, ATL.CFileTime* OldValue)
  {
  }

  internal static unsafe void OnConditionAckTimeChanged(COPCEventConditionState* e, ATL.CFileTime* OldValue)
  {
  }

  internal static unsafe void OnConditionLastActiveTimeChanged(COPCEventConditionState* e, ATL.CFileTime* OldValue)
  {
  }

  internal static unsafe void OnConditionLastInactiveTimeChanged(
    COPCEventConditionState* e,
    ATL.CFileTime* OldValue)
  {
  }

  internal static unsafe void OnConditionMessageChanged(COPCEventConditionState* e, char* OldValue)
  {
  }

  internal static unsafe void OnConditionNameChanged(COPCEventConditionState* e, char* OldValue)
  {
  }

  /// <summary>
  /// Validation here amounts to a null check on the parameter block.
  /// </summary>
  internal static unsafe void ValidateEventSubscriptionParameters(COPCEventSubscriptionParameters* e)
  {
    if (e == null)
      AfxThrowInvalidArgException();
  }

  /// <summary>
  /// Keeps the low 8 bits and drops the rest, so 511 becomes 255 and 300 becomes 44.
  /// </summary>
  internal static unsafe void CleanUpOPCEventChangeMask(ushort* ChangeMask)
  {
    *ChangeMask = (ushort) (*ChangeMask & 255);
  }

  /// <summary>
  /// Clamps the severity into the range from the minimum (1, or 0 when AllowZero is set) up to
  /// 1000, writes it back, and then re-checks it with IsValidOPCEventSeverity.
  /// </summary>
  internal static unsafe void CleanUpOPCEventSeverity(uint* Severity, [MarshalAs(UnmanagedType.U1)] bool AllowZero)
  {
    uint minimum = AllowZero ? 0U : 1U;
    // For example, 0 with AllowZero false becomes 1, 1500 becomes 1000, and 500 stays 500.
    uint value = *Severity > minimum ? *Severity : minimum;
    if (value >= 1000U)
      value = 1000U;
    *Severity = value;
    if (!IsValidOPCEventSeverity(value, AllowZero))
      AfxThrowInvalidArgException();
  }

  /// <summary>
  /// Keeps only the low 3 bits, so 13 becomes 5 and 8 becomes 0.
  /// </summary>
  internal static unsafe void CleanUpOPCEventState(ushort* State)
  {
    *State = (ushort) (*State & 7);
  }

  /// <summary>
  /// Reduces a combination of type bits to a single one, preferring bit 1, then 2, then 4. For
  /// example, 6 becomes 2, 7 becomes 1 and 12 becomes 4.
  /// </summary>
  internal static unsafe void CleanUpOPCEventType(uint* EventType)
  {
    if ((*EventType & 1U) != 0U)
      *EventType = 1U;
    else if ((*EventType & 2U) != 0U)
      *EventType = 2U;
    else if ((*EventType & 4U) != 0U)
      *EventType = 4U;
    // Values with none of the three bits, such as 0 or 8, are left unchanged, fail this check and
    // throw an invalid-argument exception.
    uint eventType = *EventType;
    if (eventType != 1U && eventType != 2U && eventType != 4U)
      AfxThrowInvalidArgException();
  }

  /// <summary>
  /// The filter is valid when no bit above the low three is set, so 5 passes and 9 fails. Zero
  /// passes only when AllowEmpty is true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsValidOPCEventTypeFilter(uint EventTypeFilter, [MarshalAs(UnmanagedType.U1)] bool AllowEmpty)
  {
    if (EventTypeFilter == 0U && !AllowEmpty)
      return false;
    return (EventTypeFilter & 4294967288U) == 0U;
  }

  /// <summary>
  /// The upper bound of 1000 is inclusive, and the lower bound is 1 unless AllowZero lets 0
  /// through.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsValidOPCEventSeverity(uint EventSeverity, [MarshalAs(UnmanagedType.U1)] bool AllowZero)
  {
    return (AllowZero || 1U <= EventSeverity) && EventSeverity <= 1000U;
  }

  internal static unsafe void NoOpGroupParametersCleanup(COPCGroupParameters* e)
  {
  }

  /// <summary>
  /// Accepts exactly the three OPC stream clipboard format constants compared here and rejects
  /// every other value.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsValidOPCClipboardFormat(ushort Format)
  {
    return Format == OPCSTMFORMATDATA || Format == OPCSTMFORMATDATATIME || Format == OPCSTMFORMATWRITECOMPLETE;
  }

  /// <summary>
  /// Casts the struct pointer to a VARIANT and clears it, which treats the value as sitting at the
  /// start of the struct.
  /// </summary>
  internal static unsafe void DoneOPCItemVQT(tagOPCITEMVQT* ItemVQT)
  {
    VariantClear((tagVARIANT*) ItemVQT);
  }

  /// <summary>
  /// Checks that Count records of 40 bytes are readable; if they are not, it clears the caller's
  /// pointer and returns false. Otherwise it sanitizes the VARIANT at offset 16 inside each record.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool SanitizeOPCItemStatePtr(tagOPCITEMSTATE** pItemStateVector, uint Count)
  {
    if (IsBadReadPtr(*pItemStateVector, Count * 40UL) != 0)
    {
      *pItemStateVector = null;
      return false;
    }
    bool result = true;
    // The loop keeps going after a failure so that every entry is sanitized, and the result only
    // records that at least one of them failed.
    for (uint index = 0U; index < Count; ++index)
    {
      // Record 2, for instance, has its VARIANT at 2*40+16 = 96 bytes from the start of the
      // vector.
      if (!SanitizeVariant((tagVARIANT*) ((byte*) *pItemStateVector + index * 40UL + 16)))
        result = false;
    }
    return result;
  }

  /// <summary>
  /// Works like the item-state version, but for a plain VARIANT array with a 24-byte stride, so
  /// element 3 starts at byte 72.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool SanitizeVariantPtr(tagVARIANT** pVariant, uint Count)
  {
    if (IsBadReadPtr(*pVariant, Count * 24UL) != 0)
    {
      *pVariant = null;
      return false;
    }
    bool result = true;
    for (uint index = 0U; index < Count; ++index)
    {
      if (!SanitizeVariant((tagVARIANT*) ((byte*) *pVariant + index * 24UL)))
        result = false;
    }
    return result;
  }

  /// <summary>
  /// Returns true when either bit of mask 192 is set, or when the bits under mask 60 equal exactly
  /// 20. For example, 192 and 20 both carry a value, while 0 and 4 do not.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool CarriesOPCValue(ushort Quality)
  {
    return (Quality & 192) != 0 || (Quality & 60) == 20;
  }

  internal static unsafe void CleanUpOPCQuality(ushort* Quality)
  {
  }

  /// <summary>
  /// An error value of 1 becomes 0, and every other value, negatives included, is left as it is.
  /// </summary>
  internal static unsafe void CleanUpOPCItemError(ushort Quality, int* Error)
  {
    if (*Error == 1)
      *Error = 0;
  }

  /// <summary>
  /// Bad means both bits of mask 192 are clear and good means both are set, so a quality of 64 is
  /// neither bad nor good.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsBadOPCQuality(ushort Quality)
  {
    return (Quality & 192) == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsGoodOPCQuality(ushort Quality)
  {
    return (Quality & 192) == 192;
  }

  /// <summary>
  /// Initializes the native OPCITEMDEF layout in place and returns the same pointer so the call can
  /// be chained; the item VQT initializer below works the same way.
  /// </summary>
  internal static unsafe COPCItemDef* InitializeItemDefinition(COPCItemDef* e)
  {
    InitOPCItemDef((tagOPCITEMDEF*) e);
    return e;
  }

  /// <summary>
  /// The release counterparts call the matching Done routine on the same cast pointer, so pair each
  /// Initialize call with exactly one Release.
  /// </summary>
  internal static unsafe void ReleaseItemDefinition(COPCItemDef* e)
  {
    DoneOPCItemDef((tagOPCITEMDEF*) e);
  }

  internal static unsafe COPCItemVQT* InitializeItemVqt(COPCItemVQT* e)
  {
    InitOPCItemVQT((tagOPCITEMVQT*) e);
    return e;
  }

  internal static unsafe void ReleaseItemVqt(COPCItemVQT* e)
  {
    DoneOPCItemVQT((tagOPCITEMVQT*) e);
  }

  /// <summary>
  /// Null-checks the destination before assigning rhs through lfb, and rhs itself is not checked
  /// here.
  /// </summary>
  internal static unsafe void AssignVtqChecked(CVTQ* e, CVTQ* rhs)
  {
    if (e == null)
      AfxThrowInvalidArgException();
    lfb(e, rhs);
  }

  /// <summary>
  /// Moves a CComVariant into pDest and returns a failure code when pDest is null. If clearing
  /// pDest fails, VariantClear's failure code is returned unchanged and nothing is copied.
  /// </summary>
  internal static unsafe int CopyComVariantToVariant(ATL.CComVariant* e, tagVARIANT* pDest)
  {
    if (pDest == null)
      return -2147467261;
    int result = VariantClear(pDest);
    if (result >= 0)
    {
      // Makes a bitwise copy of the 24-byte VARIANT, where memcpy_s results 0 and 80 count as
      // success. A result of 12 raises a memory exception and any other value raises an
      // invalid-argument exception.
      int copyError = memcpy_s((void*) pDest, 24UL, (void*) e, 24UL);
      switch (copyError)
      {
        case 0:
        case 80:
          break;
        case 12:
          AfxThrowMemoryException();
          break;
        default:
          AfxThrowInvalidArgException();
          break;
      }
      *(short*) e = (short) 0;
      result = 0;
    }
    return result;
  }

  /// <summary>
  /// This body and the two enumerator release methods below are empty, so they release nothing
  /// here.
  /// </summary>
  internal static unsafe void ClearComObjectRoot(ATL.CComObjectRootBase* e)
  {
  }

  internal static unsafe void ReleaseBrowseNodesEnum(COCKClientBrowseNodesEnum* e)
  {
  }

  internal static unsafe void ReleaseGetItemIdEnum(COCKClientGetItemID30Enum* e)
  {
  }

  /// <summary>
  /// Rejects a null client, then hands it to lvz as its COCKClientBase view.
  /// </summary>
  internal static unsafe void DisposeClient(COCKClient* e)
  {
    if (e == null)
      AfxThrowInvalidArgException();
    lvz((COCKClientBase*) e);
  }
}
