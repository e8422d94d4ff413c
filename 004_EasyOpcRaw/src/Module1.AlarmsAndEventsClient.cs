/*
 * Native-layout helpers for an OPC alarms-and-events client. They work on raw pointers at fixed
 * byte offsets. Creation methods allocate a fixed-size block with @new and run a constructor
 * inside try/finally, so the block goes to ___CxxCallUnwindDelDtor if construction throws; the
 * result is then checked along with status codes. Queue callbacks keep a high-water mark in int
 * slot 31 from the count in slot 6, and queue-object callbacks also forward to a cookie in slot
 * 32. Other members serialize element arrays in bounded blocks, push released list nodes onto a
 * chain, drain queues under a critical section and set or copy parameter fields.
 */
#pragma warning disable 436
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Largest element count per archive call. 536870911 elements times 4 bytes is 2147483644, so
    /// the byte count fits in a signed 32-bit value and the cursor step cast to int stays positive.
    /// </summary>
    private const uint MaxElementsPerBlock = 536870911U;

    internal static unsafe CMachine* CreateMachine(COCKConsumerBase* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        COCKMachine* machine = (COCKMachine*)@new(316U);
        // constructed stays false when ksz throws, so the finally block passes the raw block to
        // the unwind deleter instead of leaving it allocated.
        bool constructed = false;
        COCKMachine* result;
        try
        {
            if (machine != null)
                result = ksz(machine, 1);
            else
                result = null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)machine);
        }
        return (CMachine*)result;
    }

    /// <summary>
    /// Moves nCount 4-byte elements through the archive in blocks of at most MaxElementsPerBlock.
    /// Loading raises AfxThrowArchiveException(3, 0) when lcd returns fewer bytes than requested.
    /// Example: nCount 600000000 runs as a block of 536870911 elements (2147483644 bytes), then a
    /// block of 63129089 elements (252516356 bytes).
    /// </summary>
    private static unsafe void SerializeDwordBlocks(CArchive* ar, void* pElements, int nCount)
    {
        // A null buffer is accepted only when there is nothing to transfer; with nCount 0 the loop
        // body never runs.
        if (nCount != 0 && pElements == null)
            AfxThrowInvalidArgException();

        // Bit 0 of the int at offset 24 of the archive selects the direction: clear means store
        // via lce, set means load via lcd.
        bool storing = (*(int*)((nint)ar + 24) & 1) == 0;
        uint remaining = (uint)nCount;
        byte* cursor = (byte*)pElements;
        while (remaining > 0)
        {
            uint count = remaining < MaxElementsPerBlock ? remaining : MaxElementsPerBlock;
            // Shifting left by 2 gives the byte size of 4-byte elements; the block cap keeps the
            // result below 2^31.
            uint nBytes = count << 2;
            if (storing)
            {
                lce(ar, (void*)cursor, nBytes);
            }
            else if (lcd(ar, (void*)cursor, nBytes) != nBytes)
            {
                AfxThrowArchiveException(3, 0);
                return;
            }

            remaining -= count;
            // The cursor advances by exactly the bytes just moved, so the next block starts where
            // this one ended.
            cursor += (int)(count * 4U);
        }
    }

    /// <summary>
    /// Hands the pointer array to SerializeDwordBlocks, which moves nCount times 4 bytes.
    /// </summary>
    internal static unsafe void SerializeAttributeElementPointers(CArchive* ar, COCKEventAttributeElement** pElements, int nCount)
    {
        SerializeDwordBlocks(ar, (void*)pElements, nCount);
    }

    internal static unsafe void DestroyAttributeQueueObject(ib* e)
    {
        // Adding 132 and subtracting 4 nets to e + 128, the same address DestroyAttributeQueue
        // passes to kdo.
        ib* queue = (ib*)((nint)e + 132);
        kdo((hl*)((nint)queue - 4) /* Base class at offset -4 */);
    }

    internal static unsafe void DestroyConditionQueueObject(ic* e)
    {
        // Nets to e + 128, matching the address DestroyConditionQueue passes to kdc.
        ic* queue = (ic*)((nint)e + 132);
        kdc((hj*)((nint)queue - 4) /* Base class at offset -4 */);
    }

    internal static unsafe void DestroyEventQueueObject(id* e)
    {
        // Nets to e + 128, matching the address DestroyEventQueue passes to kcq.
        id* queue = (id*)((nint)e + 132);
        kcq((hh*)((nint)queue - 4) /* Base class at offset -4 */);
    }

    internal static unsafe void EventClientBaseCallFirst(COCKEventClient* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        // The pointer is reinterpreted as COCKClientBase with no offset change.
        jvn((COCKClientBase*)e);
    }

    internal static unsafe void EventClientBaseCallSecond(COCKEventClient* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        jvo((COCKClientBase*)e);
    }

    /// <summary>
    /// gkt handles the old state first. The new state is read from offset 32 afterwards, so kac
    /// receives whatever value sits there once gkt has returned.
    /// </summary>
    internal static unsafe void OnEventClientStateChanged(COCKEventClient* e, tagCLIENTSTATE OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();

        gkt((CAbstractClient*)e, OldValue);
        tagCLIENTSTATE NewValue = (tagCLIENTSTATE)(*(int*)((nint)e + 32));
        kac(e, NewValue);
    }

    internal static unsafe void OnEventClientActiveChanged(COCKEventClient* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        CAbstractClient* client = (CAbstractClient*)e;
        // gld gets the previous flag first; kae runs only when gmd then reports true.
        gld(client, OldValue);
        if (gmd(client))
            kae(e);
    }

    internal static unsafe void OnEventClientTimeChanged(COCKEventClient* e, _FILETIME OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();
    }

    /// <summary>
    /// Allocates 372 bytes and constructs them with keb(memory, 0, 1). It throws if construction
    /// yielded null or if hjd on the sub-object at offset 24 returns a negative status, so a
    /// successful return carries a non-null link.
    /// </summary>
    internal static unsafe COCKEventLink* CreateEventLink(COCKEventClient* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();

        ATL.rp* memory = (ATL.rp*)@new(372U);
        bool constructed = false;
        ATL.rp* link;
        try
        {
            if (memory != null)
                link = keb(memory, 0, 1);
            else
                link = null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)memory);
        }

        if (link == null)
            AfxThrowInvalidArgException();

        // A negative hjd result is treated as failure, following the HRESULT sign convention.
        if (hjd((ATL.ei*)((nint)link + 24)) < 0)
            AfxThrowInvalidArgException();

        return (COCKEventLink*)link;
    }

    internal static unsafe void OnEventClientRequestedLocalIdChanged(COCKEventClient* e, int OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();

        // gqj processes the old value before the current local id is read from offset 188.
        gqj((CClient*)e, OldValue);
        int localId = *(int*)((nint)e + 188);
        // Only a negative id triggers kby, which also receives the int at offset 192; zero and
        // positive ids stop here.
        if (localId < 0)
            kby(e, localId, *(int*)((nint)e + 192));
    }

    /// <summary>
    /// Keeps a high-water mark: int slot 6 holds the current count and slot 31 the largest seen.
    /// Example: counts 3, then 7, then 5 leave slot 31 at 7.
    /// </summary>
    internal static unsafe void OnEventQueueSizeChanged(hh* e, int OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        int peakSize;
        int NewValue;
        NewValue = ((int*)e)[6];
        peakSize = ((int*)e)[31];
        if (NewValue > peakSize)
            ((int*)e)[31] = NewValue;
    }

    internal static unsafe void OnEventQueueElementAdded(hh* e, hi* Element)
    {
    }

    internal static unsafe void OnEventQueueElementRemoved(hh* e, hi* Element)
    {
    }

    /// <summary>
    /// After kfg runs, the count in int slot 6 must be zero; any element left behind raises an
    /// invalid-argument exception.
    /// </summary>
    internal static unsafe void EmptyEventQueue(hh* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        kfg(e);
        if (((int*)e)[6] != 0)
            AfxThrowInvalidArgException();
    }

    internal static unsafe void OnEventQueueFlagChanged(hh* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnEventQueueObjectFlagChanged(id* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    /// <summary>
    /// Applies the same high-water update as the plain queue. When slot 32 holds a nonzero cookie,
    /// gcg then receives that cookie and the current count read as unsigned.
    /// </summary>
    internal static unsafe void OnEventQueueObjectSizeChanged(id* e, int OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        int peakSize;
        int NewValue;
        NewValue = ((int*)e)[6];
        peakSize = ((int*)e)[31];
        if (NewValue > peakSize)
            ((int*)e)[31] = NewValue;

        int dwCookie = ((int*)e)[32];
        // A zero cookie means nobody is registered, so the size notification is skipped.
        if (dwCookie != 0)
            gcg(dwCookie, ((uint*) e)[6]);
    }

    /// <summary>
    /// Forwards an addition to gce using the cookie in slot 32; the Element pointer itself is not
    /// passed on.
    /// </summary>
    internal static unsafe void OnEventQueueObjectElementAdded(id* e, hi* Element)
    {
        int dwCookie;
        dwCookie = ((int*)e)[32];
        if (dwCookie != 0)
            gce(dwCookie);
    }

    /// <summary>
    /// Removal counterpart: gcf gets the cookie when it is nonzero.
    /// </summary>
    internal static unsafe void OnEventQueueObjectElementRemoved(id* e, hi* Element)
    {
        int dwCookie;
        dwCookie = ((int*)e)[32];
        if (dwCookie != 0)
            gcf(dwCookie);
    }

    /// <summary>
    /// High-water update for the condition queue: slot 31 rises to slot 6 whenever the count
    /// exceeds it.
    /// </summary>
    internal static unsafe void OnConditionQueueSizeChanged(hj* e, int OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        int peakSize;
        int NewValue;
        NewValue = ((int*)e)[6];
        peakSize = ((int*)e)[31];
        if (NewValue > peakSize)
            ((int*)e)[31] = NewValue;
    }

    internal static unsafe void OnConditionQueueElementAdded(hj* e, hk* Element)
    {
    }

    internal static unsafe void OnConditionQueueElementRemoved(hj* e, hk* Element)
    {
    }

    /// <summary>
    /// Throws if kfj leaves a nonzero count in slot 6.
    /// </summary>
    internal static unsafe void EmptyConditionQueue(hj* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        kfj(e);
        if (((int*)e)[6] != 0)
            AfxThrowInvalidArgException();
    }

    internal static unsafe void OnConditionQueueFlagChanged(hj* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnConditionQueueObjectFlagChanged(ic* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    /// <summary>
    /// Peak update followed by a cookie notification through gcg, in the same order as the event
    /// queue object.
    /// </summary>
    internal static unsafe void OnConditionQueueObjectSizeChanged(ic* e, int OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        int peakSize;
        int NewValue;
        NewValue = ((int*)e)[6];
        peakSize = ((int*)e)[31];
        if (NewValue > peakSize)
            ((int*)e)[31] = NewValue;

        int dwCookie = ((int*)e)[32];
        if (dwCookie != 0)
            gcg(dwCookie, ((uint*) e)[6]);
    }

    internal static unsafe void OnConditionQueueObjectElementAdded(ic* e, hk* Element)
    {
        int dwCookie;
        dwCookie = ((int*)e)[32];
        if (dwCookie != 0)
            gce(dwCookie);
    }

    internal static unsafe void OnConditionQueueObjectElementRemoved(ic* e, hk* Element)
    {
        int dwCookie;
        dwCookie = ((int*)e)[32];
        if (dwCookie != 0)
            gcf(dwCookie);
    }

    /// <summary>
    /// High-water update for the attribute queue, using the same slots 6 and 31.
    /// </summary>
    internal static unsafe void OnAttributeQueueSizeChanged(hl* e, int OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        int peakSize;
        int NewValue;
        NewValue = ((int*)e)[6];
        peakSize = ((int*)e)[31];
        if (NewValue > peakSize)
            ((int*)e)[31] = NewValue;
    }

    internal static unsafe void OnAttributeQueueElementAdded(hl* e, hm* Element)
    {
    }

    internal static unsafe void OnAttributeQueueElementRemoved(hl* e, hm* Element)
    {
    }

    /// <summary>
    /// Throws if kfl leaves a nonzero count in slot 6.
    /// </summary>
    internal static unsafe void EmptyAttributeQueue(hl* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        kfl(e);
        if (((int*)e)[6] != 0)
            AfxThrowInvalidArgException();
    }

    internal static unsafe void OnAttributeQueueFlagChanged(hl* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static unsafe void OnAttributeQueueObjectFlagChanged(ib* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    /// <summary>
    /// Peak update followed by gcg with the slot 32 cookie when that cookie is nonzero.
    /// </summary>
    internal static unsafe void OnAttributeQueueObjectSizeChanged(ib* e, int OldValue)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        int peakSize;
        int NewValue;
        NewValue = ((int*)e)[6];
        peakSize = ((int*)e)[31];
        if (NewValue > peakSize)
            ((int*)e)[31] = NewValue;

        int dwCookie = ((int*)e)[32];
        if (dwCookie != 0)
            gcg(dwCookie, ((uint*) e)[6]);
    }

    internal static unsafe void OnAttributeQueueObjectElementAdded(ib* e, hm* Element)
    {
        int dwCookie;
        dwCookie = ((int*)e)[32];
        if (dwCookie != 0)
            gce(dwCookie);
    }

    internal static unsafe void OnAttributeQueueObjectElementRemoved(ib* e, hm* Element)
    {
        int dwCookie;
        dwCookie = ((int*)e)[32];
        if (dwCookie != 0)
            gcf(dwCookie);
    }

    /// <summary>
    /// Clears only the first 4 bytes of the element; the rest is left untouched.
    /// </summary>
    internal static unsafe void ResetAttributeElement(hm* e)
    {
        *(int*)e = 0;
    }

    internal static unsafe void ResetConditionElement(hk* e)
    {
        *(int*)e = 0;
    }

    internal static unsafe void ResetEventElement(hi* e)
    {
        *(int*)e = 0;
    }

    internal static unsafe void DestroyEventQueue(hh* e)
    {
        // e + 128 is the address DestroyEventQueueObject reaches through 132 - 4.
        kcq((hh*)((nint)e + 128) /* Base class at offset 128 */);
    }

    internal static unsafe void DestroyConditionQueue(hj* e)
    {
        kdc((hj*)((nint)e + 128) /* Base class at offset 128 */);
    }

    internal static unsafe void DestroyAttributeQueue(hl* e)
    {
        kdo((hl*)((nint)e + 128) /* Base class at offset 128 */);
    }

    /// <summary>
    /// Tears down in two steps: kea on offset 152, then hbn on the subscription parameters at
    /// offset 336.
    /// </summary>
    internal static unsafe void DestroyEventLinkObject(ATL.rp* e)
    {
        kea((ATL.rp*)((nint)e + 152) /* Base class at offset 152 */);
        hbn((COPCEventSubscriptionParameters*)((nint)e + 336));
    }

    /// <summary>
    /// Each attribute element is transferred as one 4-byte unit.
    /// </summary>
    internal static unsafe void SerializeAttributeElements(CArchive* ar, hm* pElements, int nCount)
    {
        SerializeDwordBlocks(ar, (void*)pElements, nCount);
    }

    internal static unsafe void SerializeConditionElements(CArchive* ar, hk* pElements, int nCount)
    {
        SerializeDwordBlocks(ar, (void*)pElements, nCount);
    }

    internal static unsafe void SerializeEventElements(CArchive* ar, hi* pElements, int nCount)
    {
        SerializeDwordBlocks(ar, (void*)pElements, nCount);
    }

    /// <summary>
    /// Walks the chain starting at offset 4, following each node's first word, and calls kdt on the
    /// payload 8 bytes into each node. The fields at 12, 16, 8 and 4 are then zeroed. An empty
    /// chain skips the walk but still gets every reset.
    /// </summary>
    internal static unsafe void RemoveAllAttributeElements(gz* e)
    {
        gz.CNode* node;
        node = *(gz.CNode**)((nint)e + 4);
        if (node != null)
        {
            do
            {
                kdt((hm*)((nint)node + 8));
                node = *(gz.CNode**)node;
            }
            while (node != null);
        }
        *(int*)((nint)e + 12) = 0;
        *(int*)((nint)e + 16) = 0;
        *(int*)((nint)e + 8) = 0;
        *(int*)((nint)e + 4) = 0;
        // lbo must receive the CPlex pointer before offset 20 is cleared; clearing it first would
        // lose the only reference.
        lbo(*(CPlex**)((nint)e + 20));
        *(int*)((nint)e + 20) = 0;
    }

    /// <summary>
    /// Same walk-and-reset sequence, with kdh run on each payload.
    /// </summary>
    internal static unsafe void RemoveAllConditionElements(hb* e)
    {
        hb.CNode* node;
        node = *(hb.CNode**)((nint)e + 4);
        if (node != null)
        {
            do
            {
                kdh((hk*)((nint)node + 8));
                node = *(hb.CNode**)node;
            }
            while (node != null);
        }
        *(int*)((nint)e + 12) = 0;
        *(int*)((nint)e + 16) = 0;
        *(int*)((nint)e + 8) = 0;
        *(int*)((nint)e + 4) = 0;
        lbo(*(CPlex**)((nint)e + 20));
        *(int*)((nint)e + 20) = 0;
    }

    /// <summary>
    /// Same walk-and-reset sequence, with kcv run on each payload.
    /// </summary>
    internal static unsafe void RemoveAllEventElements(hc* e)
    {
        hc.CNode* node;
        node = *(hc.CNode**)((nint)e + 4);
        if (node != null)
        {
            do
            {
                kcv((hi*)((nint)node + 8));
                node = *(hc.CNode**)node;
            }
            while (node != null);
        }
        *(int*)((nint)e + 12) = 0;
        *(int*)((nint)e + 16) = 0;
        *(int*)((nint)e + 8) = 0;
        *(int*)((nint)e + 4) = 0;
        lbo(*(CPlex**)((nint)e + 20));
        *(int*)((nint)e + 20) = 0;
    }

    /// <summary>
    /// Returns 0 when kga reports 0. When kga reports 1, kfz fills Element and the method returns
    /// 1. Any other wait result throws, and Element is written only in the 1 case.
    /// </summary>
    internal static unsafe int WaitForConditionElement(hj* e, uint Timeout, hk* Element)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        int waitResult;
        waitResult = kga(e, Timeout);
        if (waitResult == 0)
            return 0;

        if (waitResult != 1)
            AfxThrowInvalidArgException();
        kfz(e, Element);
        return 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ContainsSubscriptionHandle(hp* e, uint Handle)
    {
        if (e == null)
            AfxThrowInvalidArgException();
            
        int found;
        // The lookup by kfo runs between ghu and ghv on the critical section at offset 28. The
        // answer is captured in found so the section is left before returning.
        ghu((CSynCriticalSection*)((nint)e + 28));
        if (kfo((gx*)e, Handle) == 0)
        {
            found = 0;
        }
        else
        {
            found = 1;
        }
        ghv((CSynCriticalSection*)((nint)e + 28));
        return (byte)found != 0;
    }

    /// <summary>
    /// Holds the critical section at offset 80 while calling kgi as long as int slot 28 is nonzero.
    /// </summary>
    internal static unsafe void DrainEventQueue(hh* e)
    {
        int* fields = (int*)e;
        ghu((CSynCriticalSection*)((nint)e + 80));
        if ((nint)e + 12 == 0)
            AfxThrowInvalidArgException();
        
        // When slot 28 equals slot 4 it is zeroed before the call, so the loop ends after that kgi
        // unless kgi sets slot 28 again.
        while (fields[28] != 0)
        {
            if (fields[28] == fields[4])
            {
                fields[28] = 0;
            }
            // Reaching a zero count in slot 6 while slot 28 is still nonzero raises an
            // invalid-argument exception.
            if (fields[6] == 0)
            {
                AfxThrowInvalidArgException();
                break;
            }
                
            kgi(e);
        }

        if ((nint)e + 12 == 0)
            AfxThrowInvalidArgException();
            
        ghv((CSynCriticalSection*)((nint)e + 80));
    }

    /// <summary>
    /// Drains the condition queue with kgk under the same slot 28, slot 4 and slot 6 rules.
    /// </summary>
    internal static unsafe void DrainConditionQueue(hj* e)
    {
        int* fields = (int*)e;
        ghu((CSynCriticalSection*)((nint)e + 80));
        if ((nint)e + 12 == 0)
            AfxThrowInvalidArgException();
            
        while (fields[28] != 0)
        {
            if (fields[28] == fields[4])
            {
                fields[28] = 0;
            }
            if (fields[6] == 0)
            {
                AfxThrowInvalidArgException();
                break;
            }
                
            kgk(e);
        }

        if ((nint)e + 12 == 0)
            AfxThrowInvalidArgException();
            
        ghv((CSynCriticalSection*)((nint)e + 80));
    }

    /// <summary>
    /// Drains the attribute queue with kgm under the same slot rules.
    /// </summary>
    internal static unsafe void DrainAttributeQueue(hl* e)
    {
        int* fields = (int*)e;
        ghu((CSynCriticalSection*)((nint)e + 80));
        if ((nint)e + 12 == 0)
            AfxThrowInvalidArgException();
        
        while (fields[28] != 0)
        {
            if (fields[28] == fields[4])
            {
                fields[28] = 0;
            }
            if (fields[6] == 0)
            {
                AfxThrowInvalidArgException();
                break;
            }
                
            kgm(e);
        }

        if ((nint)e + 12 == 0)
            AfxThrowInvalidArgException();
            
        ghv((CSynCriticalSection*)((nint)e + 80));
    }

    /// <summary>
    /// Runs kdt on the node payload at offset 8. The node is then pushed onto the chain headed at
    /// offset 16 by storing the old head in its first word, and the count at offset 12 is
    /// decremented. Example: when a count of 1 drops to 0, RemoveAllAttributeElements resets the
    /// whole container, including the block at offset 20.
    /// </summary>
    internal static unsafe void FreeAttributeNode(gz* e, gz.CNode* A_0)
    {
        int remaining;
        kdt((hm*)((nint)A_0 + 8));
        *(gz.CNode**)A_0 = *(gz.CNode**)((nint)e + 16);
        *(gz.CNode**)((nint)e + 16) = A_0;
        remaining = *(int*)((nint)e + 12) - 1;
        *(int*)((nint)e + 12) = remaining;
        if (remaining == 0)
            RemoveAllAttributeElements(e);
    }

    /// <summary>
    /// Same release sequence for condition nodes, with kdh on the payload and a full reset when the
    /// count reaches zero.
    /// </summary>
    internal static unsafe void FreeConditionNode(hb* e, hb.CNode* A_0)
    {
        int remaining;
        kdh((hk*)((nint)A_0 + 8));
        *(hb.CNode**)A_0 = *(hb.CNode**)((nint)e + 16);
        *(hb.CNode**)((nint)e + 16) = A_0;
        remaining = *(int*)((nint)e + 12) - 1;
        *(int*)((nint)e + 12) = remaining;
        if (remaining == 0)
            RemoveAllConditionElements(e);
    }

    /// <summary>
    /// Same release sequence for event nodes, with kcv on the payload.
    /// </summary>
    internal static unsafe void FreeEventNode(hc* e, hc.CNode* A_0)
    {
        int remaining;
        kcv((hi*)((nint)A_0 + 8));
        *(hc.CNode**)A_0 = *(hc.CNode**)((nint)e + 16);
        *(hc.CNode**)((nint)e + 16) = A_0;
        remaining = *(int*)((nint)e + 12) - 1;
        *(int*)((nint)e + 12) = remaining;
        if (remaining == 0)
            RemoveAllEventElements(e);
    }

    internal static unsafe void InitializeEventClientParameters(COCKEventClientParameters* e)
    {
    }

    /// <summary>
    /// Writes five defaults into the int slots 7 through 3 positions before e: 1000, 1000000,
    /// 10000, 1000000, 1000000.
    /// </summary>
    internal static unsafe void SetEventClientParameterDefaults(COCKEventClientParameters* e)
    {
        ((int*)e)[-7] = 1000;
        ((int*)e)[-6] = 1000000;
        ((int*)e)[-5] = 10000;
        ((int*)e)[-4] = 1000000;
        ((int*)e)[-3] = 1000000;
    }

    /// <summary>
    /// Copies int slots 1 to 5 from rhs into e and returns e so calls can be chained; only e is
    /// null-checked.
    /// </summary>
    internal static unsafe COCKEventClientParameters* CopyEventClientParameters(COCKEventClientParameters* e, COCKEventClientParameters* rhs)
    {
        if (e == null)
            AfxThrowInvalidArgException();
            
        ((int*)e)[1] = ((int*)rhs)[1];
        ((int*)e)[2] = ((int*)rhs)[2];
        ((int*)e)[3] = ((int*)rhs)[3];
        ((int*)e)[4] = ((int*)rhs)[4];
        ((int*)e)[5] = ((int*)rhs)[5];
        return e;
    }

    /// <summary>
    /// Creates the 28-byte object stored at offset 8 on first request; later calls return the
    /// stored pointer without allocating.
    /// </summary>
    internal static unsafe ea* GetOrCreateAttribute(COCKEventConditionElement* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();

        ea** attributeSlot = (ea**)((nint)e + 8);
        if (*attributeSlot == null)
        {
            ea* attribute;
            ea* memory = (ea*)@new(28U);
            bool constructed = false;
            try
            {
                if (memory != null)
                    attribute = ges(memory);
                else
                    attribute = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)memory);
            }
            *attributeSlot = attribute;
            // The slot is written before this check, so a failed allocation leaves it null and the
            // next call tries again.
            if (attribute == null)
                AfxThrowInvalidArgException();
        }

        return *attributeSlot;
    }

    internal static unsafe COCKEventConditionState* CopyEventConditionState(COCKEventConditionState* e,
        COCKEventConditionState* EventConditionState)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        // jan copies the base state, then jbp copies the subcondition map at offset 108 of both
        // objects.
        jan((COPCEventConditionState*)e, (COPCEventConditionState*)EventConditionState);
        jbp((COPCEventSubconditionMap*)((nint)e + 108) /* Base class at offset 108 */,
            (COPCEventSubconditionMap*)((nint)EventConditionState + 108));
        return e;
    }

    /// <summary>
    /// Tears down in order at offsets 320, 628, 408, 384 and 340.
    /// </summary>
    internal static unsafe void DestroyEventConsumer(COCKEventConsumer* e)
    {
        hcq((COCKEventConsumer*)((nint)e + 320) /* Base class at offset 320 */);
        hbn((COPCEventSubscriptionParameters*)((nint)e + 628));
        CClientParameters* clientParameters;
        COCKMachineParameters* machineParameters;
        machineParameters = (COCKMachineParameters*)((nint)e + 428);
        // Subtracting 20 from offset 428 reaches the CComInstantiationParameters base at 408;
        // below, 396 minus 12 gives 384.
        fuf((CComInstantiationParameters*)((nint)machineParameters - 20) /* Base class at offset -20 */);
        clientParameters = (CClientParameters*)((nint)e + 396);
        fuf((CComInstantiationParameters*)((nint)clientParameters - 12) /* Base class at offset -12 */);
        fyc((CInitializable*)((nint)e + 340) /* Base class at offset 340 */);
    }

    /// <summary>
    /// Allocates 1228 bytes and constructs them with kig(memory, 0, 1). The result must be
    /// non-null, hjd on the sub-object at offset 248 must be non-negative, and jzw on the client
    /// must be non-negative before it is returned as CAbstractClient.
    /// </summary>
    internal static unsafe CAbstractClient* CreateEventClient(COCKEventConsumer* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        ATL.rt* client;
        ATL.rt* memory = (ATL.rt*)@new(1228U);
        bool constructed = false;
        try
        {
            if (memory != null)
                client = kig(memory, 0, 1);
            else
                client = null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)memory);
        }

        if (client == null)
            AfxThrowInvalidArgException();
            
        if (hjd((ATL.ei*)((nint)client + 248)) < 0)
            AfxThrowInvalidArgException();
            
        if (jzw((COCKEventClient*)client) < 0)
            AfxThrowInvalidArgException();
            
        return (CAbstractClient*)client;
    }

    /// <summary>
    /// Tears down in order at offsets 896, 1204, 1016, 980 (992 - 12) and 948 (952 - 4).
    /// </summary>
    internal static unsafe void DestroyEventClientObject(ATL.rt* e)
    {
        kif((ATL.rt*)((nint)e + 896) /* Base class at offset 896 */);
        hbn((COPCEventSubscriptionParameters*)((nint)e + 1204));
        gun((CMachineClient*)((nint)e + 1016) /* Base class at offset 1016 */);
        CNamed* named;
        CClientParameters* clientParameters;
        clientParameters = (CClientParameters*)((nint)e + 992);
        fuf((CComInstantiationParameters*)((nint)clientParameters - 12) /* Base class at offset -12 */);
        named = (CNamed*)((nint)e + 952);
        lcc((ATL.an*)((nint)named - 4) /* Base class at offset -4 */);
    }

    internal static unsafe void OnEventLinkErrorChanged(COCKEventLink* e, int OldErrorCode, IErrorInfo* pOldErrorInfo)
    {
        if (e == null)
            AfxThrowInvalidArgException();
    }

    internal static unsafe void AttachEventLink(COCKEventLink* e, COCKEventClient* pEventClient, IOPCEventServer* pEventServer)
    {
        if (e == null)
            AfxThrowInvalidArgException();
            
        if (pEventClient == null)
            AfxThrowInvalidArgException();
            
        if (pEventServer == null)
            AfxThrowInvalidArgException();
            
        // A nonzero slot 31 means a client is already attached, so a second attach throws.
        if (((int*)e)[31] != 0)
            AfxThrowInvalidArgException();
            
        ((int*)e)[31] = (int)pEventClient;
        // kje receives the current link state from slot 22 along with the server.
        kje(e, (tagOCKEVENTLINKSTATE)((int*)e)[22], pEventServer);
    }

    internal static unsafe void HandleEventResponse(COCKEventLink* e, COCKEventResponse* pEventResponse)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        if (pEventResponse == null)
            AfxThrowInvalidArgException();
    }

    /// <summary>
    /// e - 8 is the CFlushable view; fxq runs on e before fww runs on that view.
    /// </summary>
    internal static unsafe void FixAndFlushEventLink(COCKEventLink* e)
    {
        if ((nint)e - 8 == 0)
            AfxThrowInvalidArgException();
            
        fxq((CFixable*)e);
        fww((CFlushable*)((nint)e - 8));
    }

    internal static unsafe void OnEventLinkActiveChanged(COCKEventLink* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        // e points 172 bytes into the link; kjv gets the enclosing object. Active, filter and
        // timing changes all take this path.
        if ((byte*)((nint)e - 172) == null)
            AfxThrowInvalidArgException();
            
        kjv((COCKEventLink*)((nint)e - 172) /* Base class at offset -172 */);
    }

    internal static unsafe void OnEventLinkFilterChanged(COCKEventLink* e, COPCEventFilterParameters* OldValue)
    {
        if ((byte*)((nint)e - 172) == null)
            AfxThrowInvalidArgException();
        
        kjv((COCKEventLink*)((nint)e - 172) /* Base class at offset -172 */);
    }

    internal static unsafe void OnEventLinkTimingChanged(COCKEventLink* e, uint OldValue)
    {
        if ((byte*)((nint)e - 172) == null)
            AfxThrowInvalidArgException();
        
        kjv((COCKEventLink*)((nint)e - 172) /* Base class at offset -172 */);
    }

    internal static unsafe void NotifyEventLinkOwner(COCKEventLink* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
            
        // Slot 18 must be nonzero; kbp receives it together with e and 0.
        if (((int*)e)[18] == 0)
            AfxThrowInvalidArgException();
            
        kbp(((int*)e)[18], e, 0);
    }

    /// <summary>
    /// A zero first word means nothing is held; otherwise LeaveCriticalSection receives that word
    /// plus 4.
    /// </summary>
    internal static unsafe void LeaveLockIfHeld(ATL.sa* e)
    {
        if (*(int*)e != 0)
        {
            LeaveCriticalSection(*(int*)e + 4);
        }
    }

    internal static unsafe void DestroyEventLinkCallback(COCKEventLinkCallback* e)
    {
        kkd((COCKEventLinkCallback*)((nint)e + 32) /* Base class at offset 32 */);
    }

    internal static unsafe __MIDL___MIDL_itf_opc_ae_0262_0004* GetCallbackEventData(COCKEventLinkCallback* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
            
        // Returns the pointer stored at offset 28 without copying the data.
        return *(__MIDL___MIDL_itf_opc_ae_0262_0004**)((nint)e + 28);
    }

    /// <summary>
    /// Hands the first word to lbj and then zeroes it, so a repeated call passes 0.
    /// </summary>
    internal static unsafe void ReleaseLinkParametersSyntax(ATL.sd* e)
    {
        lbj(*(int*)e);
        *(int*)e = 0;
    }

    internal static unsafe void InitializeEventLinkParameters(COCKEventLinkParameters* e)
    {
    }

    /// <summary>
    /// Sets int slot 2 to 60000, the same slot CopyEventLinkParameters copies.
    /// </summary>
    internal static unsafe void SetEventLinkParameterDefaults(COCKEventLinkParameters* e)
    {
        ((int*)e)[2] = 60000;
    }

    internal static unsafe COCKEventLinkParameters* CopyEventLinkParameters(COCKEventLinkParameters* e,
        COCKEventLinkParameters* rhs)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        ((int*)e)[2] = ((int*)rhs)[2];
        return e;
    }

    internal static unsafe COCKEventMode* CopyEventMode(COCKEventMode* e, COCKEventMode* rhs)
    {
        if (e == null)
            AfxThrowInvalidArgException();
        
        // Delegates to CopyEventModeParameters, treating e as its parameter base.
        CopyEventModeParameters((COCKEventModeParameters*)e, (COCKEventModeParameters*)rhs);
        return e;
    }

    internal static unsafe void InitializeEventModeParameters(COCKEventModeParameters* e)
    {
    }

    internal static unsafe COCKEventModeParameters* CopyEventModeParameters(COCKEventModeParameters* e,
        COCKEventModeParameters* rhs)
    {
        if (e == null)
            AfxThrowInvalidArgException();
            
        return e;
    }

    internal static unsafe void ValidateEventModeParameters(COCKEventModeParameters* e)
    {
        if ((byte*)((nint)e - 12) == null)
            AfxThrowInvalidArgException();
    }

    internal static unsafe void AssignEventModeParameters(COCKEventModeParameters* e, COCKEventModeParameters* rhs)
    {
        if (e == null)
            AfxThrowInvalidArgException();
    }

    internal static unsafe void DestroyEventRequest(COCKEventRequest* e)
    {
        // Passes the sub-object at offset 88 to kkz.
        kkz((COCKEventRequest*)((nint)e + 88) /* Base class at offset 88 */);
    }

    /// <summary>
    /// Always reports false after the null check.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsEventRequestAsync(COCKEventRequest* e)
    {
        if (e == null)
            AfxThrowInvalidArgException();
            
        return false;
    }

    internal static unsafe void DestroyEventResponse(COCKEventResponse* e)
    {
        // Passes the sub-object at offset 144 to kle.
        kle((COCKEventResponse*)((nint)e + 144) /* Base class at offset 144 */);
    }

    internal static unsafe void DestroyEventSubscriptionParameters(COCKEventSubscriptionParameters* e)
    {
        // hbn receives the parameters at offset 188.
        hbn((COPCEventSubscriptionParameters*)((nint)e + 188));
    }

    internal static unsafe void DestroyItemDescriptor(COCKItemDescriptor* e)
    {
        // ibs receives the sub-object at offset 92.
        ibs((COCKItemDescriptor*)((nint)e + 92) /* Base class at offset 92 */);
    }
}
