/*
 * Static helpers that work on native object layouts through fixed byte offsets. They cover
 * removing a keyed entry from a chained hash table, tracking the largest count a collection has
 * reached, and forwarding count and add/remove events to a handle at offset 128. They also read or
 * write arrays of 4-byte items through an archive in bounded chunks, tear down singly linked
 * lists, and drive calls on a client and its processors at +204 and +220. The collection types jd,
 * jz, jf, jy, jh and jx are read with one shared layout: count at +24, peak count at +124, handle
 * at +128, and a critical section at +80 guarding a loop on +112. The lists share another layout:
 * head at +4, count at +12, free list at +16 and a block pointer at +20 that goes to lbo.
 */
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Removes the entry whose key matches from the chained hash table at e, which keeps its bucket
    /// array at +4, bucket count at +8, entry count at +12 and free list at +16. It returns 1 after
    /// a removal and 0 when there are no buckets or no entry matches.
    /// </summary>
    internal static int jli(qg* e, char* key)
    {
        int result;
        qg.CAssoc* assoc;
        qg.CAssoc** link;
        // Without a bucket array nothing can be stored, so the lookup is skipped and 0 is
        // returned.
        if (*(qg.CAssoc***)((byte*)e + 4) != null)
        {
            uint hashValue = gap(key);
            // The bucket index is the hash modulo the bucket count; for example, hash 1005 with 17
            // buckets gives 1005 % 17 = 2. link holds the address of the slot that points at the
            // current node, so a match can be unlinked by writing through it.
            link = *(qg.CAssoc***)((byte*)e + 4) + hashValue % (uint)*(int*)((byte*)e + 8);
            assoc = *link;
            while (assoc != null)
            {
                // The stored hash at +12 is compared first, so lbm runs only on nodes with the
                // same hash. A nonzero lbm result means the keys differ, and the walk moves link
                // to the node's next field at +8.
                if (*(uint*)((byte*)assoc + 12) != hashValue || lbm((ATL.an*)assoc, key) != 0)
                {
                    link = (qg.CAssoc**)((byte*)assoc + 8);
                    assoc = *link;
                    continue;
                }
                *link = *(qg.CAssoc**)((byte*)assoc + 8);
                // The node is passed to lcc and then pushed onto the free list at +16 for reuse,
                // not returned to the allocator.
                lcc((ATL.an*)assoc);
                *(qg.CAssoc**)((byte*)assoc + 8) = *(qg.CAssoc**)((byte*)e + 16);
                *(qg.CAssoc**)((byte*)e + 16) = assoc;
                // When the count reaches zero, jqz is called on the whole table right after the
                // last entry leaves.
                int remaining = *(int*)((byte*)e + 12) - 1;
                *(int*)((byte*)e + 12) = remaining;
                if (remaining == 0)
                {
                    jqz(e);
                }
                return 1;
            }
        }
        result = 0;
        return result;
    }

    /// <summary>
    /// Calls ldb with argument 3 only when the stored pointer is non-null, and clears the stored
    /// field in both cases.
    /// </summary>
    internal static void ReleaseNativeHandle(ATL.ql* e)
    {
        ATL.an* data = *(ATL.an**)e;
        if (data != null)
        {
            ldb(data, 3U);
        }
        *(int*)e = 0;
    }

    /// <summary>
    /// Unlike ReleaseNativeHandle, this passes the stored interface pointer to lbj without a null
    /// check before zeroing the field.
    /// </summary>
    internal static void ReleaseNativeBuffer(ATL.qm* e)
    {
        lbj(*(IUnknown**)e);
        *(int*)e = 0;
    }

    /// <summary>
    /// Count-change hook that keeps +124 at the largest count seen at +24, so it only grows; for
    /// example, counts 3, 7 and 5 leave it at 7. OldValue is not read.
    /// </summary>
    internal static void jni(jd* e, int OldValue)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        int size = *(int*)((byte*)e + 24);
        if (size > *(int*)((byte*)e + 124))
        {
            *(int*)((byte*)e + 124) = size;
        }
    }

    /// <summary>
    /// Add and remove hooks for jd with no effect; the jz, jy and jx counterparts below forward to
    /// the handle at +128 instead.
    /// </summary>
    internal static void OnElementAdded(jd* e, je* Element)
    {
    }

    internal static void OnElementRemoved(jd* e, je* Element)
    {
    }

    /// <summary>
    /// Calls jsf and then throws if the count at +24 is still nonzero when jsf returns.
    /// </summary>
    internal static void jnm(jd* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        jsf(e);
        if (*(int*)((byte*)e + 24) != 0)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static void OnElementFlagChanged(jd* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static void OnGroupFlagChanged(jz* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    /// <summary>
    /// Same peak update as jni, then reports the new count through the handle at +128.
    /// </summary>
    internal static void jnq(jz* e, int OldValue)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        int size = *(int*)((byte*)e + 24);
        if (size > *(int*)((byte*)e + 124))
        {
            *(int*)((byte*)e + 124) = size;
        }
        // A zero handle skips the report; otherwise gcg receives the handle and the count
        // reinterpreted as unsigned.
        if (*(int*)((byte*)e + 128) != 0)
        {
            gcg(*(int*)((byte*)e + 128), (uint)*(int*)((byte*)e + 24));
        }
    }

    /// <summary>
    /// Passes only the handle at +128 to gce, and does nothing when the handle is zero; Element is
    /// not used.
    /// </summary>
    internal static void jnr(jz* e, je* Element)
    {
        if (*(int*)((byte*)e + 128) != 0)
        {
            gce(*(int*)((byte*)e + 128));
        }
    }

    /// <summary>
    /// Counterpart of jnr that calls gcf under the same zero-handle check.
    /// </summary>
    internal static void jns(jz* e, je* Element)
    {
        if (*(int*)((byte*)e + 128) != 0)
        {
            gcf(*(int*)((byte*)e + 128));
        }
    }

    /// <summary>
    /// Same peak-count update as jni, applied to a jf.
    /// </summary>
    internal static void jnt(jf* e, int OldValue)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        int size = *(int*)((byte*)e + 24);
        if (size > *(int*)((byte*)e + 124))
        {
            *(int*)((byte*)e + 124) = size;
        }
    }

    internal static void OnNodeAdded(jf* e, jg* Element)
    {
    }

    internal static void OnNodeRemoved(jf* e, jg* Element)
    {
    }

    /// <summary>
    /// Same check as jnm: after jsi returns, a nonzero count at +24 throws.
    /// </summary>
    internal static void jnx(jf* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        jsi(e);
        if (*(int*)((byte*)e + 24) != 0)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static void OnNodeFlagChanged(jf* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static void OnLinkFlagChanged(jy* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    /// <summary>
    /// Same as jnq for jy: peak update, then gcg with the count when the handle at +128 is set.
    /// </summary>
    internal static void job(jy* e, int OldValue)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        int size = *(int*)((byte*)e + 24);
        if (size > *(int*)((byte*)e + 124))
        {
            *(int*)((byte*)e + 124) = size;
        }
        if (*(int*)((byte*)e + 128) != 0)
        {
            gcg(*(int*)((byte*)e + 128), (uint)*(int*)((byte*)e + 24));
        }
    }

    /// <summary>
    /// Same handle check as jnr, calling gce for a jy; Element is not used.
    /// </summary>
    internal static void joc(jy* e, jg* Element)
    {
        if (*(int*)((byte*)e + 128) != 0)
        {
            gce(*(int*)((byte*)e + 128));
        }
    }

    /// <summary>
    /// Same handle check as jns, calling gcf for a jy.
    /// </summary>
    internal static void jod(jy* e, jg* Element)
    {
        if (*(int*)((byte*)e + 128) != 0)
        {
            gcf(*(int*)((byte*)e + 128));
        }
    }

    /// <summary>
    /// Same peak-count update as jni, applied to a jh.
    /// </summary>
    internal static void joh(jh* e, int OldValue)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        int size = *(int*)((byte*)e + 24);
        if (size > *(int*)((byte*)e + 124))
        {
            *(int*)((byte*)e + 124) = size;
        }
    }

    internal static void OnSubscriptionAdded(jh* e, ji* Element)
    {
    }

    internal static void OnSubscriptionRemoved(jh* e, ji* Element)
    {
    }

    /// <summary>
    /// Calls jsn and then throws if the count at +24 is still nonzero.
    /// </summary>
    internal static void jom(jh* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        jsn(e);
        if (*(int*)((byte*)e + 24) != 0)
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static void OnSubscriptionFlagChanged(jh* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    internal static void OnSessionFlagChanged(jx* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }

    /// <summary>
    /// Same as jnq for jx: peak update, then gcg when the handle at +128 is set.
    /// </summary>
    internal static void joq(jx* e, int OldValue)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        int size = *(int*)((byte*)e + 24);
        if (size > *(int*)((byte*)e + 124))
        {
            *(int*)((byte*)e + 124) = size;
        }
        if (*(int*)((byte*)e + 128) != 0)
        {
            gcg(*(int*)((byte*)e + 128), (uint)*(int*)((byte*)e + 24));
        }
    }

    /// <summary>
    /// Calls gce on the handle at +128 for a jx when it is nonzero.
    /// </summary>
    internal static void jor(jx* e, ji* Element)
    {
        if (*(int*)((byte*)e + 128) != 0)
        {
            gce(*(int*)((byte*)e + 128));
        }
    }

    /// <summary>
    /// Calls gcf on the handle at +128 for a jx when it is nonzero.
    /// </summary>
    internal static void jos(jx* e, ji* Element)
    {
        if (*(int*)((byte*)e + 128) != 0)
        {
            gcf(*(int*)((byte*)e + 128));
        }
    }

    /// <summary>
    /// Same pattern as ReleaseNativeBuffer: lbj on the stored interface pointer without a null
    /// check, then the field is zeroed.
    /// </summary>
    internal static void ReleaseNativeSlot(ATL.qv* e)
    {
        lbj(*(IUnknown**)e);
        *(int*)e = 0;
    }

    /// <summary>
    /// Zeroes only the first 4 bytes of the subscription; the next two helpers do the same for node
    /// and element.
    /// </summary>
    internal static void ClearSubscriptionHandle(ji* e)
    {
        *(int*)e = 0;
    }

    internal static void ClearNodeHandle(jg* e)
    {
        *(int*)e = 0;
    }

    internal static void ClearElementHandle(je* e)
    {
        *(int*)e = 0;
    }

    /// <summary>
    /// Forwards to jng on the object embedded 416 bytes into e.
    /// </summary>
    internal static void jqk(ATL.qn* e)
    {
        jng((ATL.qn*)((byte*)e + 416));
    }

    /// <summary>
    /// Forwards to jno on the jd embedded at +128.
    /// </summary>
    internal static void jql(jd* e)
    {
        jno((jd*)((byte*)e + 128));
    }

    /// <summary>
    /// Forwards to jnz on the jf embedded at +128.
    /// </summary>
    internal static void jqm(jf* e)
    {
        jnz((jf*)((byte*)e + 128));
    }

    /// <summary>
    /// Forwards to joo on the jh embedded at +128.
    /// </summary>
    internal static void jqn(jh* e)
    {
        joo((jh*)((byte*)e + 128));
    }

    /// <summary>
    /// Moves nCount 4-byte elements between pElements and the archive. When bit 0 of the archive
    /// field at +24 is clear they are written with lce, and when it is set they are read with lcd.
    /// A null array with a nonzero count throws, while a zero count touches nothing.
    /// </summary>
    internal static void jqo(CArchive* ar, ji* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            ji* current = pElements;
            if (nCount != 0)
            {
                do
                {
                    // The cap keeps chunk * 4 at most 2,147,483,644 bytes. For example,
                    // 600,000,000 elements go out as 536,870,911 and then 63,129,089.
                    uint chunk = (remaining >= 536870911U) ? 536870911U : remaining;
                    lce(ar, current, chunk * 4U);
                    remaining -= chunk;
                    current += chunk;
                }
                while (remaining > 0U);
            }
            return;
        }
        uint left = (uint)nCount;
        ji* target = pElements;
        if (nCount != 0)
        {
            do
            {
                uint chunk = (left >= 536870911U) ? 536870911U : left;
                uint byteCount = chunk * 4U;
                // On read, any transfer shorter than requested throws an archive exception, so a
                // truncated stream does not leave part of the array silently unfilled.
                if (lcd(ar, target, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                left -= chunk;
                target += chunk;
            }
            while (left > 0U);
        }
    }

    /// <summary>
    /// Same chunked write/read as jqo, with each pointer in the array counted as 4 bytes.
    /// </summary>
    internal static void jqp(CArchive* ar, qb** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            qb** current = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk = (remaining >= 536870911U) ? 536870911U : remaining;
                    lce(ar, current, chunk * 4U);
                    remaining -= chunk;
                    current += chunk;
                }
                while (remaining > 0U);
            }
            return;
        }
        uint left = (uint)nCount;
        qb** target = pElements;
        if (nCount != 0)
        {
            do
            {
                uint chunk = (left >= 536870911U) ? 536870911U : left;
                uint byteCount = chunk * 4U;
                if (lcd(ar, target, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                left -= chunk;
                target += chunk;
            }
            while (left > 0U);
        }
    }

    /// <summary>
    /// Same chunked transfer as jqo for an array of jg values.
    /// </summary>
    internal static void jqq(CArchive* ar, jg* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            jg* current = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk = (remaining >= 536870911U) ? 536870911U : remaining;
                    lce(ar, current, chunk * 4U);
                    remaining -= chunk;
                    current += chunk;
                }
                while (remaining > 0U);
            }
            return;
        }
        uint left = (uint)nCount;
        jg* target = pElements;
        if (nCount != 0)
        {
            do
            {
                uint chunk = (left >= 536870911U) ? 536870911U : left;
                uint byteCount = chunk * 4U;
                if (lcd(ar, target, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                left -= chunk;
                target += chunk;
            }
            while (left > 0U);
        }
    }

    /// <summary>
    /// Same chunked transfer as jqo for an array of je values.
    /// </summary>
    internal static void jqr(CArchive* ar, je* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            je* current = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk = (remaining >= 536870911U) ? 536870911U : remaining;
                    lce(ar, current, chunk * 4U);
                    remaining -= chunk;
                    current += chunk;
                }
                while (remaining > 0U);
            }
            return;
        }
        uint left = (uint)nCount;
        je* target = pElements;
        if (nCount != 0)
        {
            do
            {
                uint chunk = (left >= 536870911U) ? 536870911U : left;
                uint byteCount = chunk * 4U;
                if (lcd(ar, target, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                left -= chunk;
                target += chunk;
            }
            while (left > 0U);
        }
    }

    /// <summary>
    /// Same chunked transfer as jqo for an array of CHResult values.
    /// </summary>
    internal static void jqs(CArchive* ar, CHResult* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CHResult* current = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk = (remaining >= 536870911U) ? 536870911U : remaining;
                    lce(ar, current, chunk * 4U);
                    remaining -= chunk;
                    current += chunk;
                }
                while (remaining > 0U);
            }
            return;
        }
        uint left = (uint)nCount;
        CHResult* target = pElements;
        if (nCount != 0)
        {
            do
            {
                uint chunk = (left >= 536870911U) ? 536870911U : left;
                uint byteCount = chunk * 4U;
                if (lcd(ar, target, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                left -= chunk;
                target += chunk;
            }
            while (left > 0U);
        }
    }

    /// <summary>
    /// Same chunked transfer as jqo for an array of eg pointers.
    /// </summary>
    internal static void jqt(CArchive* ar, eg** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            eg** current = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk = (remaining >= 536870911U) ? 536870911U : remaining;
                    lce(ar, current, chunk * 4U);
                    remaining -= chunk;
                    current += chunk;
                }
                while (remaining > 0U);
            }
            return;
        }
        uint left = (uint)nCount;
        eg** target = pElements;
        if (nCount != 0)
        {
            do
            {
                uint chunk = (left >= 536870911U) ? 536870911U : left;
                uint byteCount = chunk * 4U;
                if (lcd(ar, target, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(3, 0);
                    return;
                }
                left -= chunk;
                target += chunk;
            }
            while (left > 0U);
        }
    }

    /// <summary>
    /// Empties the list: it walks from the head at +4 through each node's next pointer at +0 and
    /// calls joy on the payload at node+8. It then zeroes the count, the free list and the fields
    /// at +8 and +4, and passes the block pointer at +20 to lbo before clearing it.
    /// </summary>
    internal static void jqv(nq* e)
    {
        nq.CNode* node = *(nq.CNode**)((byte*)e + 4);
        if (node != null)
        {
            do
            {
                joy((ji*)((byte*)node + 8));
                node = *(nq.CNode**)node;
            }
            while (node != null);
        }
        *(int*)((byte*)e + 12) = 0;
        *(int*)((byte*)e + 16) = 0;
        *(int*)((byte*)e + 8) = 0;
        *(int*)((byte*)e + 4) = 0;
        lbo(*(int*)((byte*)e + 20));
        *(int*)((byte*)e + 20) = 0;
    }

    /// <summary>
    /// Frees one node by calling joy on its payload and pushing the node onto the free list at +16.
    /// The node is not unlinked from the main chain here. When the count drops from 1 to 0, jqv
    /// resets the whole list, including its blocks.
    /// </summary>
    internal static void jqx(nq* e, nq.CNode* A_0)
    {
        joy((ji*)((byte*)A_0 + 8));
        *(nq.CNode**)A_0 = *(nq.CNode**)((byte*)e + 16);
        *(nq.CNode**)((byte*)e + 16) = A_0;
        int remaining = *(int*)((byte*)e + 12) - 1;
        *(int*)((byte*)e + 12) = remaining;
        if (remaining == 0)
        {
            jqv(e);
        }
    }

    /// <summary>
    /// Same teardown as jqv for an iy list.
    /// </summary>
    internal static void jrg(iy* e)
    {
        iy.CNode* node = *(iy.CNode**)((byte*)e + 4);
        if (node != null)
        {
            do
            {
                joy((ji*)((byte*)node + 8));
                node = *(iy.CNode**)node;
            }
            while (node != null);
        }
        *(int*)((byte*)e + 12) = 0;
        *(int*)((byte*)e + 16) = 0;
        *(int*)((byte*)e + 8) = 0;
        *(int*)((byte*)e + 4) = 0;
        lbo(*(int*)((byte*)e + 20));
        *(int*)((byte*)e + 20) = 0;
    }

    /// <summary>
    /// Same teardown as jqv for a ja list, with joe called on each jg payload.
    /// </summary>
    internal static void jri(ja* e)
    {
        ja.CNode* node = *(ja.CNode**)((byte*)e + 4);
        if (node != null)
        {
            do
            {
                joe((jg*)((byte*)node + 8));
                node = *(ja.CNode**)node;
            }
            while (node != null);
        }
        *(int*)((byte*)e + 12) = 0;
        *(int*)((byte*)e + 16) = 0;
        *(int*)((byte*)e + 8) = 0;
        *(int*)((byte*)e + 4) = 0;
        lbo(*(int*)((byte*)e + 20));
        *(int*)((byte*)e + 20) = 0;
    }

    /// <summary>
    /// Same teardown as jqv for a jb list, with jou called on each je payload.
    /// </summary>
    internal static void jrj(jb* e)
    {
        jb.CNode* node = *(jb.CNode**)((byte*)e + 4);
        if (node != null)
        {
            do
            {
                jou((je*)((byte*)node + 8));
                node = *(jb.CNode**)node;
            }
            while (node != null);
        }
        *(int*)((byte*)e + 12) = 0;
        *(int*)((byte*)e + 16) = 0;
        *(int*)((byte*)e + 8) = 0;
        *(int*)((byte*)e + 4) = 0;
        lbo(*(int*)((byte*)e + 20));
        *(int*)((byte*)e + 20) = 0;
    }

    /// <summary>
    /// Maps the result of jto: 0 returns 0 without touching Element, 1 calls jtn to fill Element
    /// and returns 1, and any other value throws.
    /// </summary>
    internal static int WaitForNode(jf* e, uint Timeout, jg* Element)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        int state = jto(e, Timeout);
        int result;
        if (state == 0)
        {
            result = 0;
        }
        else
        {
            if (state != 1)
            {
                AfxThrowInvalidArgException();
            }
            jtn(e, Element);
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// ghu and ghv on the critical section at +28 bracket the jst call, and a nonzero jst result
    /// becomes true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool jsp(jj* e, uint Handle)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        ghu((CSynCriticalSection*)((byte*)e + 28));
        int result;
        if (jst((iv*)e, Handle) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        ghv((CSynCriticalSection*)((byte*)e + 28));
        return result != 0;
    }

    /// <summary>
    /// Same locked pattern as jsp, using jss on the object viewed as an iu.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool jsq(jk* e, uint Handle)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        ghu((CSynCriticalSection*)((byte*)e + 28));
        int result;
        if (jss((iu*)e, Handle) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        ghv((CSynCriticalSection*)((byte*)e + 28));
        return result != 0;
    }

    /// <summary>
    /// Under the critical section at +80, calls jsl repeatedly while the field at +112 is nonzero.
    /// When +112 equals the field at +16 it is zeroed first, so that pass is the last. A zero count
    /// at +24 inside the loop throws.
    /// </summary>
    internal static void jtw(jh* e)
    {
        ghu((CSynCriticalSection*)((byte*)e + 80));
        if ((byte*)e + 12 == null)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)((byte*)e + 112) != 0)
        {
            do
            {
                if (*(int*)((byte*)e + 112) == *(int*)((byte*)e + 16))
                {
                    *(int*)((byte*)e + 112) = 0;
                }
                if (*(int*)((byte*)e + 24) == 0)
                {
                    AfxThrowInvalidArgException();
                    break;
                }
                jsl(e);
            }
            while (*(int*)((byte*)e + 112) != 0);
        }
        if ((byte*)e + 12 == null)
        {
            AfxThrowInvalidArgException();
        }
        ghv((CSynCriticalSection*)((byte*)e + 80));
    }

    /// <summary>
    /// Same node release as jqx for an iy list, calling jrg when the count reaches zero.
    /// </summary>
    internal static void jud(iy* e, iy.CNode* A_0)
    {
        joy((ji*)((byte*)A_0 + 8));
        *(iy.CNode**)A_0 = *(iy.CNode**)((byte*)e + 16);
        *(iy.CNode**)((byte*)e + 16) = A_0;
        int remaining = *(int*)((byte*)e + 12) - 1;
        *(int*)((byte*)e + 12) = remaining;
        if (remaining == 0)
        {
            jrg(e);
        }
    }

    /// <summary>
    /// Initializes a pair in place with key keyval and a zero second field at +4, and returns the
    /// same pointer.
    /// </summary>
    internal static ny.CPair* juk(ny.CPair* e, uint keyval)
    {
        *(int*)e = (int)keyval;
        *(int*)((byte*)e + 4) = 0;
        return e;
    }

    /// <summary>
    /// Same locked loop as jtw for a jd, calling jum on each pass.
    /// </summary>
    internal static void jul(jd* e)
    {
        ghu((CSynCriticalSection*)((byte*)e + 80));
        if ((byte*)e + 12 == null)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)((byte*)e + 112) != 0)
        {
            do
            {
                if (*(int*)((byte*)e + 112) == *(int*)((byte*)e + 16))
                {
                    *(int*)((byte*)e + 112) = 0;
                }
                if (*(int*)((byte*)e + 24) == 0)
                {
                    AfxThrowInvalidArgException();
                    break;
                }
                jum(e);
            }
            while (*(int*)((byte*)e + 112) != 0);
        }
        if ((byte*)e + 12 == null)
        {
            AfxThrowInvalidArgException();
        }
        ghv((CSynCriticalSection*)((byte*)e + 80));
    }

    /// <summary>
    /// Same locked loop as jtw for a jf, calling juo on each pass.
    /// </summary>
    internal static void jun(jf* e)
    {
        ghu((CSynCriticalSection*)((byte*)e + 80));
        if ((byte*)e + 12 == null)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)((byte*)e + 112) != 0)
        {
            do
            {
                if (*(int*)((byte*)e + 112) == *(int*)((byte*)e + 16))
                {
                    *(int*)((byte*)e + 112) = 0;
                }
                if (*(int*)((byte*)e + 24) == 0)
                {
                    AfxThrowInvalidArgException();
                    break;
                }
                juo(e);
            }
            while (*(int*)((byte*)e + 112) != 0);
        }
        if ((byte*)e + 12 == null)
        {
            AfxThrowInvalidArgException();
        }
        ghv((CSynCriticalSection*)((byte*)e + 80));
    }

    /// <summary>
    /// Same node release as jqx for a ja list, calling joe on the payload and jri at zero.
    /// </summary>
    internal static void jus(ja* e, ja.CNode* A_0)
    {
        joe((jg*)((byte*)A_0 + 8));
        *(ja.CNode**)A_0 = *(ja.CNode**)((byte*)e + 16);
        *(ja.CNode**)((byte*)e + 16) = A_0;
        int remaining = *(int*)((byte*)e + 12) - 1;
        *(int*)((byte*)e + 12) = remaining;
        if (remaining == 0)
        {
            jri(e);
        }
    }

    /// <summary>
    /// Same node release as jqx for a jb list, calling jou on the payload and jrj at zero.
    /// </summary>
    internal static void jut(jb* e, jb.CNode* A_0)
    {
        jou((je*)((byte*)A_0 + 8));
        *(jb.CNode**)A_0 = *(jb.CNode**)((byte*)e + 16);
        *(jb.CNode**)((byte*)e + 16) = A_0;
        int remaining = *(int*)((byte*)e + 12) - 1;
        *(int*)((byte*)e + 12) = remaining;
        if (remaining == 0)
        {
            jrj(e);
        }
    }

    /// <summary>
    /// Has no body, so nothing is freed by this overload.
    /// </summary>
    internal static void delete(void* A_0, void* A_1, d.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Calls gqg on the CClient 152 bytes before e, then passes e-112 to jwx. Because jwx writes 16
    /// and 12 bytes before its argument, the fields at e-128 and e-124 receive 10000.
    /// </summary>
    internal static void jvm(COCKClientBase* e)
    {
        if ((byte*)e - 368 == null)
        {
            AfxThrowInvalidArgException();
        }
        gqg((CClient*)((byte*)e - 152));
        jwx((COCKClientBaseParameters*)((byte*)e - 112));
    }

    /// <summary>
    /// Calls the abstract client first, then the callback processor at +204, then the response
    /// processor at +220.
    /// </summary>
    internal static void jvn(COCKClientBase* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        gkl((CAbstractClient*)e);
        ftn((CCallbackProcessor*)((byte*)e + 204));
        gfc((CResponseProcessor*)((byte*)e + 220));
    }

    /// <summary>
    /// Runs in the reverse order of jvn: the response processor at +220, then the callback
    /// processor at +204, then the abstract client.
    /// </summary>
    internal static void jvo(COCKClientBase* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        gfd((CResponseProcessor*)((byte*)e + 220));
        fto((CCallbackProcessor*)((byte*)e + 204));
        gkm((CAbstractClient*)e);
    }

    /// <summary>
    /// Uses the same client, callback, response order as jvn, with glj, ftu and gfj.
    /// </summary>
    internal static void jvp(COCKClientBase* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        glj((CAbstractClient*)e);
        ftu((CCallbackProcessor*)((byte*)e + 204));
        gfj((CResponseProcessor*)((byte*)e + 220));
    }

    /// <summary>
    /// Uses the same client, callback, response order as jvn, with glk, ftt and gfi.
    /// </summary>
    internal static void jvq(COCKClientBase* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        glk((CAbstractClient*)e);
        ftt((CCallbackProcessor*)((byte*)e + 204));
        gfi((CResponseProcessor*)((byte*)e + 220));
    }

    /// <summary>
    /// Returns the gqo result for the object viewed as a CClient.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsClientConnected(COCKClientBase* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        return gqo((CClient*)e);
    }

    /// <summary>
    /// Calls gqp on the object viewed as a CClient.
    /// </summary>
    internal static void DisconnectClient(COCKClientBase* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        gqp((CClient*)e);
    }

    /// <summary>
    /// Two specific status values at +188 select the stored value at +240 or +244. Any other status
    /// falls through to glw on the abstract client.
    /// </summary>
    internal static uint jvz(COCKClientBase* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        int status = *(int*)((byte*)e + 188);
        uint result;
        if (status != -1073442815)
        {
            if (status != -1073442810)
            {
                result = glw((CAbstractClient*)e);
            }
            else
            {
                result = (uint)*(int*)((byte*)e + 244);
            }
        }
        else
        {
            result = (uint)*(int*)((byte*)e + 240);
        }
        return result;
    }

    /// <summary>
    /// Calls gqx on the CClient located 152 bytes before e.
    /// </summary>
    internal static void jwa(COCKClientBase* e)
    {
        if ((byte*)e - 420 == null)
        {
            AfxThrowInvalidArgException();
        }
        gqx((CClient*)((byte*)e - 152));
    }

    /// <summary>
    /// Calls gqy on the CClient located 152 bytes before e.
    /// </summary>
    internal static void jwb(COCKClientBase* e)
    {
        if ((byte*)e - 420 == null)
        {
            AfxThrowInvalidArgException();
        }
        gqy((CClient*)((byte*)e - 152));
    }

    internal static void ReleaseClientBaseParameters(COCKClientBaseParameters* e)
    {
    }

    /// <summary>
    /// Writes 10000 into the two ints located 16 and 12 bytes before the given pointer.
    /// </summary>
    internal static void jwx(COCKClientBaseParameters* e)
    {
        *(int*)((byte*)e - 16) = 10000;
        *(int*)((byte*)e - 12) = 10000;
    }

    /// <summary>
    /// Copies the ints at +4 and +8 from rhs and returns e so that assignments can chain.
    /// </summary>
    internal static COCKClientBaseParameters* jwy(COCKClientBaseParameters* e, COCKClientBaseParameters* rhs)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        *(int*)((byte*)e + 4) = *(int*)((byte*)rhs + 4);
        *(int*)((byte*)e + 8) = *(int*)((byte*)rhs + 8);
        return e;
    }

    internal static void ReleaseClientParameters(COCKClientParameters* e)
    {
    }

    /// <summary>
    /// Fills eight ints from 40 to 12 bytes before the pointer with fixed defaults; the third is
    /// set to 0.
    /// </summary>
    internal static void jxd(COCKClientParameters* e)
    {
        *(int*)((byte*)e - 40) = 200;
        *(int*)((byte*)e - 36) = 5000;
        *(int*)((byte*)e - 32) = 0;
        *(int*)((byte*)e - 28) = 1000000;
        *(int*)((byte*)e - 24) = 1000000;
        *(int*)((byte*)e - 20) = 1000000;
        *(int*)((byte*)e - 16) = 1000;
        *(int*)((byte*)e - 12) = 10000;
    }

    /// <summary>
    /// Copies the fields from +4 to +32 and returns e. The field at +12 is normalized to 0 or 1, so
    /// a source value of 5 is stored as 1.
    /// </summary>
    internal static COCKClientParameters* jxe(COCKClientParameters* e, COCKClientParameters* rhs)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        *(int*)((byte*)e + 4) = *(int*)((byte*)rhs + 4);
        *(int*)((byte*)e + 8) = *(int*)((byte*)rhs + 8);
        byte flag;
        if (*(int*)((byte*)rhs + 12) == 0)
        {
            flag = 0;
        }
        else
        {
            flag = 1;
        }
        byte value = flag;
        *(int*)((byte*)e + 12) = value;
        *(int*)((byte*)e + 16) = *(int*)((byte*)rhs + 16);
        *(int*)((byte*)e + 20) = *(int*)((byte*)rhs + 20);
        *(int*)((byte*)e + 24) = *(int*)((byte*)rhs + 24);
        *(int*)((byte*)e + 28) = *(int*)((byte*)rhs + 28);
        *(int*)((byte*)e + 32) = *(int*)((byte*)rhs + 32);
        return e;
    }

    /// <summary>
    /// Calls hye on +380 and fyc on +400. The two fuf calls act on +468 (488 - 20) and +444 (456 -
    /// 12).
    /// </summary>
    internal static void jxi(COCKConsumer* e)
    {
        hye((COCKConsumer*)((byte*)e + 380));
        COCKMachineParameters* machineParameters = (COCKMachineParameters*)((byte*)e + 488);
        fuf((CComInstantiationParameters*)((byte*)machineParameters - 20));
        CClientParameters* clientParameters = (CClientParameters*)((byte*)e + 456);
        fuf((CComInstantiationParameters*)((byte*)clientParameters - 12));
        fyc((CInitializable*)((byte*)e + 400));
    }

    /// <summary>
    /// Allocates 1460 bytes and constructs a client in them with jxq(memory, 0, 1). If construction
    /// throws, ___CxxCallUnwindDelDtor with fqa handles the memory before the exception is
    /// rethrown. A null result, or a negative result from hjd on +248 or from jgw, throws instead
    /// of returning.
    /// </summary>
    internal static CAbstractClient* jxk(COCKConsumer* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        ATL.rh* memory = (ATL.rh*)@new(1460U);
        ATL.rh* client;
        try
        {
            if (memory != null)
            {
                client = jxq(memory, 0, 1);
            }
            else
            {
                client = null;
            }
        }
        catch
        {
            ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)memory);
            throw;
        }
        if (client == null)
        {
            AfxThrowInvalidArgException();
        }
        if (hjd((ATL.ei*)((byte*)client + 248)) < 0)
        {
            AfxThrowInvalidArgException();
        }
        if (jgw((COCKClient*)client) < 0)
        {
            AfxThrowInvalidArgException();
        }
        return (CAbstractClient*)client;
    }

    /// <summary>
    /// Calls jxp on +1264 and gun on +1384, then fuf on +1348 (1360 - 12) and lcc on +1316 (1320 -
    /// 4).
    /// </summary>
    internal static void jxu(ATL.rh* e)
    {
        jxp((ATL.rh*)((byte*)e + 1264));
        gun((CMachineClient*)((byte*)e + 1384));
        CClientParameters* clientParameters = (CClientParameters*)((byte*)e + 1360);
        fuf((CComInstantiationParameters*)((byte*)clientParameters - 12));
        CNamed* named = (CNamed*)((byte*)e + 1320);
        lcc((ATL.an*)((byte*)named - 4));
    }

    /// <summary>
    /// Calls gry on the consumer at +260 and fyc on +280. The two fuf calls act on +348 (368 - 20)
    /// and +324 (336 - 12).
    /// </summary>
    internal static void jyb(COCKConsumerBase* e)
    {
        COCKConsumerBase* consumer = (COCKConsumerBase*)((byte*)e + 260);
        gry((CConsumer*)consumer);
        COCKMachineParameters* machineParameters = (COCKMachineParameters*)((byte*)e + 368);
        fuf((CComInstantiationParameters*)((byte*)machineParameters - 20));
        CClientParameters* clientParameters = (CClientParameters*)((byte*)e + 336);
        fuf((CComInstantiationParameters*)((byte*)clientParameters - 12));
        fyc((CInitializable*)((byte*)e + 280));
    }
}
