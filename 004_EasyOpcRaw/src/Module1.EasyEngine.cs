/*
 * Helpers that operate on native engine, queue, item, server and machine objects by reading and
 * writing fields at fixed byte offsets. They also keep GCHandle slots that store a managed
 * EventHandler or EventArgs as a 32-bit integer in native memory. A family of Serialize methods
 * moves arrays through a CArchive in capped chunks, choosing lce or lcd from bit 0 of the
 * archive's int at offset 24. Many methods first reject a null pointer with
 * AfxThrowInvalidArgException, then use offsets that several methods share: the engine's client
 * LRU at 688, its topic LRU at 768 and its item map at 880, and an item's topic at 176 and flag
 * byte at 124. A handle slot must be filled by the matching Alloc method before its Get or Set is
 * used, and FreeEventHandler zeroes the slot again.
 */
using System;

internal partial class Module1
{
    #region Methods

    /// <summary>
    /// Cause code passed to AfxThrowArchiveException when lcd returns fewer bytes than a chunk
    /// asked for, in every Serialize method below.
    /// </summary>
    private const int ArchiveExceptionEndOfFile = 3;

    /// <summary>
    /// Checks the validity of the specified handle.
    /// </summary>
    internal static unsafe void CheckModule(CEasyAbstractModule* pThis)
    {
        // Only null is rejected; a non-null pointer is not otherwise inspected.
        if (pThis == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// Gets the object the specified allocation of unmanaged process memory is assigned to.
    /// </summary>
    /// <returns>
    /// The event handler held by the handle.
    /// </returns>
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.EventHandler GetEventHandler(ms* pThis)
    {
        // The slot's first four bytes hold the GCHandle value written by AllocEventHandler. It is
        // widened to IntPtr and converted back to a GCHandle, which allocates nothing, so each
        // call sees the same handle. A target of another type makes the cast throw
        // InvalidCastException, and a null target returns null.
        IntPtr pointer = new System.IntPtr(*((int*) pThis));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle) pointer;
        return (System.EventHandler) handle.Target;
    }

    /// <summary>
    /// Assigns an allocation of unmanaged process memory to a CLR object.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ms* SetEventHandler(ms* pThis, System.EventHandler value)
    {
        IntPtr pointer = new System.IntPtr(*((int*) pThis));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle) pointer;
        // Replacing Target keeps the same handle, so the integer in the slot stays valid and no
        // free is needed between assignments. The slot pointer is returned so calls can chain.
        handle.Target = value;
        return pThis;
    }

