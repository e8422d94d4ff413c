/*
 * Static helpers that work on native link, topic, callback, machine and parameter objects by
 * reading and writing fields at fixed byte offsets. The core is a per-link batch protocol with
 * five one-byte flags at offsets 92 to 96, one each for adds, removes, reads, writes and
 * refreshes. BeginBatches sets all five flags. The QueueTopic methods require the matching flag to
 * be set. Each Flush method submits its collection when it is non-empty and then clears its flag,
 * and HasOpenBatch, VerifyNoOpenBatch and IsIdle test those flags. AttachTopic and DetachTopic
 * keep topics in the collection at offset 240, and the rest are field accessors, destructor and
 * assignment helpers, chunked archive transfers of raw arrays, a hash-map key removal and
 * holder-release helpers.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Cause code passed to AfxThrowArchiveException by every SerializeElements overload when a
    /// load returns fewer bytes than it asked for.
    /// </summary>
    private const int ArchiveEndOfFile = 3;

    /// <summary>
    /// Opens all five batches in a fixed order: adds (flag 92, collection 128), removes (93, 100),
    /// reads (94, count 168), writes (95, count 196), refreshes (96, count 224). Any flag that is
    /// already set throws. A non-zero read, write or refresh count also throws. Checks and sets are
    /// interleaved, so if the read count is non-zero, flags 92 and 93 are left set when the
    /// exception leaves.
    /// </summary>
    internal static unsafe void BeginBatches(COCKLink* link)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[92] != 0)
        {
            AfxThrowInvalidArgException();
        }
        // Unlike the later three batches, a leftover add or remove collection does not throw here;
        // it is passed to jlm before the flag is set.
        jlm((iw*)(fields + 128));
        fields[92] = 1;
        if (fields[93] != 0)
        {
            AfxThrowInvalidArgException();
        }
        jlm((iw*)(fields + 100));
        fields[93] = 1;
        if (fields[94] != 0)
        {
            AfxThrowInvalidArgException();
        }
        // The count at 168 is the int at offset 12 of the collection at 156, the same value
        // FlushPendingReads tests before submitting.
        if (*(int*)(fields + 168) != 0)
        {
            AfxThrowInvalidArgException();
        }
        fields[94] = 1;
        if (fields[95] != 0)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)(fields + 196) != 0)
        {
            AfxThrowInvalidArgException();
        }
        fields[95] = 1;
        if (fields[96] != 0)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)(fields + 224) != 0)
        {
            AfxThrowInvalidArgException();
        }
        fields[96] = 1;
    }

    /// <summary>
    /// Raises instead of returning, but otherwise makes the same test as HasOpenBatch, checking
    /// adds, removes, reads, writes and refreshes in that order.
    /// </summary>
    internal static unsafe void VerifyNoOpenBatch(COCKLink* link)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[92] != 0)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[93] != 0)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[94] != 0)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[95] != 0)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[96] != 0)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// Closes the add batch. Flag 92 must be set, or this throws. When the collection at 128 is
    /// non-empty, knl is called with link, server and collection, and then jlm is called on the
    /// collection. The flag is cleared last, so if either call throws, the add batch is still open.
    /// </summary>
    internal static unsafe void FlushPendingAdds(COCKLink* link, IOPCServer* pServer)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (pServer == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[92] == 0)
        {
            AfxThrowInvalidArgException();
        }
        nm* pending = (nm*)(fields + 128);
        if (pending == null)
        {
            AfxThrowInvalidArgException();
        }
        // The int at offset 12 of a pending collection is the emptiness test used by every flush;
        // zero means nothing was queued and no submission call is made.
        if (*(int*)((byte*)pending + 12) != 0)
        {
            knl(link, pServer, (nm*)(fields + 128));
            jlm((iw*)(fields + 128));
        }
        fields[92] = 0;
    }

    /// <summary>
    /// Same shape as FlushPendingAdds, using flag 93 and the collection at 100. Here knq receives
    /// only the link and the collection, although pServer must still be non-null to get past the
    /// checks.
    /// </summary>
    internal static unsafe void FlushPendingRemoves(COCKLink* link, IOPCServer* pServer)
    {
        byte* fields = (byte*)link;
        nm* pending;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (pServer == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[93] == 0)
        {
            AfxThrowInvalidArgException();
        }
        pending = (nm*)(fields + 100);
        if (pending == null)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)((byte*)pending + 12) != 0)
        {
            knq(link, (nm*)(fields + 100));
            jlm((iw*)(fields + 100));
        }
        fields[93] = 0;
    }

    /// <summary>
    /// Closes the read batch (flag 94). When the count at 168 is non-zero, kmn receives the link,
    /// the READ request type and the collection at 156, and jrt is then called on that collection.
    /// The flag is cleared whether or not anything was sent.
    /// </summary>
    internal static unsafe void FlushPendingReads(COCKLink* link)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[94] == 0)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)(fields + 168) != 0)
        {
            kmn(link, tagOCKREQUESTTYPE.OCKREQUESTTYPE_READ, (ny*)(fields + 156));
            jrt((ny*)(fields + 156));
        }
        fields[94] = 0;
    }

    /// <summary>
    /// Write counterpart of FlushPendingReads: flag 95, collection 184, count 196, WRITE request
    /// type.
    /// </summary>
    internal static unsafe void FlushPendingWrites(COCKLink* link)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[95] == 0)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)(fields + 196) != 0)
        {
            kmn(link, tagOCKREQUESTTYPE.OCKREQUESTTYPE_WRITE, (ny*)(fields + 184));
            jrt((ny*)(fields + 184));
        }
        fields[95] = 0;
    }

    /// <summary>
    /// Refresh counterpart of FlushPendingReads: flag 96, collection 212, count 224, REFRESH
    /// request type.
    /// </summary>
    internal static unsafe void FlushPendingRefreshes(COCKLink* link)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[96] == 0)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)(fields + 224) != 0)
        {
            kmn(link, tagOCKREQUESTTYPE.OCKREQUESTTYPE_REFRESH, (ny*)(fields + 212));
            jrt((ny*)(fields + 212));
        }
        fields[96] = 0;
    }

    /// <summary>
    /// Destruction is delegated to kwc, called on the address 176 bytes past dynamics rather than
    /// on dynamics itself.
    /// </summary>
    internal static unsafe void DestructTopicDynamics(COCKTopicDynamics* dynamics)
    {
        kwc((COCKTopicDynamics*)((byte*)dynamics + 176));
    }

    /// <summary>
    /// Subtracts one from Function to pick a capability test. Functions 1–2 read the int at 360,
    /// 3–4 need bytes 340 and 401, 5–6 need bytes 341 and 400, 7–10 read the int at 364, and 11–14
    /// need bytes 342 and 400. Any other value throws; Function 0, for example, becomes case -1 and
    /// lands in default.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFunctionSupported(COCKLink* link, int Function)
    {
        byte* fields = (byte*)link;
        switch (Function - 1)
        {
            case 0:
            case 1:
                return *(int*)(fields + 360) != 0;
            case 2:
            case 3:
                // Both bytes must be non-zero. Byte 401 matters only for functions 3 and 4, while
                // byte 400 is shared by 5–6 and 11–14.
                return fields[340] != 0 && fields[401] != 0;
            case 4:
            case 5:
                return fields[341] != 0 && fields[400] != 0;
            case 6:
            case 7:
            case 8:
            case 9:
                return *(int*)(fields + 364) != 0;
            case 10:
            case 11:
            case 12:
            case 13:
                return fields[342] != 0 && fields[400] != 0;
            default:
                AfxThrowInvalidArgException();
                return false;
        }
    }

    /// <summary>
    /// Returns true only when byte 80 is non-zero and the int at offset 12 of the topic collection
    /// at 240 is zero. An open batch throws instead of returning false, so every batch must be
    /// flushed before this is called.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsIdle(COCKLink* link)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (HasOpenBatch(link))
        {
            AfxThrowInvalidArgException();
        }
        if (fields[80] != 0)
        {
            nm* topics = (nm*)(fields + 240);
            if (topics == null)
            {
                AfxThrowInvalidArgException();
            }
            if (*(int*)((byte*)topics + 12) == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Needs an open add batch (flag 92). jsx is tried first on the pending-remove collection at
    /// 100. Only a zero result leads to the topic being placed in the add collection at 128, so a
    /// topic whose jsx call returns non-zero is not queued for adding.
    /// </summary>
    internal static unsafe void QueueTopicAdd(COCKLink* link, COCKTopic* pTopic)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (pTopic == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[92] == 0)
        {
            AfxThrowInvalidArgException();
        }
        nm* pendingRemoves = (nm*)(fields + 100);
        if (pendingRemoves == null)
        {
            AfxThrowInvalidArgException();
        }
        if (jsx((iw*)pendingRemoves, pTopic) == 0)
        {
            nm* pendingAdds = (nm*)(fields + 128);
            if (pendingAdds == null)
            {
                AfxThrowInvalidArgException();
            }
            // The slot from jsw is passed to iaw along with the topic; AttachTopic and
            // QueueTopicRemove use the same pair of calls.
            iaw(jsw((iw*)pendingAdds, pTopic), pTopic);
        }
    }

    /// <summary>
    /// Mirror of QueueTopicAdd using flag 93. jsx is tried on the pending adds at 128 first, and
    /// the topic goes into the removes at 100 only on a zero result. Unlike the add path, kpc and
    /// then kpd run with link and topic whenever the checks pass, even when nothing was queued.
    /// </summary>
    internal static unsafe void QueueTopicRemove(COCKLink* link, COCKTopic* pTopic)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (pTopic == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fields[93] == 0)
        {
            AfxThrowInvalidArgException();
        }
        nm* pendingAdds = (nm*)(fields + 128);
        if (pendingAdds == null)
        {
            AfxThrowInvalidArgException();
        }
        if (jsx((iw*)pendingAdds, pTopic) == 0)
        {
            nm* pendingRemoves = (nm*)(fields + 100);
            if (pendingRemoves == null)
            {
                AfxThrowInvalidArgException();
            }
            iaw(jsw((iw*)pendingRemoves, pTopic), pTopic);
        }
        kpc(link, pTopic);
        kpd(link, pTopic);
    }

    /// <summary>
    /// This hook and the status, connected, active, readable and writable hooks below only throw on
    /// a null link; none of them reads OldValue.
    /// </summary>
    internal static unsafe void OnClientStateChanged(COCKLink* link, tagCLIENTSTATE OldValue)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnStatusCodeChanged(COCKLink* link, int OldValue)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// Unlike the other link hooks, this one calls knd, kne, kng and knf on the link in that order.
    /// It then calls knn with the current state read from offset 76; OldValue is not passed on.
    /// </summary>
    internal static unsafe void OnLinkStateChanged(COCKLink* link, tagOCKLINKSTATE OldValue)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        knd(link);
        kne(link);
        kng(link);
        knf(link);
        knn(link, *(tagOCKLINKSTATE*)((byte*)link + 76));
    }

    internal static unsafe void OnConnectedChanged(COCKLink* link, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnActiveChanged(COCKLink* link, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnReadableChanged(COCKLink* link, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnWritableChanged(COCKLink* link, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// Returns true for every handle when the link is non-null; ClientHandle is not examined.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsClientHandleValid(COCKLink* link, uint ClientHandle)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        return true;
    }

    /// <summary>
    /// Rejects a topic whose GetTopicLink result is non-null. Then kxt runs with the topic and this
    /// link, and only afterwards is the client value at 64 checked, so a zero value there throws
    /// after kxt has already run. jku's result goes to kxs, and the topic is added to the
    /// collection at 240 that IsIdle and DetachTopic read.
    /// </summary>
    internal static unsafe void AttachTopic(COCKLink* link, COCKTopic* pTopic)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (pTopic == null)
        {
            AfxThrowInvalidArgException();
        }
        if (GetTopicLink(pTopic) != null)
        {
            AfxThrowInvalidArgException();
        }
        kxt(pTopic, link);
        // Read as an int, this is the slot SetClient writes, so zero means no client pointer has
        // been stored.
        if (*(int*)(fields + 64) == 0)
        {
            AfxThrowInvalidArgException();
        }
        // jku receives the client value and the topic, and its uint result is passed to kxs with
        // the topic; DetachTopic later calls kxs with 0.
        kxs(pTopic, jku(*(int*)(fields + 64), pTopic));
        nm* topics = (nm*)(fields + 240);
        if (topics == null)
        {
            AfxThrowInvalidArgException();
        }
        iaw(jsw((iw*)topics, pTopic), pTopic);
    }

    /// <summary>
    /// Undoes AttachTopic. The topic's link must equal this link, jsx on the collection at 240 must
    /// return non-zero, the client value at 64 must be non-zero and the topic's client handle must
    /// be non-zero. Then jkv receives the client value and handle, and kxs(0) and kxt(null) run on
    /// the topic. The client and handle checks come after jsx has already been applied to the
    /// collection.
    /// </summary>
    internal static unsafe void DetachTopic(COCKLink* link, COCKTopic* pTopic)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        if (pTopic == null)
        {
            AfxThrowInvalidArgException();
        }
        if (GetTopicLink(pTopic) != link)
        {
            AfxThrowInvalidArgException();
        }
        nm* topics = (nm*)(fields + 240);
        if (topics == null)
        {
            AfxThrowInvalidArgException();
        }
        if (jsx((iw*)topics, pTopic) == 0)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)(fields + 64) == 0)
        {
            AfxThrowInvalidArgException();
        }
        // Read from topic offset 324 via GetTopicClientHandle; zero throws, so a handle must be in
        // place before the topic can be detached.
        uint clientHandle = GetTopicClientHandle(pTopic);
        if (clientHandle == 0u)
        {
            AfxThrowInvalidArgException();
        }
        jkv(*(int*)(fields + 64), clientHandle);
        kxs(pTopic, 0u);
        kxt(pTopic, null);
    }

    /// <summary>
    /// Reads offset 84, the same slot SetClientHandle writes.
    /// </summary>
    internal static unsafe uint GetClientHandle(COCKLink* link)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(uint*)((byte*)link + 84);
    }

    /// <summary>
    /// Stores the pointer at offset 64, which AttachTopic and DetachTopic require to be non-zero;
    /// passing null is accepted and clears it.
    /// </summary>
    internal static unsafe void SetClient(COCKLink* link, COCKClient* pClient)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        *(COCKClient**)((byte*)link + 64) = pClient;
    }

    internal static unsafe void SetClientHandle(COCKLink* link, uint ClientHandle)
    {
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        *(uint*)((byte*)link + 84) = ClientHandle;
    }

    /// <summary>
    /// True when any of the five batch flags is set; the || chain stops at the first non-zero byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasOpenBatch(COCKLink* link)
    {
        byte* fields = (byte*)link;
        if (link == null)
        {
            AfxThrowInvalidArgException();
        }
        return fields[92] != 0 || fields[93] != 0 || fields[94] != 0 || fields[95] != 0 || fields[96] != 0;
    }

    /// <summary>
    /// Removes the entry with the given 64-bit key and returns 1, or returns 0 when the table at
    /// offset 4 is unallocated or no entry matches. The bucket is hash modulo the size at offset 8;
    /// hash 37 with 17 buckets gives bucket 3. Walking with a pointer to the previous link lets one
    /// store unlink the entry, which is then pushed onto the list headed at offset 16.
    /// </summary>
    internal static unsafe int RemoveKey(sr* map, long key)
    {
        byte* fields = (byte*)map;
        sr.CAssoc** table = *(sr.CAssoc***)(fields + 4);
        if (table == null)
        {
            return 0;
        }
        uint hash = klq(key);
        sr.CAssoc** previous = table + hash % *(uint*)(fields + 8);
        for (sr.CAssoc* assoc = *previous; assoc != null; assoc = *previous)
        {
            sr.CAssoc** next = (sr.CAssoc**)((byte*)assoc + 16);
            // The stored hash at entry offset 20 is compared before the key at offset 0, so the
            // 64-bit key is compared only for entries whose hash also matches.
            if (*(uint*)((byte*)assoc + 20) == hash && *(long*)assoc == key)
            {
                *previous = *next;
                *next = *(sr.CAssoc**)(fields + 16);
                *(sr.CAssoc**)(fields + 16) = assoc;
                // When the count at offset 12 reaches zero after this removal, kra is called on
                // the map.
                int count = *(int*)(fields + 12) - 1;
                *(int*)(fields + 12) = count;
                if (count == 0)
                {
                    kra(map);
                }
                return 1;
            }
            previous = next;
        }
        return 0;
    }

    /// <summary>
    /// Calls kol with 3 only when the held pointer is non-null, and always nulls the holder, so a
    /// second call makes no kol call.
    /// </summary>
    internal static unsafe void ReleaseItem(ATL.st* holder)
    {
        COPCItemVQT* item = *(COPCItemVQT**)holder;
        if (item != null)
        {
            kol(item, 3u);
        }
        *(COPCItemVQT**)holder = null;
    }

    /// <summary>
    /// Passes the held pointer to lbj without a null test, then nulls the holder; the sv, th and tv
    /// overloads share this body.
    /// </summary>
    internal static unsafe void ReleaseBuffer(ATL.su* holder)
    {
        lbj(*(void**)holder);
        *(void**)holder = null;
    }

    internal static unsafe void ReleaseBuffer(ATL.sv* holder)
    {
        lbj(*(void**)holder);
        *(void**)holder = null;
    }

    internal static unsafe void ReleaseBuffer(ATL.th* holder)
    {
        lbj(*(void**)holder);
        *(void**)holder = null;
    }

    /// <summary>
    /// Transfers nCount raw 4-byte elements as one byte block per chunk, with no per-element
    /// handling. Bit 0 of the int at archive offset 24 selects the direction: clear sends each
    /// chunk to lce, set reads it with lcd. A chunk holds at most int.MaxValue / 4 = 536870911
    /// elements, so its byte count of 2147483644 never exceeds int.MaxValue.
    /// </summary>
    internal static unsafe void SerializeElements(CArchive* ar, COCKTransaction** pElements, int nCount)
    {
        const uint elementSize = 4u;
        const uint maxChunk = int.MaxValue / 4;
        // A null array is accepted only with a zero count, in which case the loop body never runs.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        bool storing = (*(int*)((byte*)ar + 24) & 1) == 0;
        byte* cursor = (byte*)pElements;
        uint remaining = (uint)nCount;
        while (remaining > 0u)
        {
            uint chunk = remaining < maxChunk ? remaining : maxChunk;
            uint size = chunk * elementSize;
            if (storing)
            {
                lce(ar, cursor, size);
            }
            else if (lcd(ar, cursor, size) != size)
            {
                // A short read ends the transfer here; chunks already read stay in the array.
                AfxThrowArchiveException(ArchiveEndOfFile, null);
                return;
            }
            // The cursor advances by bytes while the remaining count drops by elements; both come
            // from the same chunk size, so they stay in step.
            remaining -= chunk;
            cursor += size;
        }
    }

    /// <summary>
    /// Same loop for 8-byte elements; maxChunk is 268435455, giving at most 2147483640 bytes per
    /// call.
    /// </summary>
    internal static unsafe void SerializeElements(CArchive* ar, long* pElements, int nCount)
    {
        const uint elementSize = 8u;
        const uint maxChunk = int.MaxValue / 8;
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        bool storing = (*(int*)((byte*)ar + 24) & 1) == 0;
        byte* cursor = (byte*)pElements;
        uint remaining = (uint)nCount;
        while (remaining > 0u)
        {
            uint chunk = remaining < maxChunk ? remaining : maxChunk;
            uint size = chunk * elementSize;
            if (storing)
            {
                lce(ar, cursor, size);
            }
            else if (lcd(ar, cursor, size) != size)
            {
                AfxThrowArchiveException(ArchiveEndOfFile, null);
                return;
            }
            remaining -= chunk;
            cursor += size;
        }
    }

    /// <summary>
    /// Same loop as the other 4-byte overloads, applied to an array of pointers copied as raw
    /// 4-byte values.
    /// </summary>
    internal static unsafe void SerializeElements(CArchive* ar, ny** pElements, int nCount)
    {
        const uint elementSize = 4u;
        const uint maxChunk = int.MaxValue / 4;
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        bool storing = (*(int*)((byte*)ar + 24) & 1) == 0;
        byte* cursor = (byte*)pElements;
        uint remaining = (uint)nCount;
        while (remaining > 0u)
        {
            uint chunk = remaining < maxChunk ? remaining : maxChunk;
            uint size = chunk * elementSize;
            if (storing)
            {
                lce(ar, cursor, size);
            }
            else if (lcd(ar, cursor, size) != size)
            {
                AfxThrowArchiveException(ArchiveEndOfFile, null);
                return;
            }
            remaining -= chunk;
            cursor += size;
        }
    }

    /// <summary>
    /// Same loop for 44-byte CVTQ values copied as raw bytes. maxChunk is 48806446, so a full chunk
    /// is 2147483624 bytes, and 100 elements go in a single 4400-byte call.
    /// </summary>
    internal static unsafe void SerializeElements(CArchive* ar, CVTQ* pElements, int nCount)
    {
        const uint elementSize = 44u;
        const uint maxChunk = int.MaxValue / 44;
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        bool storing = (*(int*)((byte*)ar + 24) & 1) == 0;
        byte* cursor = (byte*)pElements;
        uint remaining = (uint)nCount;
        while (remaining > 0u)
        {
            uint chunk = remaining < maxChunk ? remaining : maxChunk;
            uint size = chunk * elementSize;
            if (storing)
            {
                lce(ar, cursor, size);
            }
            else if (lcd(ar, cursor, size) != size)
            {
                AfxThrowArchiveException(ArchiveEndOfFile, null);
                return;
            }
            remaining -= chunk;
            cursor += size;
        }
    }

    /// <summary>
    /// krh is called between ghu and ghv, both given the CSynCriticalSection at offset 28, and its
    /// result is saved in a local before ghv runs.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsHandleRegistered(oa* registry, uint Handle)
    {
        if (registry == null)
        {
            AfxThrowInvalidArgException();
        }
        ghu((CSynCriticalSection*)((byte*)registry + 28));
        bool found = krh((nz*)registry, Handle) != 0;
        ghv((CSynCriticalSection*)((byte*)registry + 28));
        return found;
    }

    /// <summary>
    /// Writes keyval to the first four bytes and zero to the next four, then returns the same
    /// pointer.
    /// </summary>
    internal static unsafe nx.CPair* InitializePair(nx.CPair* pair, uint keyval)
    {
        *(uint*)pair = keyval;
        *(int*)((byte*)pair + 4) = 0;
        return pair;
    }

    /// <summary>
    /// Delegates to krz on the address 56 bytes past the callback.
    /// </summary>
    internal static unsafe void DestructLinkCallback(COCKLinkCallback* callback)
    {
        krz((COCKLinkCallback*)((byte*)callback + 56));
    }

    /// <summary>
    /// This getter and the ones below read fixed callback fields after a null check: type 12,
    /// transaction id 16, group handle 20, master quality 24, count 28, client handles 32, errors
    /// 36, master error 40, values 44, qualities 48, time stamps 52. The array getters return the
    /// stored pointers themselves.
    /// </summary>
    internal static unsafe tagOCKCALLBACKTYPE GetCallbackType(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(tagOCKCALLBACKTYPE*)((byte*)callback + 12);
    }

    internal static unsafe uint* GetClientHandles(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(uint**)((byte*)callback + 32);
    }

    internal static unsafe uint GetCount(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(uint*)((byte*)callback + 28);
    }

    internal static unsafe int* GetErrors(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(int**)((byte*)callback + 36);
    }

    internal static unsafe uint GetGroupHandle(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(uint*)((byte*)callback + 20);
    }

    internal static unsafe int GetMasterQuality(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(int*)((byte*)callback + 24);
    }

    internal static unsafe int GetMasterError(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(int*)((byte*)callback + 40);
    }

    internal static unsafe ushort* GetQualities(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(ushort**)((byte*)callback + 48);
    }

    internal static unsafe _FILETIME* GetTimeStamps(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(_FILETIME**)((byte*)callback + 52);
    }

    internal static unsafe uint GetTransactionId(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(uint*)((byte*)callback + 16);
    }

    internal static unsafe ATL.CComVariant* GetValues(COCKLinkCallback* callback)
    {
        if (callback == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(ATL.CComVariant**)((byte*)callback + 44);
    }

    /// <summary>
    /// Empty body; parameters is never touched.
    /// </summary>
    internal static unsafe void InitializeLinkParameters(COCKLinkParameters* parameters)
    {
    }

    internal static unsafe void DestructLinkParameters(COCKLinkParameters* parameters)
    {
    }

    /// <summary>
    /// Copies nothing from rhs; it only checks parameters and returns it for chaining.
    /// </summary>
    internal static unsafe COCKLinkParameters* AssignLinkParameters(COCKLinkParameters* parameters, COCKLinkParameters* rhs)
    {
        if (parameters == null)
        {
            AfxThrowInvalidArgException();
        }
        return parameters;
    }

    /// <summary>
    /// Delegates to ksv on the address 200 bytes past categories.
    /// </summary>
    internal static unsafe void DestructComponentCategories(COCKComponentCategories* categories)
    {
        ksv((COCKComponentCategories*)((byte*)categories + 200));
    }

    /// <summary>
    /// Calls ktf on offset 224, then fuf on offset 296 (the parameters at 316 minus 20), then lcc
    /// on offset 248 (the CNamed at 252 minus 4).
    /// </summary>
    internal static unsafe void DestructMachine(COCKMachine* machine)
    {
        ktf((COCKMachine*)((byte*)machine + 224));
        COCKMachineParameters* parameters = (COCKMachineParameters*)((byte*)machine + 316);
        fuf((CComInstantiationParameters*)((byte*)parameters - 20));
        CNamed* named = (CNamed*)((byte*)machine + 252);
        lcc((ATL.an*)((byte*)named - 4));
    }

    /// <summary>
    /// When byte 128 is non-zero, this returns 0 without calling ktn; otherwise it returns whatever
    /// ktn returns.
    /// </summary>
    internal static unsafe int EnsureConnected(COCKMachine* machine)
    {
        if (machine == null)
        {
            AfxThrowInvalidArgException();
        }
        if (*((byte*)machine + 128) != 0)
        {
            return 0;
        }
        return ktn(machine);
    }

    /// <summary>
    /// ktr runs before byte 216 is cleared, so if ktr throws, the byte keeps its old value.
    /// </summary>
    internal static unsafe void ResetMachine(COCKMachine* machine)
    {
        if (machine == null)
        {
            AfxThrowInvalidArgException();
        }
        ktr(machine);
        *((byte*)machine + 216) = 0;
    }

    internal static unsafe void ReleaseBuffer(ATL.tv* holder)
    {
        lbj(*(void**)holder);
        *(void**)holder = null;
    }

    /// <summary>
    /// fuf receives offset 12, the inner block at 32 minus 20.
    /// </summary>
    internal static unsafe void DestructMachineParameters(COCKMachineParameters* parameters)
    {
        COCKMachineParameters* inner = (COCKMachineParameters*)((byte*)parameters + 32);
        fuf((CComInstantiationParameters*)((byte*)inner - 20));
    }

    /// <summary>
    /// fuh is given the blocks at offset 0 and fvw those at offset 12 of both objects. The ints at
    /// 24 and 28 are then stored as 0 or 1, so a source value of 5 becomes 1. These are the same
    /// ints written by SetBrowseViaCategories and SetBrowseFromRegistry.
    /// </summary>
    internal static unsafe COCKMachineParameters* AssignMachineParameters(COCKMachineParameters* parameters, COCKMachineParameters* rhs)
    {
        if (parameters == null)
        {
            AfxThrowInvalidArgException();
        }
        fuh((CComInstantiationParameters*)parameters, (CComInstantiationParameters*)rhs);
        fvw((CComSupportParameters*)((byte*)parameters + 12), (CComSupportParameters*)((byte*)rhs + 12));
        if (rhs == null)
        {
            AfxThrowInvalidArgException();
        }
        *(int*)((byte*)parameters + 24) = *(int*)((byte*)rhs + 24) != 0 ? 1 : 0;
        *(int*)((byte*)parameters + 28) = *(int*)((byte*)rhs + 28) != 0 ? 1 : 0;
        return parameters;
    }

    /// <summary>
    /// Writes the int at offset 28 as 1 or 0.
    /// </summary>
    internal static unsafe void SetBrowseFromRegistry(COCKMachineParameters* parameters, [MarshalAs(UnmanagedType.U1)] bool BrowseFromRegistry)
    {
        if (parameters == null)
        {
            AfxThrowInvalidArgException();
        }
        *(int*)((byte*)parameters + 28) = BrowseFromRegistry ? 1 : 0;
    }

    /// <summary>
    /// Writes the int at offset 24 as 1 or 0.
    /// </summary>
    internal static unsafe void SetBrowseViaCategories(COCKMachineParameters* parameters, [MarshalAs(UnmanagedType.U1)] bool BrowseViaCategories)
    {
        if (parameters == null)
        {
            AfxThrowInvalidArgException();
        }
        *(int*)((byte*)parameters + 24) = BrowseViaCategories ? 1 : 0;
    }

    /// <summary>
    /// Treats the mode object as its parameter block at offset 0 and hands both objects to
    /// AssignModeParameters.
    /// </summary>
    internal static unsafe COCKMode* AssignMode(COCKMode* mode, COCKMode* rhs)
    {
        if (mode == null)
        {
            AfxThrowInvalidArgException();
        }
        AssignModeParameters((COCKModeParameters*)mode, (COCKModeParameters*)rhs);
        return mode;
    }

    internal static unsafe void DestructModeParameters(COCKModeParameters* parameters)
    {
    }

    /// <summary>
    /// kvb receives both parameter blocks; the target is returned for chaining.
    /// </summary>
    internal static unsafe COCKModeParameters* AssignModeParameters(COCKModeParameters* parameters, COCKModeParameters* rhs)
    {
        if (parameters == null)
        {
            AfxThrowInvalidArgException();
        }
        kvb(parameters, rhs);
        return parameters;
    }

    /// <summary>
    /// Delegates to kvk on the address 28 bytes past the element.
    /// </summary>
    internal static unsafe void DestructNodeElement(COCKNodeElement* element)
    {
        kvk((COCKNodeElement*)((byte*)element + 28));
    }

    /// <summary>
    /// Same 4-byte loop as the other pointer-array overloads, used here for node element pointers.
    /// </summary>
    internal static unsafe void SerializeElements(CArchive* ar, COCKNodeElement** pElements, int nCount)
    {
        const uint elementSize = 4u;
        const uint maxChunk = int.MaxValue / 4;
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        bool storing = (*(int*)((byte*)ar + 24) & 1) == 0;
        byte* cursor = (byte*)pElements;
        uint remaining = (uint)nCount;
        while (remaining > 0u)
        {
            uint chunk = remaining < maxChunk ? remaining : maxChunk;
            uint size = chunk * elementSize;
            if (storing)
            {
                lce(ar, cursor, size);
            }
            else if (lcd(ar, cursor, size) != size)
            {
                AfxThrowArchiveException(ArchiveEndOfFile, null);
                return;
            }
            remaining -= chunk;
            cursor += size;
        }
    }

    /// <summary>
    /// Delegates to kwl on the address 488 bytes past the topic.
    /// </summary>
    internal static unsafe void DestructTopic(COCKTopic* topic)
    {
        kwl((COCKTopic*)((byte*)topic + 488));
    }

    /// <summary>
    /// The link-state, VTQ, period and flag hooks only check the topic; their old values are not
    /// read.
    /// </summary>
    internal static unsafe void OnTopicLinkStateChanged(COCKTopic* topic, tagOCKLINKSTATE OldValue)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnTopicVtqChanged(COCKTopic* topic, CVTQ* OldVTQ, int OldErrorCode)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnTopicPeriodChanged(COCKTopic* topic, long OldValue)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void OnTopicFlagChanged(COCKTopic* topic, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// Unlike the other topic hooks, this one passes the int at 368 and the byte at 340 to fqj and
    /// throws when fqj returns 0.
    /// </summary>
    internal static unsafe void OnTopicActiveChanged(COCKTopic* topic, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
        if (fqj(*(int*)((byte*)topic + 368), *((byte*)topic + 340)) == 0)
        {
            AfxThrowInvalidArgException();
        }
    }

    /// <summary>
    /// Topic accessors read fixed offsets after a null check: client 316, link 320, client handle
    /// 324, client state 328, error code 392 and the enabled byte at 342.
    /// </summary>
    internal static unsafe COCKClient* GetTopicClient(COCKTopic* topic)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(COCKClient**)((byte*)topic + 316);
    }

    internal static unsafe uint GetTopicClientHandle(COCKTopic* topic)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(uint*)((byte*)topic + 324);
    }

    internal static unsafe tagCLIENTSTATE GetTopicClientState(COCKTopic* topic)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(tagCLIENTSTATE*)((byte*)topic + 328);
    }

    internal static unsafe int GetTopicErrorCode(COCKTopic* topic)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(int*)((byte*)topic + 392);
    }

    /// <summary>
    /// AttachTopic and DetachTopic test ownership through this offset-320 pointer.
    /// </summary>
    internal static unsafe COCKLink* GetTopicLink(COCKTopic* topic)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
        return *(COCKLink**)((byte*)topic + 320);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsTopicEnabled(COCKTopic* topic)
    {
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
        return *((byte*)topic + 342) != 0;
    }

    /// <summary>
    /// Recomputes the ushort at 404 from the requested type at 20, using the request when it is
    /// non-zero and the ushort at 306 otherwise. A request of 5 stores 5, while a request of 0 with
    /// 8 at 306 stores 8. OldValue is not consulted.
    /// </summary>
    internal static unsafe void OnRequestedDataTypeChanged(COCKTopic* topic, ushort OldValue)
    {
        byte* fields = (byte*)topic;
        if (topic == null)
        {
            AfxThrowInvalidArgException();
        }
        ushort requestedType = *(ushort*)(fields + 20);
        *(ushort*)(fields + 404) = requestedType != 0 ? requestedType : *(ushort*)(fields + 306);
    }
}
