internal partial class Module1
{
    /// <summary>
    /// Both delete overloads carry the Unmanaged and PreserveSig flags, so their bodies are native
    /// code reached through exactly this signature; the second overload also passes the block size.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern unsafe void delete(void* memory);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern unsafe void delete(void* memory, ulong size);

    /// <summary>
    /// Handles a change of the client's flag in a fixed order: the null check comes first, ilj then
    /// receives the client viewed as CAbstractClient with the previous value, and lhp runs only
    /// when imj returns true for that same object.
    /// </summary>
    internal static unsafe void OnClientFlagChanged(COCKClient* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
        if (self == null)
        {
            // AfxThrowInvalidArgException raises an MFC invalid-argument exception, so for a null
            // self no later line runs; every null check in this class relies on this.
            AfxThrowInvalidArgException();
        }
        ilj((CAbstractClient*)(nint)self, OldValue);
        if (imj((CAbstractClient*)(nint)self))
        {
            // lhp receives the COCKClient pointer itself, not the CAbstractClient view used by the
            // two calls before it.
            lhp(self);
        }
    }

    /// <summary>
    /// The timeout, revision and timestamp handlers only validate self; the old value they are
    /// given is not read.
    /// </summary>
    internal static unsafe void OnClientTimeoutChanged(COCKClient* self, uint OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnClientRevisionChanged(COCKClient* self, uint OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnClientTimestampChanged(COCKClient* self, _FILETIME OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// Views the client as CClient, passes it to irb and reinterprets the returned pointer as a
    /// COCKConsumer.
    /// </summary>
    internal static unsafe COCKConsumer* GetClientConsumer(COCKClient* self)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        return (COCKConsumer*)(nint)irb((CClient*)(nint)self);
    }

    /// <summary>
    /// Produces an item ID in ResolvedItemID from either a direct string or a browse path; a direct
    /// ID takes precedence, so when both are given the path is ignored.
    /// </summary>
    internal static unsafe int ResolveItemId(COCKClient* self, char* ItemIDIn, CStringListPlus* pBrowsePath, ATL.NativeHandle* ResolvedItemID)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        if (ItemIDIn != null)
        {
            // ncj receives ResolvedItemID and the given ID, and the method reports 0 at once
            // without touching pBrowsePath.
            ncj(ResolvedItemID, (char*)ItemIDIn);
            return 0;
        }
        if (pBrowsePath == null)
        {
            // With neither a direct ID nor a path, the method returns this fixed negative code
            // instead of calling llk.
            return -1073442757;
        }
        // Only path-based lookups reach llk, and its return value is passed through unchanged.
        return llk(self, pBrowsePath, ResolvedItemID);
    }

    /// <summary>
    /// Reads the handle pointer from the reference's first eight bytes and passes it with 3 to ndm
    /// only when it is non-null. The slot is zeroed either way, so a second call finds null and
    /// skips ndm.
    /// </summary>
    internal static unsafe void ReleaseNativeHandle(ATL.NativeHandleRef* reference)
    {
        var handle = *(ATL.NativeHandle**)((nint)reference + 0);
        if (handle != null)
        {
            ndm(handle, 3u);
        }
        *(long*)((nint)reference + 0) = 0L;
    }

    /// <summary>
    /// Passes whatever pointer sits in the first eight bytes to nbu, null included, then zeros the
    /// slot. The Slot, Marker, Tag, Token, Cookie and Address variants follow the same two steps.
    /// </summary>
    internal static unsafe void ReleaseNativeBuffer(ATL.NativeBufferRef* reference)
    {
        nbu(*(void**)((nint)reference + 0));
        *(long*)((nint)reference + 0) = 0L;
    }

    internal static unsafe void OnElementAdded(NodeList* self, NodeItem* Element)
    {
    }

    internal static unsafe void OnElementRemoved(NodeList* self, NodeItem* Element)
    {
    }

    internal static unsafe void OnElementFlagChanged(NodeList* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnGroupFlagChanged(GroupHandle* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnNodeAdded(NodeCollection* self, NodeHandle* Element)
    {
    }

    internal static unsafe void OnNodeRemoved(NodeCollection* self, NodeHandle* Element)
    {
    }

    internal static unsafe void OnNodeFlagChanged(NodeCollection* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnLinkFlagChanged(LinkHandle* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnSubscriptionAdded(SubscriptionCollection* self, SubscriptionHandle* Element)
    {
    }

    internal static unsafe void OnSubscriptionRemoved(SubscriptionCollection* self, SubscriptionHandle* Element)
    {
    }

    internal static unsafe void OnSubscriptionFlagChanged(SubscriptionCollection* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnSessionFlagChanged(SessionHandle* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void ReleaseNativeSlot(ATL.NativeSlotRef* reference)
    {
        nbu(*(void**)((nint)reference + 0));
        *(long*)((nint)reference + 0) = 0L;
    }

    /// <summary>
    /// Zeros only the first eight bytes of the handle; the Clear helpers for nodes, elements,
    /// channels, monitors and handle items do the same to their own types.
    /// </summary>
    internal static unsafe void ClearSubscriptionHandle(SubscriptionHandle* self)
    {
        *(long*)((nint)self + 0) = 0L;
    }

    internal static unsafe void ClearNodeHandle(NodeHandle* self)
    {
        *(long*)((nint)self + 0) = 0L;
    }

    internal static unsafe void ClearElementHandle(NodeItem* self)
    {
        *(long*)((nint)self + 0) = 0L;
    }

    /// <summary>
    /// ltz is called with the timeout, and only a result of 1 lets lty fill Element. For example,
    /// ltz returning 0 yields 0 with Element untouched, 1 yields 1 after lty, and 2 throws.
    /// </summary>
    internal static unsafe int WaitForNode(NodeCollection* self, uint Timeout, NodeHandle* Element)
    {
        int result;
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        result = ltz(self, Timeout);
        if (result == 0)
        {
            return 0;
        }
        // Any result other than 0 or 1 ends in AfxThrowInvalidArgException, so callers only ever
        // receive 0 or 1.
        if (result != 1)
        {
            AfxThrowInvalidArgException();
        }
        lty(self, Element);
        return 1;
    }

    internal static unsafe void delete(void* memory, void* place, d.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Returns iqw's answer for the client viewed as CClient, once self is known to be non-null.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsClientConnected(COCKClientBase* self)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        return iqw((CClient*)(nint)self);
    }

    /// <summary>
    /// Passes the client, viewed as CClient, to iqx after the null check.
    /// </summary>
    internal static unsafe void DisconnectClient(COCKClientBase* self)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        iqx((CClient*)(nint)self);
    }

    internal static unsafe void ReleaseClientBaseParameters(COCKClientBaseParameters* self)
    {
    }

    internal static unsafe void ReleaseClientParameters(COCKClientParameters* self)
    {
    }

    internal static unsafe CMachine* CreateConsumerMachine(COCKConsumerBase* self)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        var memory = (COCKMachine*)@new(528uL);
        // constructed becomes true only after mtk returns, which lets the finally block tell a
        // normal exit from one caused by an exception inside mtk.
        var constructed = false;
        COCKMachine* machine;
        try
        {
            if (memory != null)
            {
                machine = mtk(memory, 1);
            }
            else
            {
                machine = (COCKMachine*)0L;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                // This runs only when mtk threw: the block from @new is handed to
                // ___CxxCallUnwindDelDtor together with hqd, and the exception keeps propagating.
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&hqd), (void*)memory);
            }
        }

        return (CMachine*)(nint)machine;
    }

    /// <summary>
    /// Start and Stop pass the event client, viewed as COCKClientBase, to lvy and lvz respectively.
    /// </summary>
    internal static unsafe void StartEventClient(COCKEventClient* self)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        lvy((COCKClientBase*)(nint)self);
    }

    internal static unsafe void StopEventClient(COCKEventClient* self)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        lvz((COCKClientBase*)(nint)self);
    }

    /// <summary>
    /// Follows the same sequence as OnClientFlagChanged: ilj sees the old value first, and map runs
    /// only when imj then returns true.
    /// </summary>
    internal static unsafe void OnEventClientFlagChanged(COCKEventClient* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        ilj((CAbstractClient*)(nint)self, OldValue);
        if (imj((CAbstractClient*)(nint)self))
        {
            map(self);
        }
    }

    internal static unsafe void OnEventClientTimestampChanged(COCKEventClient* self, _FILETIME OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnHandleAdded(HandleList* self, HandleItem* Element)
    {
    }

    internal static unsafe void OnHandleRemoved(HandleList* self, HandleItem* Element)
    {
    }

    internal static unsafe void OnHandleFlagChanged(HandleList* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnWatchFlagChanged(WatchHandle* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnMonitorAdded(MonitorCollection* self, MonitorHandle* Element)
    {
    }

    internal static unsafe void OnMonitorRemoved(MonitorCollection* self, MonitorHandle* Element)
    {
    }

    internal static unsafe void OnMonitorFlagChanged(MonitorCollection* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnProbeFlagChanged(ProbeHandle* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnChannelAdded(ChannelCollection* self, ChannelHandle* Element)
    {
    }

    internal static unsafe void OnChannelRemoved(ChannelCollection* self, ChannelHandle* Element)
    {
    }

    internal static unsafe void OnChannelFlagChanged(ChannelCollection* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnRouteFlagChanged(RouteHandle* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void ClearChannelHandle(ChannelHandle* self)
    {
        *(long*)((nint)self + 0) = 0L;
    }

    internal static unsafe void ClearMonitorHandle(MonitorHandle* self)
    {
        *(long*)((nint)self + 0) = 0L;
    }

    internal static unsafe void ClearHandleItem(HandleItem* self)
    {
        *(long*)((nint)self + 0) = 0L;
    }

    /// <summary>
    /// Mirrors WaitForNode for monitors: an mgk result of 0 returns 0, 1 lets mgj fill Element and
    /// returns 1, and any other result throws.
    /// </summary>
    internal static unsafe int WaitForMonitor(MonitorCollection* self, uint Timeout, MonitorHandle* Element)
    {
        int result;
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        result = mgk(self, Timeout);
        if (result == 0)
        {
            return 0;
        }
        if (result != 1)
        {
            AfxThrowInvalidArgException();
        }
        mgj(self, Element);
        return 1;
    }

    internal static unsafe void ReleaseEventClientParameters(COCKEventClientParameters* self)
    {
    }

    internal static unsafe void OnEventLinkError(COCKEventLink* self, int OldErrorCode, IErrorInfo* pOldErrorInfo)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// Both arguments are checked; a null response throws the same exception as a null link, and
    /// nothing else is examined.
    /// </summary>
    internal static unsafe void ValidateEventResponse(COCKEventLink* self, COCKEventResponse* pEventResponse)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        if (pEventResponse == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// When the pointer in the first eight bytes is non-zero, the Win32 critical section left here
    /// starts eight bytes past it. Unlike the Release helpers, this leaves the slot as it was.
    /// </summary>
    internal static unsafe void LeaveNativeSection(ATL.NativeSectionRef* reference)
    {
        if (*(long*)((nint)reference + 0) != 0L)
        {
            LeaveCriticalSection((_RTL_CRITICAL_SECTION*)(nint)(*(long*)((nint)reference + 0) + 8));
        }
    }

    internal static unsafe void ReleaseNativeMarker(ATL.NativeMarkerRef* reference)
    {
        nbu(*(void**)((nint)reference + 0));
        *(long*)((nint)reference + 0) = 0L;
    }

    internal static unsafe void ReleaseEventLinkParameters(COCKEventLinkParameters* self)
    {
    }

    /// <summary>
    /// Reinterprets both mode objects as COCKEventModeParameters and delegates to the parameters
    /// assignment; returning self allows assignments to be chained.
    /// </summary>
    internal static unsafe COCKEventMode* AssignEventMode(COCKEventMode* self, COCKEventMode* rhs)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        AssignEventModeParameters((COCKEventModeParameters*)(nint)self, (COCKEventModeParameters*)(nint)rhs);
        return self;
    }

    internal static unsafe void ReleaseEventModeParameters(COCKEventModeParameters* self)
    {
    }

    internal static unsafe COCKEventModeParameters* AssignEventModeParameters(COCKEventModeParameters* self, COCKEventModeParameters* rhs)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        return self;
    }

    internal static unsafe void ValidateEventModeAssign(COCKEventModeParameters* self, COCKEventModeParameters* rhs)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// After the null check this always returns false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsEventRequestPending(COCKEventRequest* self)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        return false;
    }

    internal static unsafe void OnLinkClientStateChanged(COCKLink* self, tagCLIENTSTATE OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnLinkErrorCodeChanged(COCKLink* self, int OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnLinkEnabledChanged(COCKLink* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnLinkActiveChanged(COCKLink* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnLinkConnectedChanged(COCKLink* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnLinkSecureChanged(COCKLink* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// After the null check this always returns true, whatever ClientHandle is.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsLinkClientHandle(COCKLink* self, uint ClientHandle)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        return true;
    }

    /// <summary>
    /// Works like ReleaseNativeHandle but for a COPCItemVQT pointer: mov receives the pointer and 3
    /// only when it is non-null, and the slot is zeroed in both cases.
    /// </summary>
    internal static unsafe void ReleaseNativeItem(ATL.NativeItemRef* reference)
    {
        var item = *(COPCItemVQT**)((nint)reference + 0);
        if (item != null)
        {
            mov(item, 3u);
        }
        *(long*)((nint)reference + 0) = 0L;
    }

    internal static unsafe void ReleaseNativeTag(ATL.NativeTagRef* reference)
    {
        nbu(*(void**)((nint)reference + 0));
        *(long*)((nint)reference + 0) = 0L;
    }

    internal static unsafe void ReleaseNativeToken(ATL.NativeTokenRef* reference)
    {
        nbu(*(void**)((nint)reference + 0));
        *(long*)((nint)reference + 0) = 0L;
    }

    internal static unsafe void ReleaseNativeCookie(ATL.NativeCookieRef* reference)
    {
        nbu(*(void**)((nint)reference + 0));
        *(long*)((nint)reference + 0) = 0L;
    }

    internal static unsafe void ReleaseLinkParameters(COCKLinkParameters* self)
    {
    }

    internal static unsafe void ResetLinkParameters(COCKLinkParameters* self)
    {
    }

    internal static unsafe COCKLinkParameters* AssignLinkParameters(COCKLinkParameters* self, COCKLinkParameters* rhs)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        return self;
    }

    internal static unsafe void ReleaseNativeAddress(ATL.NativeAddressRef* reference)
    {
        nbu(*(void**)((nint)reference + 0));
        *(long*)((nint)reference + 0) = 0L;
    }

    /// <summary>
    /// Reinterprets both objects as COCKModeParameters; AssignModeParameters in turn hands them to
    /// mvm as CClientParameters, so the assignment itself happens in mvm and self comes back for
    /// chaining.
    /// </summary>
    internal static unsafe COCKMode* AssignMode(COCKMode* self, COCKMode* rhs)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        AssignModeParameters((COCKModeParameters*)(nint)self, (COCKModeParameters*)(nint)rhs);
        return self;
    }

    internal static unsafe void ReleaseModeParameters(COCKModeParameters* self)
    {
    }

    internal static unsafe COCKModeParameters* AssignModeParameters(COCKModeParameters* self, COCKModeParameters* rhs)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
        mvm((CClientParameters*)(nint)self, (CClientParameters*)(nint)rhs);
        return self;
    }

    internal static unsafe void OnTopicLinkStateChanged(COCKTopic* self, tagOCKLINKSTATE OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnTopicValueChanged(COCKTopic* self, CVTQ* OldVTQ, int OldErrorCode)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnTopicSequenceChanged(COCKTopic* self, long OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnTopicFlagChanged(COCKTopic* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool OldValue)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnTopicErrorRaised(COCKTopic* self, uint MaxAge, int ErrorCode, IErrorInfo* pErrorInfo)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnTopicErrorCleared(COCKTopic* self, uint MaxAge, int ErrorCode, IErrorInfo* pErrorInfo)
    {
        if (self == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void ReleaseTopicParameters(COCKTopicParameters* self)
    {
    }

    /// <summary>
    /// Turns PendingHandle back into a GCHandle through GCHandle.FromIntPtr and returns it boxed,
    /// or returns null when no pending handle is stored.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe System.ValueType GetStoredHandleValue()
    {
        if (PendingHandle != null)
        {
            var pointer = new System.IntPtr(PendingHandle);
            return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(pointer);
        }
        return (System.ValueType)null;
    }

    /// <summary>
    /// PendingHandle is set to null before SetLockObject receives the new value.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void SetStoredHandleValue(object value)
    {
        PendingHandle = null;
        SetLockObject(value);
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool HasStoredHandle()
    {
        // The result is true exactly when GetLockObject returns non-null; the int-to-byte step
        // adds no further condition.
        int found;
        if (GetLockObject() == null)
        {
            found = 0;
        }
        else
        {
            found = 1;
        }

        return (byte)(found) != 0;
    }

    /// <summary>
    /// Reference-counts the shared lock object. When none exists, a fresh object is stored and
    /// LockDepth is reset to 0, and every caller then adds one; for example, two nested calls
    /// starting with no object leave LockDepth at 2.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void EnsureLockInitialized()
    {
        if (!HasStoredHandle())
        {
            SetStoredHandleValue((object)new object());
            LockDepth = 0;
        }
        LockDepth++;
    }

    /// <summary>
    /// Undoes one EnsureLockInitialized, and ReleaseLockObject runs when the count reaches 0. Calls
    /// must pair exactly: starting from 2, the object is released on the second call.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void DecrementLockDepth()
    {
        LockDepth--;
        if (LockDepth == 0)
        {
            ReleaseLockObject();
        }
    }

    /// <summary>
    /// Enter and Exit lock on whatever GetLockObject returns, so an object must already be stored,
    /// and under Monitor's rules each Exit must come from the thread that entered.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void EnterLock()
    {
        System.Threading.Monitor.Enter((object)GetLockObject());
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ExitLock()
    {
        System.Threading.Monitor.Exit((object)GetLockObject());
    }

    /// <summary>
    /// Enters the monitor only when a lock object exists and reports whether it did; TryExitLock
    /// applies the same test before exiting.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        var entered = false;
        if (HasStoredHandle())
        {
            EnterLock();
            entered = true;
        }
        return entered;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        var exited = false;
        if (HasStoredHandle())
        {
            ExitLock();
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Increments the lock depth, creating the object if needed, then reports whether an object now
    /// exists; EndInitialization is the matching decrement.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool BeginInitialization()
    {
        EnsureLockInitialized();
        return HasStoredHandle();
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void EndInitialization()
    {
        DecrementLockDepth();
    }

    /// <summary>
    /// Sets up the module's exit-callback list, but only when BeginInitialization reports a lock
    /// object; otherwise nothing is allocated and 0 is returned.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        bool expected = true;
        int result = 0;
        if (BeginInitialization() == expected)
        {
            var buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            // The unmanaged buffer's address is stored encoded by EncodePointer, and begin equal
            // to end marks an empty list. Its 256 bytes hold 32 eight-byte function-pointer slots,
            // which is the size recorded below.
            __onexitbegin_m = (delegate*<void>*)(nint)EncodePointer((void*)buffer);
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32uL;
            result = 1;
        }
        // Returns 1 after a successful setup and 0 when BeginInitialization returned false.
        return result;
    }

    /// <summary>
    /// Performs the same setup for the app-domain exit list, but returns 1 even when
    /// BeginInitialization is false, in which case the list fields are left unchanged.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        bool expected = true;
        if (BeginInitialization() == expected)
        {
            var buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)(nint)EncodePointer((void*)buffer);
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }
        return 1;
    }

    /// <summary>
    /// Each Throw helper always throws; the nested variant keeps both the original failure and the
    /// exception raised while handling it.
    /// </summary>
    internal static void ThrowNestedLoadException(System.Exception innerException, System.Exception nestedException)
    {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void ThrowLoadExceptionWithInner(string errorMessage, System.Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to ModuleUninitializer; RegisterUnloadEvents uses this to attach
    /// OnUnloadEvent.
    /// </summary>
    internal static void RegisterUnloadHandler(System.EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Native DllMain reasons 0 and 1 give false, and every other value gives true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        var reason = __scrt_native_dllmain_reason;
        switch (reason)
        {
            case 0:
            case 1:
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The cookie is not read, and the method always returns 0.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe int KeepCookieAlive(void* cookie)
    {
        System.GC.KeepAlive((object)int.MaxValue);
        return 0;
    }

    /// <summary>
    /// Since &amp;&amp; binds tighter than ||, the test reads (nak() and not hoh) or (nal() and not
    /// hon and startup state 0). Example: nak true with hoh false gives true whatever follows; nak
    /// false, nal true, hon false and state 1 gives false.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ShouldRunNativeExit()
    {
        int result;
        if (nak() && !hoh || nal() && !hon && (int)(__scrt_current_native_startup_state) == 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return (byte)(result) != 0;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsLoadSucceeded()
    {
        return (bool)(hof);
    }

    /// <summary>
    /// Each Reset helper zeros one static field. Clearing Generation makes OnUnloadEvent skip its
    /// work, and clearing InitState lets its exchange succeed again.
    /// </summary>
    internal static void ResetUnloadRegistered()
    {
        Generation = 0;
    }

    internal static void ResetUnloadStarted()
    {
        InitState = 0;
    }

    internal static void ResetExitPending()
    {
        ExitPending = false;
    }

    internal static void ResetRegistrationProgress()
    {
        ProgressBackup = 0;
    }

    internal static void ResetStartupProgress()
    {
        ProgressCurrent = 0;
    }

    internal static void ResetUnloadProgress()
    {
        ProgressPending = 0;
    }

    internal static void ResetShutdownProgress()
    {
        ProgressNext = 0;
    }

    /// <summary>
    /// The app-domain failure text is stored before nao runs, so the cell holds that text if nao
    /// fails.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe void OnAppDomainInitFailed(CrtImplementationDetails.LanguageSupport* support)
    {
        SetHandleMessage((HandleCell*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        nao();
    }

    /// <summary>
    /// The message is set before registration, so the cell describes this step if
    /// RegisterUnloadHandler throws.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void RegisterUnloadEvents(CrtImplementationDetails.LanguageSupport* support)
    {
        SetHandleMessage((HandleCell*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUnloadHandler(new System.EventHandler(OnUnloadEvent));
    }

    /// <summary>
    /// Forwards to _app_exit_callback; both unload paths call this before their last-domain nbf
    /// step.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static void NotifyAppExit()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// _exit_callback runs first, then hoh is cleared. _cexit and the reset of the startup state
    /// run only while hok is set, and clearing hok there makes a second call skip them; hon is
    /// cleared in every case.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe int OnNativeExit(void* cookie)
    {
        _exit_callback();
        hoh = false;
        if (hok)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            hok = false;
        }
        hon = false;
        return 0;
    }

    /// <summary>
    /// Interlocked.Exchange sets InitState to 1, and only the caller that saw 0 proceeds, provided
    /// Generation is non-zero. Example: with LoadedDomainCount at 1, the decrement reaches 0,
    /// NotifyAppExit runs, and then nbf runs.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    internal static void OnUnloadEvent(object sender, System.EventArgs args)
    {
        if (Generation != 0 && System.Threading.Interlocked.Exchange(ref InitState, 1) == 0)
        {
            var last = System.Threading.Interlocked.Decrement(ref LoadedDomainCount) == 0;
            NotifyAppExit();
            if ((byte)(last ? 1 : 0) != 0)
            {
                nbf();
            }
        }
    }

    /// <summary>
    /// Undoes LoadModuleCore's increment after a failed load, using the same last-count check as
    /// OnUnloadEvent; any exception raised here is rethrown as a nested load exception carrying
    /// innerException.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void HandleUnloadFailure(CrtImplementationDetails.LanguageSupport* support, System.Exception innerException)
    {
        try
        {
            bool last = (byte)(System.Threading.Interlocked.Decrement(ref LoadedDomainCount) == 0 ? 1 : 0) != 0;
            NotifyAppExit();
            if (last)
            {
                nbf();
            }
        }
        catch (System.Exception nested)
        {
            ThrowNestedLoadException(innerException, nested);
        }
        catch
        {
            // This second catch passes null as the nested exception.
            ThrowNestedLoadException(innerException, (System.Exception)null);
        }

    }

    /// <summary>
    /// The context helpers treat LanguageSupport as a HandleCell; allocation returns the same
    /// pointer it was given.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* AllocateContextHandle(CrtImplementationDetails.LanguageSupport* support)
    {
        AllocateGcHandle((HandleCell*)support);
        return support;
    }

    [System.Security.SecurityCritical]
    internal static unsafe void FreeContextHandle(CrtImplementationDetails.LanguageSupport* support)
    {
        FreeGcHandle((HandleCell*)support);
    }

    /// <summary>
    /// Sets the default failure text first, then increments LoadedDomainCount inside the finally of
    /// an empty try within a constrained region, so the increment is not cut short; nbc performs
    /// the remaining load work.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void LoadModuleCore(CrtImplementationDetails.LanguageSupport* support)
    {
        bool counted = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetHandleMessage((HandleCell*)support, "The C++ module failed to load.\n");
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref LoadedDomainCount);
                // counted records that the increment happened, so the catch blocks undo it through
                // HandleUnloadFailure only when it was actually taken.
                counted = true;
            }
            nbc(support);
        }
        catch (System.Exception innerException)
        {
            if (counted)
            {
                HandleUnloadFailure(support, innerException);
            }
            // GetHandleMessage returns the last text stored in the cell, so any later
            // SetHandleMessage, such as RegisterUnloadEvents', decides the reported message.
            ThrowLoadExceptionWithInner(GetHandleMessage((HandleCell*)support), innerException);
        }
        catch
        {
            if (counted)
            {
                HandleUnloadFailure(support, (System.Exception)null);
            }
            ThrowLoadExceptionWithInner(GetHandleMessage((HandleCell*)support), (System.Exception)null);
        }

    }

    /// <summary>
    /// The cell's first eight bytes hold a GCHandle as an IntPtr. Get reads its Target as a string,
    /// and Set replaces the Target and returns the cell; both need AllocateGcHandle to have run.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetHandleMessage(HandleCell* cell)
    {
        var pointer = new System.IntPtr(*(void**)((nint)cell + 0));
        var handle = (System.Runtime.InteropServices.GCHandle)pointer;
        return (string)handle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe HandleCell* SetHandleMessage(HandleCell* cell, string value)
    {
        var pointer = new System.IntPtr(*(void**)((nint)cell + 0));
        var handle = (System.Runtime.InteropServices.GCHandle)pointer;
        handle.Target = (object)value;
        return cell;
    }

    /// <summary>
    /// Frees the GCHandle and then zeros the slot, so Get and Set need a new AllocateGcHandle
    /// before the cell is used again.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeGcHandle(HandleCell* cell)
    {
        var pointer = new System.IntPtr(*(void**)((nint)cell + 0));
        var handle = (System.Runtime.InteropServices.GCHandle)pointer;
        handle.Free();
        *(long*)((nint)cell + 0) = 0L;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target, so GetHandleMessage yields null until
    /// SetHandleMessage stores text.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe HandleCell* AllocateGcHandle(HandleCell* cell)
    {
        var pointer = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *(void**)((nint)cell + 0) = (void*)pointer;
        return cell;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a metadata token, resolves it to a method in the module that
    /// contains ThisModule, and returns that method's native entry point; ResolveMethodHandle
    /// throws for a token it cannot resolve.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        System.IntPtr functionPointer;
        System.RuntimeMethodHandle methodHandle;
        var module = GetThisModuleHandle();
        // The int cast keeps only the low 32 bits of the pointer value, which is where the token
        // sits.
        methodHandle = module.ResolveMethodHandle((int)(nint)methodToken);
        functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)(nint)functionPointer;
    }
}