    /// <summary>
    /// Frees the handle and clears it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeEventHandler(ms* pThis)
    {
        IntPtr pointer = new System.IntPtr(*((int*) pThis));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle) pointer;
        // Free releases the handle. Zeroing the slot afterwards leaves 0 for any code that tests
        // it, and the slot must be refilled by AllocEventHandler before Get or Set is used on it
        // again.
        handle.Free();
        *((int*) pThis) = 0;
    }

    /// <summary>
    /// Allocates a handle for a CLR object. This allocated handle is assigned the address of a block of
    /// unmanaged memory.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ms* AllocEventHandler(ms* pThis)
    {
        // GCHandle.Alloc(null) makes a normal handle with no target yet, which SetEventHandler
        // fills later. The handle is stored as a 32-bit int in the slot's first four bytes, the
        // form that Get, Set and Free read back.
        IntPtr pointer = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((int*) pThis) = pointer.ToInt32();
        return pThis;
    }

    /// <summary>
    /// Handles reading or writing for an array of <c>CEAEAbstractEngine</c> pointers.
    /// </summary>
    internal static unsafe void SerializeEaeEngineElements(
        CArchive* ar,
        CEAEAbstractEngine** pElements,
        int nCount)
    {
        // A zero count is accepted with a null array because the chunk loop below never runs. Any
        // other count needs a real array.
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // When bit 0 of the archive's int at offset 24 is clear, each chunk goes to lce and
            // its result is not checked. When it is set, the else branch sends each chunk to lcd,
            // and lcd's return must equal the bytes requested.
            uint size = ((uint) nCount);
            CEAEAbstractEngine** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                // A chunk is capped at 536870911 elements. With 4-byte pointers a full chunk is
                // 2147483644 bytes, which stays under 2^31. For nCount 600000000 the loop moves
                // 536870911 elements, then 63129089.
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                Module1.lce(ar, (void*) pCurrent, blockSize * ((uint) sizeof(CEAEAbstractEngine*)));
                size -= blockSize;
                // Pointer arithmetic advances by elements, not bytes, so pCurrent moves past
                // exactly the chunk just handled, and size reaches 0 after the last partial chunk.
                pCurrent += blockSize;
            }
        }
        else
        {
            // Same chunking as the branch above; only the call and the result check differ.
            uint size = ((uint) nCount);
            CEAEAbstractEngine** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * ((uint) sizeof(CEAEAbstractEngine*));
                // A short result from lcd is reported as an archive exception with
                // ArchiveExceptionEndOfFile. Later chunks are not attempted, so the array stays
                // filled only up to that point.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    /// <summary>
    /// Handles reading or writing for an array of <c>CEDAAbstractEngine</c> pointers.
    /// </summary>
    internal static unsafe void SerializeEdaEngineElements(
        CArchive* ar,
        CEDAAbstractEngine** pElements,
        int nCount)
    {
        // Same null rule as SerializeEaeEngineElements: a null array is allowed only with a zero
        // count.
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // Same chunk scheme as SerializeEaeEngineElements, with CEDAAbstractEngine pointers;
            // the cap and the pointer size set the byte count per chunk.
            uint size = ((uint) nCount);
            CEDAAbstractEngine** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                Module1.lce(ar, (void*) pCurrent, blockSize * ((uint) sizeof(CEDAAbstractEngine*)));
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
        else
        {
            uint size = ((uint) nCount);
            CEDAAbstractEngine** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * ((uint) sizeof(CEDAAbstractEngine*));
                // A byte count other than the one requested throws with ArchiveExceptionEndOfFile.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    /// <summary>
    /// Checks the validity of the specified handle.
    /// </summary>
    internal static unsafe void CheckPumpEvent(CEasyAbstractPump* pThis, CEasyEvent* Event)
    {
        // Only pThis is checked; the Event argument is not examined.
        if (pThis == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnEventQueueCountChanged(mt* pThis, int OldValue)
    {
        if (pThis == null)
        {
            AfxThrowInvalidArgException();
        }

        // Offset 24 holds the current count and offset 124 a running peak that only rises. Count 5
        // with peak 3 sets the peak to 5; count 2 with peak 5 leaves it unchanged. OldValue plays
        // no part in the comparison.
        int count = *((int*) (((byte*) pThis) + 24));
        if (count > *((int*) (((byte*) pThis) + 124)))
        {
            *((int*) (((byte*) pThis) + 124)) = count;
        }
    }

    /// <summary>
    /// The event queue's element and flag callbacks take no action. The signal queue's versions
    /// below differ: they forward to the value at offset 128.
    /// </summary>
    internal static unsafe void OnEventQueueElementAdded(mt* pThis, CEasyEvent* Element)
    {
    }

    internal static unsafe void OnEventQueueElementRemoved(mt* pThis, CEasyEvent* Element)
    {
    }

    internal static unsafe void OnEventQueueFlagChanged(mt* pThis,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool OldValue)
    {
    }

    internal static unsafe void OnSignalQueueFlagChanged(mv* pThis,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool OldValue)
    {
    }

    internal static unsafe void OnSignalQueueCountChanged(mv* pThis, int OldValue)
    {
        if (pThis == null)
        {
            AfxThrowInvalidArgException();
        }

        // Same peak tracking on offsets 24 and 124 as OnEventQueueCountChanged.
        int count = *((int*) (((byte*) pThis) + 24));
        if (count > *((int*) (((byte*) pThis) + 124)))
        {
            *((int*) (((byte*) pThis) + 124)) = count;
        }
        // A nonzero value at offset 128 is passed to gcg with the current count; a zero value
        // skips the call. With count 7 and a nonzero value v, the call is gcg(v, 7).
        if (*((int*) (((byte*) pThis) + 128)) != 0)
        {
            Module1.gcg(*((int*) (((byte*) pThis) + 128)), ((uint) *((int*) (((byte*) pThis) + 24))));
        }
    }

    internal static unsafe void OnSignalQueueElementAdded(mv* pThis, CEasyEvent* Element)
    {
        // Added and removed elements are reported through gce and gcf with the value at offset
        // 128. Each call is skipped when that value is zero, the same test
        // OnSignalQueueCountChanged makes.
        if (*((int*) (((byte*) pThis) + 128)) != 0)
        {
            Module1.gce(*((int*) (((byte*) pThis) + 128)));
        }
    }

    internal static unsafe void OnSignalQueueElementRemoved(mv* pThis, CEasyEvent* Element)
    {
        if (*((int*) (((byte*) pThis) + 128)) != 0)
        {
            Module1.gcf(*((int*) (((byte*) pThis) + 128)));
        }
    }

    internal static unsafe void InitializeEvent(CEasyEvent* pThis)
    {
        // hvh receives the zero value of tagEASYEVENTTYPE and the constant 1.
        Module1.hvh(pThis, default(tagEASYEVENTTYPE), 1);
    }

    internal static unsafe void DestroySingleActorModel(CSingleActorModel* pThis)
    {
        // ghe runs on the member at offset 32 before fqg runs on the member at offset 20, the
        // reverse of their order in memory.
        Module1.ghe((CSynObject*) ((byte*) pThis + 32));
        Module1.fqg((CAbstractSynObject*) ((byte*) pThis + 20));
    }

    internal static unsafe void DestroyEventQueue(mt* pThis)
    {
        // htg receives the address 128 bytes into the queue.
        Module1.htg((mt*) ((byte*) pThis + 128));
    }

    internal static unsafe void DestroySignalQueue(mv* pThis)
    {
        // 132 - 4 is 128, so the signal queue passes the same offset to htg as DestroyEventQueue,
        // reusing the event queue helper through an mt cast.
        Module1.htg((mt*) ((byte*) pThis + 132 - 4));
    }

    internal static unsafe void SerializeEventElements(CArchive* ar, CEasyEvent* pElements, int nCount)
    {
        // A null array is allowed only with a zero count.
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // The cap is 13765920 events of 156 bytes, so a full chunk is 2147483520 bytes, just
            // under 2^31. For nCount 20000000 the chunks are 13765920 and 6234080 events.
            uint size = ((uint) nCount);
            CEasyEvent* pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 13765920u)
                {
                    blockSize = 13765920u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                // Each event is moved as a raw 156-byte block with no per-field handling, so the
                // bytes pass through the archive exactly as they lie in memory.
                Module1.lce(ar, (void*) pCurrent, blockSize * 156);
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
        else
        {
            uint size = ((uint) nCount);
            CEasyEvent* pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 13765920u)
                {
                    blockSize = 13765920u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * 156;
                // The requested size is blockSize * 156; any other result from lcd throws with
                // ArchiveExceptionEndOfFile.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    internal static unsafe void DrainEventQueue(mt* pThis)
    {
        // ghu here and ghv at the end run on the same critical section at offset 80, so the reads
        // of offsets 112, 16 and 24 in the loop happen between them.
        Module1.ghu((CSynCriticalSection*) ((byte*) pThis + 80));
        if ((((byte*) pThis) + 12) == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // The loop runs while the value at offset 112 is nonzero and calls htu once per pass. When
        // that value equals the one at offset 16 it is zeroed first, so that pass still calls htu
        // and is the last one unless htu sets the value again. A zero count at offset 24 while the
        // loop is still running throws.
        while (*((int*) (((byte*) pThis) + 112)) != 0)
        {
            if (*((int*) (((byte*) pThis) + 112)) == *((int*) (((byte*) pThis) + 16)))
            {
                *((int*) (((byte*) pThis) + 112)) = 0;
            }
            if (*((int*) (((byte*) pThis) + 24)) == 0)
            {
                Module1.AfxThrowInvalidArgException();
                break;
            }
            Module1.htu(pThis);
        }
        if ((((byte*) pThis) + 12) == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        Module1.ghv((CSynCriticalSection*) ((byte*) pThis + 80));
    }

    internal static unsafe void OnPumpParametersChanged(CEasyAbstractPumpParameters* pThis)
    {
    }

    internal static unsafe void CheckPumpParameters(CEasyAbstractPumpParameters* pThis)
    {
        if ((((byte*) pThis) - 12) == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void DestroyAlgorithmBase(CEasyAlgorithmBase* pThis)
    {
        // hul receives the address 56 bytes into the algorithm.
        Module1.hul((CEasyAlgorithmBase*) ((byte*) pThis + 56));
    }

    internal static unsafe uint GetAlgorithmTimeout(CEasyAlgorithmBase* pThis)
    {
        if (pThis == null)
        {
            AfxThrowInvalidArgException();
        }
        // Every non-null algorithm reports uint.MaxValue as its timeout.
        return uint.MaxValue;
    }

    internal static unsafe void DestroyBrowseServersAlgorithm(CEasyBrowseServersAlgorithm* pThis)
    {
        Module1.huq((CEasyBrowseServersAlgorithm*) ((byte*) pThis + 104));
    }

    internal static unsafe int ExecuteBrowseServers(CEasyBrowseServersAlgorithm* pThis)
    {
        if (pThis == null)
        {
            AfxThrowInvalidArgException();
        }
        // The machine pointer at offset 68 must be set. hvx receives that machine and the server
        // element map at offset 72, and the method returns the machine's result int at offset 264
        // through GetMachineResult.
        if (*((int*) (((byte*) pThis) + 68)) == 0)
        {
            AfxThrowInvalidArgException();
        }
        Module1.hvx(*((CEasyMachine**) (((byte*) pThis) + 68)), (CEasyServerElementMap*) (((byte*) pThis) + 72));
        return Module1.GetMachineResult(*((CEasyMachine**) (((byte*) pThis) + 68)));
    }

    internal static unsafe void SerializeGuidElements(CArchive* ar, _GUID* pElements, int nCount)
    {
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // Same chunking as the pointer serializers, with 16-byte GUIDs. The cap of 134217727
            // gives 2147483632 bytes per full chunk, under 2^31.
            uint size = ((uint) nCount);
            _GUID* pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 134217727u)
                {
                    blockSize = 134217727u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                Module1.lce(ar, (void*) pCurrent, blockSize * 16);
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
        else
        {
            uint size = ((uint) nCount);
            _GUID* pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 134217727u)
                {
                    blockSize = 134217727u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * 16;
                // A byte count other than blockSize * 16 throws with ArchiveExceptionEndOfFile.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    internal static unsafe void SerializeServerElementPointers(CArchive* ar, CEasyServerElement** pElements, int nCount)
    {
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // Server element pointers follow the same 536870911-element cap and lce or lcd split
            // as SerializeEaeEngineElements.
            uint size = ((uint) nCount);
            CEasyServerElement** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                Module1.lce(ar, (void*) pCurrent, blockSize * ((uint) sizeof(CEasyServerElement*)));
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
        else
        {
            uint size = ((uint) nCount);
            CEasyServerElement** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * ((uint) sizeof(CEasyServerElement*));
                // A short transfer from lcd throws with ArchiveExceptionEndOfFile.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    /// <summary>
    /// Binary comparison.
    /// </summary>
    /// <returns>
    /// 1 if equal, 0 if not equal.
    /// </returns>
    internal static unsafe int GuidsEqual(_GUID* pElement1, _GUID* pElement2)
    {
        // Either pointer being null throws; if control comes back, 0 is returned.
        if ((pElement1 != null) && (pElement2 != null))
        {
            Byte i;
            Byte c;
            _GUID* pI = pElement1;
            _GUID* pC = pElement2;
            uint iCount = 16;
            // The first byte is compared before the loop. The loop then decrements iCount from 16
            // and compares bytes 1 to 15, breaking when it reaches 0, so all 16 bytes are checked.
            // Less and greater both return 0, so only equality counts and byte order does not.
            i = *((byte*) pI);
            c = *((byte*) pC);
            if (i < c)
            {
                return 0;
            }
            else
            {
                if (i > c)
                {
                    return 0;
                }
                else
                {
                    while (true)
                    {
                        iCount--;
                        if (iCount == 0)
                        {
                            break;
                        }
                        pI = ((_GUID*) (((byte*) pI) + 1));
                        pC = ((_GUID*) (((byte*) pC) + 1));
                        i = *((byte*) pI);
                        c = *((byte*) pC);
                        if (i < c)
                        {
                            return 0;
                        }
                        else
                        {
                            if (i > c)
                            {
                                return 0;
                            }
                        }
                    }
                    return 1;
                }
            }
        }
        else
        {
            AfxThrowInvalidArgException();
            return 0;
        }
    }

    /// <summary>
    /// Gets the object the specified allocation of unmanaged process memory is assigned to.
    /// </summary>
    /// <returns>
    /// The event arguments held by the handle.
    /// </returns>
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.EventArgs GetEventArgs(ku* pThis)
    {
        // Same slot layout as GetEventHandler: the int in the first four bytes is the GCHandle,
        // and its target is cast to EventArgs.
        IntPtr pointer = new System.IntPtr(*((int*) pThis));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle) pointer;
        return (System.EventArgs) handle.Target;
    }

    /// <summary>
    /// Allocates a handle for a CLR object. This allocated handle is assigned the address of a block of
    /// unmanaged memory.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ku* AllocEventArgs(ku* pThis)
    {
        // Creates a normal handle with a null target and stores it as a 32-bit int, the same way
        // AllocEventHandler does.
        IntPtr pointer = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((int*) pThis) = pointer.ToInt32();
        return pThis;
    }

    internal static unsafe void DestroyMachine(CEasyMachine* pThis)
    {
        // Three members are handled in turn: hvv at offset 272, then fuf at 364 - 20 = 344, then
        // lcc at 300 - 4 = 296.
        Module1.hvv((CEasyMachine*) ((byte*) pThis + 272));

        CNamed* pNamed = (CNamed*) (((byte*) pThis) + 300);
        COCKMachineParameters* pParameters = (COCKMachineParameters*) (((byte*) pThis) + 364);
        Module1.fuf((CComInstantiationParameters*) ((byte*) pParameters + -20));
        Module1.lcc((ATL.an*) ((byte*) pNamed + -4));
    }

    internal static unsafe int GetMachineResult(CEasyMachine* pThis)
    {
        if (pThis == null)
        {
            AfxThrowInvalidArgException();
        }
        // The int at offset 264 is the value ExecuteBrowseServers returns after hvx.
        return *((int*) (((byte*) pThis) + 264));
    }

    internal static unsafe void SerializeServerRegistryInfoElements(CArchive* ar, COCKServerRegistryInfo* pElements, int nCount)
    {
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // Registry info entries use the same 16-byte size and 134217727 cap as
            // SerializeGuidElements. Here 16 is written as a literal, not taken from sizeof.
            uint size = ((uint) nCount);
            COCKServerRegistryInfo* pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 134217727u)
                {
                    blockSize = 134217727u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                Module1.lce(ar, (void*) pCurrent, blockSize * 16);
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
        else
        {
            uint size = ((uint) nCount);
            COCKServerRegistryInfo* pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 134217727u)
                {
                    blockSize = 134217727u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * 16;
                // A short transfer from lcd throws with ArchiveExceptionEndOfFile.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    internal static unsafe void RemoveAllNodes(gy* pThis)
    {
        // The head pointer is at offset 4, and each node's first word is taken as the pointer to
        // the next node.
        gy.CNode* pNode = *((gy.CNode**) (((byte*) pThis) + 4));
        if (pNode != null)
        {
            do
            {
                pNode = ((gy.CNode*) *((int*) pNode));
            } while (pNode != null);
        }
        *((int*) (((byte*) pThis) + 12)) = 0;
        *((int*) (((byte*) pThis) + 16)) = 0;
        *((int*) (((byte*) pThis) + 8)) = 0;
        *((int*) (((byte*) pThis) + 4)) = 0;
        // After the fields at 12, 16, 8 and 4 are zeroed, the value at offset 20 is passed to lbo
        // and then zeroed too, so every field this method touches ends at 0.
        Module1.lbo(*((int*) (((byte*) pThis) + 20)));
        *((int*) (((byte*) pThis) + 20)) = 0;
    }

    internal static unsafe uint GetMachineAlgorithmTimeout(CEasyMachineAlgorithmBase* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // Modes 0, 1 and 2 at offset 52 all give a timeout of 0. Any other mode throws, and 0 is
        // returned if control comes back.
        int mode = *((int*) (((byte*) pThis) + 52));
        switch (mode)
        {
            case 0:
            {
                return 0;
            }
            case 1:
            {
                return 0;
            }
            case 2:
            {
                return 0;
            }
            default:
            {
                Module1.AfxThrowInvalidArgException();
                break;
            }
        }
        return 0;
    }

    internal static unsafe void DestroyServerCategories(CEasyServerCategories* pThis)
    {
    }

    /// <summary>
    /// Copies the four flag bytes at offsets 4 to 7 from rhs and returns pThis so assignments can
    /// chain. The first four bytes are left untouched, and assigning an object to itself changes
    /// nothing.
    /// </summary>
    internal static unsafe CEasyServerCategories* AssignServerCategories(CEasyServerCategories* pThis, CEasyServerCategories* rhs)
    {
        *((bool*) (((byte*) pThis) + 4)) = *((bool*) (((byte*) rhs) + 4));
        *((bool*) (((byte*) pThis) + 5)) = *((bool*) (((byte*) rhs) + 5));
        *((bool*) (((byte*) pThis) + 6)) = *((bool*) (((byte*) rhs) + 6));
        *((bool*) (((byte*) pThis) + 7)) = *((bool*) (((byte*) rhs) + 7));
        return pThis;
    }

    internal static unsafe void DestroyServerElement(CEasyServerElement* pThis)
    {
        // hxm receives the address 48 bytes into the element.
        Module1.hxm((CEasyServerElement*) ((byte*) pThis + 48));
    }

    internal static unsafe CEasyServerCategories* GetServerCategories(CEasyServerElement* pThis)
    {
        if (pThis == null)
        {
            AfxThrowInvalidArgException();
        }
        // The result points into the element itself at offset 36, not at a copy. It is usable only
        // while the element lives, and writes through it change the element.
        return (CEasyServerCategories*) (((byte*) pThis) + 36);
    }

    /// <summary>
    /// The group parameter callbacks, DestroyGroupParameters and DestroyEngineParameters take no
    /// action.
    /// </summary>
    internal static unsafe void OnGroupUpdateRateChanged(COPCGroupParameters* pThis, uint OldValue)
    {
    }

    internal static unsafe void OnGroupLocaleChanged(COPCGroupParameters* pThis, uint OldValue)
    {
    }

    internal static unsafe void OnGroupPercentDeadbandChanged(COPCGroupParameters* pThis, float OldValue)
    {
    }

    internal static unsafe void DestroyEngineParameters(CEDAEngineParameters* pThis)
    {
    }

    internal static unsafe void DestroyConsumer(CEDAConsumer* pThis)
    {
        // hye receives the address 4 bytes before pThis, typed as COCKConsumer.
        Module1.hye((COCKConsumer*) ((byte*) pThis - 4));
    }

    internal static unsafe void DestroyTopicLru(CEDATopicLRU* pThis)
    {
        // The CLRU passed to fzi starts 76 bytes into the object.
        CEDATopicLRU* pLru = (CEDATopicLRU*) (((byte*) pThis) + 76);
        Module1.fzi((CLRU*) pLru);
    }

    internal static unsafe void DestroyTopicParameters(CEDATopicParameters* pThis)
    {
    }

    internal static unsafe void ActivateEngine(CEDAAbstractEngine* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // hpj is called on the same object, viewed as CEasyAbstractEngine.
        Module1.hpj((CEasyAbstractEngine*) pThis);
    }

    internal static unsafe void TouchClient(CEDAAbstractEngine* pThis, CEDAClient* pClient)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        if (pClient == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // The client's LRU entry is 1256 bytes into the client. fzy receives the engine's client
        // LRU at offset 688 and that entry.
        CEDAClient* pClientLru = (CEDAClient*) (((byte*) pClient) + 1256);
        Module1.fzy((CLRU*) (((byte*) pThis) + 688), (CLRUManaged*) pClientLru);
    }

    internal static unsafe void TouchClientTopic(CEDAAbstractEngine* pThis, CEDAClient* pClient, CEDATopic* pTopic)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        if (pClient == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        if (pTopic == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // The topic is touched in the topic LRU at offset 768 first; its client is then touched in
        // the client LRU at 688 in the same way TouchClient does it.
        Module1.fzy((CLRU*) (((byte*) pThis) + 768), (CLRUManaged*) pTopic);

        CEDAClient* pClientLru = (CEDAClient*) (((byte*) pClient) + 1256);
        Module1.fzy((CLRU*) (((byte*) pThis) + 688), (CLRUManaged*) pClientLru);
    }

    internal static unsafe void ResetEngine(CEDAAbstractEngine* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // hpl runs first, then gaa runs on the topic LRU at 768 and the client LRU at 688. These
        // are the same two LRUs that TrimEngineLrus bounds.
        Module1.hpl((CEasyAbstractEngine*) pThis);
        Module1.gaa((CLRU*) ((byte*) pThis + 768));
        Module1.gaa((CLRU*) ((byte*) pThis + 688));
    }

    internal static unsafe void TrimEngineLrus(CEDAAbstractEngine* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Each LRU is passed to fzo with its own bound: the topic LRU at 768 with the uint at 680,
        // and the client LRU at 688 with the uint at 676.
        Module1.fzo((CLRU*) ((byte*) pThis + 768), *((uint*) (((byte*) pThis) + 680)));
        Module1.fzo((CLRU*) ((byte*) pThis + 688), *((uint*) (((byte*) pThis) + 676)));
    }

    internal static unsafe void CheckItemHandle(CEDAAbstractEngine* pThis, uint ItemHandle)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // The item map is embedded at offset 880. A handle the map does not hold throws, because
        // ContainsHandle returns false for it.
        kw* pItemMap = (kw*) (((byte*) pThis) + 880);
        if (pItemMap == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        if (!Module1.ContainsHandle(pItemMap, ItemHandle))
        {
            Module1.AfxThrowInvalidArgException();
        }
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LookupItem(CEDAAbstractEngine* pThis, uint ItemHandle, CEDAAbstractItem** pAbstractItem)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // hzt receives the map at 880, the handle and the caller's output slot, and its bool is
        // returned unchanged.
        return Module1.hzt((kw*) ((byte*) pThis + 880), ItemHandle, pAbstractItem);
    }

    internal static unsafe void ReleaseItem(CEDAAbstractEngine* pThis, CEDAAbstractItem** pAbstractItem)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // The caller's slot must hold a nonzero item pointer. The slot is zeroed at the end, so a
        // second call with the same slot throws here.
        if (*((int*) pAbstractItem) == 0)
        {
            Module1.AfxThrowInvalidArgException();
        }

        kw* pItemMap = (kw*) (((byte*) pThis) + 880);
        if (pItemMap == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // ghv is called on the item map's critical section at offset 28, the same one
        // ContainsHandle brackets with ghu and ghv. This method makes no ghu call of its own.
        Module1.ghv((CSynCriticalSection*) ((byte*) pItemMap + 28));

        *((int*) pAbstractItem) = 0;
    }

    internal static unsafe CEDAAbstractMode* CreateEngineMode(CEDAAbstractEngine* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // 132 bytes are requested from new. A null result skips iec and the method returns null.
        CEDAAbstractMode* p = (CEDAAbstractMode*) Module1.@new(132);
        bool b = false;
        CEDAAbstractMode* s;
        try
        {
            if (p != null)
            {
                s = Module1.iec(p, 1);
            }
            else
            {
                s = null;
            }
            // b becomes true only after iec returns. The finally block therefore frees p through
            // ___CxxCallUnwindDelDtor with fqa only when iec threw; on success p is not freed
            // here.
            b = true;
        }
        finally
        {
            if (!b)
            {
                Module1.___CxxCallUnwindDelDtor((delegate*<void*, void>) &Module1.fqa, p);
            }
        }
        return s;
    }

    internal static unsafe void CheckEngine(CEDAAbstractEngine* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void DestroyEngineConsumer(CEDAAbstractEngine* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // jyi receives the address 288 bytes into the engine.
        Module1.jyi((COCKConsumerBase*) ((byte*) pThis + 288));
    }

    internal static unsafe void AddToLru(kx* pThis, CLRUManaged* pObject)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        if (pObject == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // After both null checks the LRU itself is passed to fzp together with the object.
        Module1.fzp((CLRU*) pThis, pObject);
    }

    internal static unsafe void ClearHandle(jl* pThis)
    {
        *((int*) pThis) = 0;
    }

    internal static unsafe void SerializeItemPointers(CArchive* ar, CEDAAbstractItem** pElements, int nCount)
    {
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // Item pointers use the same 536870911-element chunking and lce or lcd split as
            // SerializeEaeEngineElements.
            uint size = ((uint) nCount);
            CEDAAbstractItem** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                Module1.lce(ar, (void*) pCurrent, blockSize * ((uint) sizeof(CEDAAbstractItem*)));
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
        else
        {
            uint size = ((uint) nCount);
            CEDAAbstractItem** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * ((uint) sizeof(CEDAAbstractItem*));
                // A short transfer from lcd throws with ArchiveExceptionEndOfFile.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    internal static unsafe void SerializeLinkPointers(CArchive* ar, COCKLink** pElements, int nCount)
    {
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // Link pointers use the same chunk cap and archive flag test as the other pointer
            // serializers.
            uint size = ((uint) nCount);
            COCKLink** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                Module1.lce(ar, (void*) pCurrent, blockSize * ((uint) sizeof(COCKLink*)));
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
        else
        {
            uint size = ((uint) nCount);
            COCKLink** pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * ((uint) sizeof(COCKLink*));
                // A short transfer from lcd throws with ArchiveExceptionEndOfFile.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    internal static unsafe void SerializeHandleElements(CArchive* ar, jl* pElements, int nCount)
    {
        if ((nCount != 0) && (pElements == null))
        {
            Module1.AfxThrowInvalidArgException();
        }

        // Requirement: Using 32-bit counts on serialization!
        if ((*((int*) (((byte*) ar) + 24)) & 1) == 0)
        {
            // Handle elements are sized by sizeof(jl), not by a pointer size, but keep the
            // 536870911-element cap.
            uint size = ((uint) nCount);
            jl* pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                Module1.lce(ar, (void*) pCurrent, blockSize * ((uint) sizeof(jl)));
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
        else
        {
            uint size = ((uint) nCount);
            jl* pCurrent = pElements;
            while (size > 0)
            {
                uint blockSize;
                if (size >= 536870911u)
                {
                    blockSize = 536870911u;
                }
                else
                {
                    blockSize = ((uint) size);
                }
                uint byteCount = blockSize * ((uint) sizeof(jl));
                // A short transfer from lcd throws with ArchiveExceptionEndOfFile.
                if (Module1.lcd(ar, (void*) pCurrent, byteCount) != byteCount)
                {
                    Module1.AfxThrowArchiveException(ArchiveExceptionEndOfFile, null);
                }
                size -= blockSize;
                pCurrent += blockSize;
            }
        }
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ContainsHandle(kw* pThis, uint Handle)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // The lookup runs between ghu and ghv on the critical section at offset 28 of the map. The
        // result is taken inside and returned after ghv, so the caller gets an answer about a
        // moment when the section was held.
        Module1.ghu((CSynCriticalSection*) ((byte*) pThis + 28));
        bool bFound;
        // A null result from iau means the map has no entry for Handle.
        if (Module1.iau((kr*) pThis, Handle) == null)
        {
            bFound = false;
        }
        else
        {
            bFound = true;
        }
        Module1.ghv((CSynCriticalSection*) ((byte*) pThis + 28));
        return bFound;
    }

    /// <summary>
    /// Stores the key in the first four bytes and zeroes the four bytes after it, then returns
    /// pThis.
    /// </summary>
    internal static unsafe iv.CPair* ConstructPair(iv.CPair* pThis, uint keyval)
    {
        *((uint*) pThis) = keyval;
        *((int*) (((byte*) pThis) + 4)) = 0;
        return pThis;
    }

    /// <summary>
    /// The item parameter change callbacks take no action.
    /// </summary>
    internal static unsafe void OnItemIdChanged(COPCItemParameters* pThis, char* OldValue)
    {
    }

    internal static unsafe void OnAccessPathChanged(COPCItemParameters* pThis, char* OldValue)
    {
    }

    internal static unsafe void OnRequestedDataTypeChanged(COPCItemParameters* pThis, ushort OldValue)
    {
    }

    internal static unsafe void DestroyGroupParameters(COPCGroupParameters* pThis)
    {
    }

    /// <summary>
    /// The topic pointer is stored at offset 176, where GetTopic and OnItemActiveChanged read it.
    /// Null is accepted as the new value.
    /// </summary>
    internal static unsafe void SetTopic(CEDAAbstractItem* pThis, CEDATopic* pTopic)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        *((CEDATopic**) (((byte*) pThis) + 176)) = pTopic;
    }

    internal static unsafe CEDATopic* GetTopic(CEDAAbstractItem* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        return *((CEDATopic**) (((byte*) pThis) + 176));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool GetPump(CEDAAbstractItem* pThis, CEasyAbstractPump** pPump)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        *((CEasyAbstractPump**) pPump) = *((CEasyAbstractPump**) (((byte*) pThis) + 132));
        // The pump pointer at offset 132 is copied out. true is returned whenever pThis passes the
        // check, even when the stored pointer is null.
        return true;
    }

    internal static unsafe void ReleasePump(CEDAAbstractItem* pThis, CEasyAbstractPump** pPump)
    {
        // Only the item pointer is checked; pPump is not read or cleared.
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void ReadItemVtq(CEDAAbstractItem* pThis, tagVARIANT* varTag, tagVARIANT* varVTQ)
    {
        // ReadItemVtq, WriteItemValue and GetItemResult only check pThis; their VARIANT arguments
        // are not read or written.
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void WriteItemValue(CEDAAbstractItem* pThis, tagVARIANT* varTag, tagVARIANT* varValue)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void GetItemResult(CEDAAbstractItem* pThis, tagVARIANT* varTag, tagVARIANT* varResult)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnItemActiveChanged(CEDAAbstractItem* pThis,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool OldValue)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // The byte at offset 124, which DisconnectItem also requires, decides whether anything
        // happens. When it is nonzero the topic at 176 must be set, and ilq then ilp run on that
        // topic.
        if (*((byte*) (((byte*) pThis) + 124)) != 0)
        {
            if (*((int*) (((byte*) pThis) + 176)) == 0)
            {
                Module1.AfxThrowInvalidArgException();
            }

            Module1.ilq(*((CEDATopic**) (((byte*) pThis) + 176)));
            Module1.ilp(*((CEDATopic**) (((byte*) pThis) + 176)));
        }
    }

    internal static unsafe int ConnectItem(CEDAAbstractItem* pThis)
    {
        int nRead;
        int nWrite;
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }

        // icl runs first, and a negative result is returned at once without calling icn. If icn
        // then returns a negative value, icm (the call DisconnectItem makes) runs before that
        // value is returned. For icl 0 and icn -5, the method calls icm and returns -5.
        nRead = Module1.icl(pThis);
        if (nRead < 0)
        {
            return nRead;
        }
        nWrite = Module1.icn(pThis);
        if (nWrite < 0)
        {
            Module1.icm(pThis);
        }
        return nWrite;
    }

    internal static unsafe void DisconnectItem(CEDAAbstractItem* pThis)
    {
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
        // Disconnecting requires the byte at offset 124 to be nonzero. icm is the same call
        // ConnectItem makes after a failed icn.
        if (*((byte*) (((byte*) pThis) + 124)) == 0)
        {
            Module1.AfxThrowInvalidArgException();
        }
        Module1.icm(pThis);
    }

    internal static unsafe void OnItemDataChanged(CEDAAbstractItem* pThis, CVTQ* VTQ, CComError* Error)
    {
        // Only the null check runs; VTQ and Error are not read.
        if (pThis == null)
        {
            Module1.AfxThrowInvalidArgException();
        }
    }

    #endregion
}
