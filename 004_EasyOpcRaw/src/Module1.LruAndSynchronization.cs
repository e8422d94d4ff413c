/*
 * Helpers that work on raw native objects by reading and writing fields at fixed byte offsets.
 * They cover an LRU usage counter, a sequencer's linked list of algorithms, chunked pointer-array
 * serialization through an archive, string hashing, wildcard matching, BSTR and SAFEARRAY
 * wrappers, and waitable handles. Most methods first throw an invalid-argument exception on a null
 * pointer or a wrong active state, then touch one or two fields. Several pairs share one layout:
 * the two Serialize helpers, the two Free*Node pool routines, and
 * GetFirstAlgorithm/GetNextAlgorithm, which walk the list that AllAlgorithmsCompleted also scans.
 * Many event hooks only validate their arguments and change nothing.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Cause code passed to AfxThrowArchiveException when lcd hands back fewer bytes than a chunk
    /// asked for.
    /// </summary>
    private const int ArchiveEndOfFile = 3;

    internal static unsafe void LruManagedOnValueChanged(CLRUManaged* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
    }
    internal static unsafe void TrackUsageDestruct(CTrackUsage* e)
    {
    }
    internal static unsafe void LruPropertyInitialize(ex* e)
    {
    }
    /// <summary>
    /// Tears down the two embedded members at offsets 28 and 48, in that order.
    /// </summary>
    internal static unsafe void LruManagedDestruct(CLRUManaged* e)
    {
        fza((CLRUManaged*)((nint)e + 28));
        fxb((CLockable*)((nint)e + 48));
    }
    /// <summary>
    /// Tears down the embedded member that starts 76 bytes into the LRU.
    /// </summary>
    internal static unsafe void LruDestruct(CLRU* e)
    {
        fzi((CLRU*)((nint)e + 76));
    }
    /// <summary>
    /// The added, removed and touched hooks only reject null pointers; none of them changes the
    /// LRU's fields.
    /// </summary>
    internal static unsafe void LruOnObjectAdded(CLRU* e, CLRUManaged* pObject)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
        if (pObject == default(CLRUManaged*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void LruOnObjectRemoved(CLRU* e, CLRUManaged* pObject)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
        if (pObject == default(CLRUManaged*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void LruOnObjectTouched(CLRU* e, CLRUManaged* pObject)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
        if (pObject == default(CLRUManaged*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void LruOnLock(CLRU* e)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void LruOnUnlock(CLRU* e)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LruIsEmpty(CLRU* e)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
        // Emptiness is judged only by the int at offset 24; zero means empty.
        return *(int*)((nint)e + 24) == 0;
    }
    /// <summary>
    /// Bumps the shared usage counter at offset 40, capped by the limit at offset 8. Example: limit
    /// 2 and counter 2 give 3, which throws; the 3 has already been stored by then.
    /// </summary>
    internal static unsafe void LruIncrementUsage(CLRU* e, CLRUManaged* pObject)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
        if (pObject == default(CLRUManaged*))
        {
            AfxThrowInvalidArgException();
        }
        // The object's owner pointer at offset 8 must be this same LRU, so an object can only
        // change the counter of the LRU it belongs to.
        if (*(CLRU**)((nint)pObject + 8) != e)
        {
            AfxThrowInvalidArgException();
        }
        int count = *(int*)((nint)e + 40) + 1;
        *(int*)((nint)e + 40) = count;
        if (count > *(int*)((nint)e + 8))
        {
            AfxThrowInvalidArgException();
        }
    }
    /// <summary>
    /// Mirror of LruIncrementUsage: the counter is stored first, so a decrement from 0 leaves -1 in
    /// the field and then throws.
    /// </summary>
    internal static unsafe void LruDecrementUsage(CLRU* e, CLRUManaged* pObject)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
        if (pObject == default(CLRUManaged*))
        {
            AfxThrowInvalidArgException();
        }
        if (*(CLRU**)((nint)pObject + 8) != e)
        {
            AfxThrowInvalidArgException();
        }
        int count = *(int*)((nint)e + 40) - 1;
        *(int*)((nint)e + 40) = count;
        if (count < 0)
        {
            AfxThrowInvalidArgException();
        }
    }
    /// <summary>
    /// Like the property hooks below, this only rejects a null pointer.
    /// </summary>
    internal static unsafe void LruOnCountChanged(CLRU* e, int OldCount)
    {
        if (e == default(CLRU*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void LruPropertyValidateGet(ex* e)
    {
        if (e == default(ex*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void LruPropertyValidateSet(ex* e)
    {
        if (e == default(ex*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void LruPropertyOnValueChanged(ex* e, CLRU* pOldValue)
    {
        if (e == default(ex*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void LruPropertyDestruct(ex* e)
    {
    }
    /// <summary>
    /// Moves nCount 4-byte pointers between the array and the archive. Bit 0 of the int at offset
    /// 24 of the archive picks the branch: lce when it is clear, lcd when it is set.
    /// </summary>
    internal static unsafe void SerializeLruManagedElements(CArchive* ar, CLRUManaged** pElements, int nCount)
    {
        // A null array is accepted only when nCount is zero; then neither loop runs.
        if (nCount != 0 && pElements == default(CLRUManaged**))
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CLRUManaged** current = pElements;
            while (remaining > 0u)
            {
                // Chunks are capped at 536870911 elements, so chunk << 2 is at most 2147483644
                // bytes and fits in 32 bits. Example: nCount 3 gives one chunk of 12 bytes.
                uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                lce(ar, (void*)current, chunk << 2);
                remaining -= chunk;
                // Advances by the bytes just handled so the next chunk starts right after them.
                current = (CLRUManaged**)((nint)current + (int)(chunk * 4u));
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            CLRUManaged** current = pElements;
            while (remaining > 0u)
            {
                uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                uint byteCount = chunk << 2;
                // Each chunk must come back whole; a short count throws with ArchiveEndOfFile.
                if (lcd(ar, (void*)current, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(ArchiveEndOfFile, 0);
                    break;
                }
                remaining -= chunk;
                current = (CLRUManaged**)((nint)current + (int)(chunk * 4u));
            }
        }
    }
    /// <summary>
    /// Returns a node to the pool. The node's first word links to the old free-list head at offset
    /// 16, and the node becomes the new head. Then the int at offset 12 is decremented; when it
    /// reaches zero the whole pool is reset.
    /// </summary>
    internal static unsafe void FreeLruNode(ey* e, ey.CNode* A_0)
    {
        *(ey.CNode**)A_0 = *(ey.CNode**)((nint)e + 16);
        *(ey.CNode**)((nint)e + 16) = A_0;
        ey.CNode* node;
        int count = *(int*)((nint)e + 12) - 1;
        *(int*)((nint)e + 12) = count;
        // Last node freed: the fields at offsets 4, 8, 12 and 16 are zeroed so the pool starts
        // over empty.
        if (count == 0)
        {
            node = *(ey.CNode**)((nint)e + 4);
            if (node != default(ey.CNode*))
            {
                do
                {
                    node = *(ey.CNode**)node;
                }
                while (node != default(ey.CNode*));
            }
            *(int*)((nint)e + 12) = 0;
            *(int*)((nint)e + 16) = 0;
            *(int*)((nint)e + 8) = 0;
            *(int*)((nint)e + 4) = 0;
            // Hands the int at offset 20 to lbo, then clears it so a later reset will not pass the
            // same value again.
            lbo(*(int*)((nint)e + 20));
            *(int*)((nint)e + 20) = 0;
        }
    }
    /// <summary>
    /// Hashes a zero-terminated UTF-16 string. AfxIsValidString with -1 checks up to the
    /// terminator, and an invalid string throws. The return 0 after the throw is reached only if
    /// that call returns. An empty string hashes to the seed 2166136261.
    /// </summary>
    internal static unsafe uint HashKey(char* key)
    {
        if (AfxIsValidString(key, -1) != 0)
        {
            uint hash = 2166136261u;
            char* end = key;
            while (*(short*)end != 0)
            {
                end++;
            }
            uint length = (uint)(end - key);
            // Long strings are sampled, not hashed in full. The stride is length / 10 + 1, and the
            // last up to 5 characters are always hashed one by one. Example: length 25 gives step
            // 3 and tailStart 20, so indexes 0,3,6,9,12,15,18 and then 21,22,23,24 are hashed.
            uint step = length / 10u + 1u;
            uint tailLength = length >= 5u ? 5u : length;
            uint tailStart = length - tailLength;
            uint index = 0u;
            if (0u < length)
            {
                do
                {
                    // Each sampled character is mixed in by multiplying the running hash by
                    // 16777619 and then xoring in the character.
                    hash = key[index] ^ hash * 16777619u;
                    // Once the next stride would reach the tail, the loop jumps to tailStart with
                    // step 1. The following add means the character at tailStart itself is skipped
                    // when the jump happens, as index 20 is in the length-25 example.
                    if (step != 1u && step + index >= tailStart)
                    {
                        index = tailStart;
                        step = 1u;
                    }
                    index = step + index;
                }
                while (index < length);
            }
            return hash;
        }
        AfxThrowInvalidArgException();
        return 0u;
    }
    /// <summary>
    /// Matches String against Pattern and returns 1 or 0. '*' matches any run, '?' one character,
    /// '#' one digit, and '[...]' one character from a set that may contain ranges, or from outside
    /// it when it starts with '!'. Every other pattern character must match exactly. It recurses
    /// only for '*'.
    /// </summary>
    internal static unsafe int MatchPattern(char* String, char* Pattern, int bCaseSensitive)
    {
        // When matching ignores case, both pattern and string characters are folded to upper case
        // before comparing. Example: 'a' (97) becomes 'A' (65).
        char ConvertCase(ushort value)
        {
            if (bCaseSensitive != 0)
            {
                return (char)value;
            }
            if (iswlower(value) != 0)
            {
                return (char)(value - 32u);
            }
            return (char)value;
        }
        while (true)
        {
            char patternChar = ConvertCase(*(ushort*)Pattern);
            Pattern++;
            switch (patternChar)
            {
            case '\0':
                // The end of the pattern is a match only if the string has also ended.
                return (*(ushort*)String == 0) ? 1 : 0;
            case '*':
                // Tries the rest of the pattern at each string position, advancing one character
                // per try. Example: "ab" against "*b" fails at "ab" and succeeds at "b".
                if (*(ushort*)String != 0)
                {
                    while (true)
                    {
                        int matched = MatchPattern(String, Pattern, bCaseSensitive);
                        String++;
                        if (matched != 0)
                        {
                            return 1;
                        }
                        if (*(ushort*)String == 0)
                        {
                            break;
                        }
                    }
                }
                // Reached when the string is empty or every position failed. String is now at its
                // terminator, so "a*" still matches "a" here and a trailing star can match
                // nothing.
                return MatchPattern(String, Pattern, bCaseSensitive);
            case '?':
                {
                    ushort anyChar = *(ushort*)String;
                    String++;
                    // '?' takes any character but cannot match past the end of the string.
                    if (anyChar == 0)
                    {
                        return 0;
                    }
                    continue;
                }
            case '#':
                {
                    // The digit test uses the raw character without case folding; the terminator
                    // is not a digit, so '#' fails at the end of the string.
                    char digitChar = *String;
                    String++;
                    if (iswdigit(digitChar) == 0)
                    {
                        return 0;
                    }
                    continue;
                }
            case '[':
                {
                    char stringChar = ConvertCase(*(ushort*)String);
                    String++;
                    // A set needs one string character to test; at the end of the string it fails.
                    if (stringChar == 0)
                    {
                        return 0;
                    }
                    char lowerBound = '\0';
                    // A leading '!' (33) negates the set: any member or range hit returns 0, and
                    // reaching ']' or the pattern end means success. Matching then goes on after
                    // the bracket.
                    if (*(ushort*)Pattern == 33)
                    {
                        Pattern++;
                        while (true)
                        {
                            char setChar = ConvertCase(*(ushort*)Pattern);
                            Pattern++;
                            if (setChar == 0 || setChar == ']')
                            {
                                break;
                            }
                            // '-' forms an inclusive range from the previous set character to the
                            // next one. A '-' followed by ']' or the pattern end makes the match
                            // fail. Example: in "[!a-c]", 'b' falls in a..c, so it returns 0.
                            if (setChar == '-')
                            {
                                char upperBound = ConvertCase(*(ushort*)Pattern);
                                if (upperBound == 0 || upperBound == ']')
                                {
                                    return 0;
                                }
                                if (stringChar >= lowerBound && stringChar <= upperBound)
                                {
                                    return 0;
                                }
                                setChar = upperBound;
                            }
                            lowerBound = setChar;
                            if (stringChar == setChar)
                            {
                                return 0;
                            }
                        }
                        continue;
                    }
                    // Positive set: scans members until one equals the string character or a range
                    // contains it. Hitting ']' first means no member matched.
                    char current;
                    do
                    {
                        current = ConvertCase(*(ushort*)Pattern);
                        Pattern++;
                        if (current == 0)
                        {
                            break;
                        }
                        if (current == ']')
                        {
                            return 0;
                        }
                        if (current == '-')
                        {
                            current = ConvertCase(*(ushort*)Pattern);
                            if (current == 0 || current == ']')
                            {
                                return 0;
                            }
                            // Example: "[a-c]x" against "bx": 'a' misses, the range a..c contains
                            // 'b', so the loop leaves with a hit.
                            if (stringChar >= lowerBound && stringChar <= current)
                            {
                                break;
                            }
                        }
                        lowerBound = current;
                    }
                    while (stringChar != current);
                    if (current == 0)
                    {
                        continue;
                    }
                    // After a hit, skips the rest of the set up to the closing ']' so matching
                    // resumes after the bracket.
                    while (current != ']')
                    {
                        current = *Pattern;
                        Pattern++;
                        if (current == 0)
                        {
                            break;
                        }
                    }
                    continue;
                }
            default:
                {
                    // A literal must equal the folded string character; the terminator never
                    // equals a non-zero pattern character, so a string that is too short fails
                    // here.
                    char literalChar = ConvertCase(*(ushort*)String);
                    String++;
                    if (literalChar != patternChar)
                    {
                        return 0;
                    }
                    continue;
                }
            }
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SynchronizedAlgorithmIsActive(CSynchronizedAlgorithm* e)
    {
        // The active flag is the byte at offset 12; the sequencer's Start and several algorithm
        // methods below check this same byte.
        return *(byte*)((nint)e + 12) != 0;
    }
    internal static unsafe void MultiAlgorithmSequencerDestruct(CMultiAlgorithmSequencer* e)
    {
        // Tears down the embedded member that starts 72 bytes in.
        gau((CMultiAlgorithmSequencer*)((nint)e + 72));
    }
    /// <summary>
    /// Starting an already active sequencer throws. When the int at offset 52 is zero, nothing is
    /// started and no error is raised.
    /// </summary>
    internal static unsafe void MultiAlgorithmSequencerStart(CMultiAlgorithmSequencer* e)
    {
        if (e == default(CMultiAlgorithmSequencer*))
        {
            AfxThrowInvalidArgException();
        }
        if (*(byte*)((nint)e + 12) != 0)
        {
            AfxThrowInvalidArgException();
        }
        int hasAlgorithms;
        if (*(int*)((nint)e + 52) == 0)
        {
            hasAlgorithms = 0;
        }
        else
        {
            hasAlgorithms = 1;
        }
        if (hasAlgorithms != 0)
        {
            ggd((CSynchronizedAlgorithm*)e);
        }
    }
    /// <summary>
    /// Starts a walk of the list whose head pointer is at offset 44. Each node holds its next
    /// pointer in its first word and the algorithm pointer at offset 8. Position ends up at the
    /// next node, ready for GetNextAlgorithm. On an empty list Position is null, pAlgorithm is
    /// untouched and the result is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetFirstAlgorithm(CMultiAlgorithmSequencer* e, __POSITION** Position, CSynchronizedAlgorithm** pAlgorithm)
    {
        if (e == default(CMultiAlgorithmSequencer*))
        {
            AfxThrowInvalidArgException();
        }
        __POSITION* first = *(__POSITION**)((nint)e + 44);
        *Position = first;
        bool found;
        if (first == null)
        {
            found = false;
        }
        else
        {
            fb.CNode* node = (fb.CNode*)first;
            *Position = *(__POSITION**)node;
            *pAlgorithm = *(CSynchronizedAlgorithm**)((nint)node + 8);
            found = true;
        }
        return found;
    }
    /// <summary>
    /// Continues the walk begun by GetFirstAlgorithm. A null Position means the list is exhausted;
    /// then it returns false and leaves pAlgorithm untouched.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetNextAlgorithm(CMultiAlgorithmSequencer* e, __POSITION** Position, CSynchronizedAlgorithm** pAlgorithm)
    {
        if (e == default(CMultiAlgorithmSequencer*))
        {
            AfxThrowInvalidArgException();
        }
        if (*Position == null)
        {
            return false;
        }
        fb.CNode* node = (fb.CNode*)*Position;
        *Position = *(__POSITION**)node;
        *pAlgorithm = *(CSynchronizedAlgorithm**)((nint)node + 8);
        return true;
    }
    /// <summary>
    /// True only if every algorithm in the list has a non-zero byte at its offset 8; the first zero
    /// returns false. An empty list counts as all completed, and a null entry throws.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllAlgorithmsCompleted(CMultiAlgorithmSequencer* e)
    {
        if (e == default(CMultiAlgorithmSequencer*))
        {
            AfxThrowInvalidArgException();
        }
        __POSITION* position = *(__POSITION**)((nint)e + 44);
        while (position != null)
        {
            __POSITION* node = position;
            position = *(__POSITION**)position;
            CSynchronizedAlgorithm* algorithm = *(CSynchronizedAlgorithm**)((nint)node + 8);
            if (algorithm == null)
            {
                AfxThrowInvalidArgException();
                return true;
            }
            if (*(byte*)((nint)algorithm + 8) == 0)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Same chunked transfer as SerializeLruManagedElements, with the same bit-0 test, chunk cap
    /// and short-count check.
    /// </summary>
    internal static unsafe void SerializeSynchronizedAlgorithmElements(CArchive* ar, CSynchronizedAlgorithm** pElements, int nCount)
    {
        if (nCount != 0 && pElements == default(CSynchronizedAlgorithm**))
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CSynchronizedAlgorithm** current = pElements;
            while (remaining > 0u)
            {
                uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                lce(ar, (void*)current, chunk << 2);
                remaining -= chunk;
                current = (CSynchronizedAlgorithm**)((nint)current + (int)(chunk * 4u));
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            CSynchronizedAlgorithm** current = pElements;
            while (remaining > 0u)
            {
                uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                uint byteCount = chunk << 2;
                if (lcd(ar, (void*)current, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(ArchiveEndOfFile, 0);
                    break;
                }
                remaining -= chunk;
                current = (CSynchronizedAlgorithm**)((nint)current + (int)(chunk * 4u));
            }
        }
    }
    /// <summary>
    /// Same free-list push and reset-at-zero pooling as FreeLruNode, for the algorithm list's
    /// nodes.
    /// </summary>
    internal static unsafe void FreeAlgorithmNode(fb* e, fb.CNode* A_0)
    {
        *(fb.CNode**)A_0 = *(fb.CNode**)((nint)e + 16);
        *(fb.CNode**)((nint)e + 16) = A_0;
        fb.CNode* node;
        int count = *(int*)((nint)e + 12) - 1;
        *(int*)((nint)e + 12) = count;
        if (count == 0)
        {
            node = *(fb.CNode**)((nint)e + 4);
            if (node != default(fb.CNode*))
            {
                do
                {
                    node = *(fb.CNode**)node;
                }
                while (node != default(fb.CNode*));
            }
            *(int*)((nint)e + 12) = 0;
            *(int*)((nint)e + 16) = 0;
            *(int*)((nint)e + 8) = 0;
            *(int*)((nint)e + 4) = 0;
            lbo(*(int*)((nint)e + 20));
            *(int*)((nint)e + 20) = 0;
        }
    }
    /// <summary>
    /// Allocates a 12-byte block: the string pointer at offset 0, the int at 4 set to 0 and the int
    /// at 8 set to 1. The block is stored in the wrapper's first word.
    /// </summary>
    internal static unsafe _bstr_t* BstrConstruct(_bstr_t* e, char* bstr, [MarshalAs(UnmanagedType.U1)] bool fCopy)
    {
        _bstr_t.Data_t* data = (_bstr_t.Data_t*)@new(12u);
        bool constructed = false;
        _bstr_t.Data_t* result;
        try
        {
            if (data != default(_bstr_t.Data_t*))
            {
                *(int*)((nint)data + 4) = 0;
                *(int*)((nint)data + 8) = 1;
                // Copying uses the source's byte length, so the copy holds the same number of
                // bytes as the source. Without fCopy, or with a null source, the pointer is stored
                // as given.
                if (fCopy && bstr != default(char*))
                {
                    char* copy = SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
                    *(char**)data = copy;
                    if (copy == null)
                    {
                        // A failed copy is reported through _com_issue_error; the assignment after
                        // it runs only if that call returns.
                        _com_issue_error(-2147024882);
                        *(char**)data = bstr;
                    }
                }
                else
                {
                    *(char**)data = bstr;
                }
                result = data;
            }
            else
            {
                result = default(_bstr_t.Data_t*);
            }
            constructed = true;
        }
        finally
        {
            // The block is deleted only if an exception left the try before constructed was set;
            // otherwise it is kept.
            if (!constructed)
            {
                delete((void*)data, 12u);
            }
        }
        *(_bstr_t.Data_t**)e = result;
        // A failed block allocation still stores null in the wrapper before the error is raised.
        if (result == default(_bstr_t.Data_t*))
        {
            _com_issue_error(-2147024882);
        }
        return e;
    }
    /// <summary>
    /// Passes the block pointer to gbt once and clears it, so a second release or destruct does
    /// nothing. BstrDestruct does the same.
    /// </summary>
    internal static unsafe void BstrRelease(_bstr_t* e)
    {
        if (*(int*)e != 0)
        {
            gbt(*(int*)e);
            *(int*)e = 0;
        }
    }
    internal static unsafe void BstrDestruct(_bstr_t* e)
    {
        if (*(int*)e != 0)
        {
            gbt(*(int*)e);
            *(int*)e = 0;
        }
    }
    internal static unsafe void AbstractSynProviderDestruct(CAbstractSynProvider* e)
    {
    }
    internal static unsafe void ReducingSynProviderDestruct(CReducingSynProvider* e)
    {
        // Tears down the embedded member 12 bytes into the provider.
        gcm((CReducingSynProvider*)((nint)e + 12));
    }
    internal static unsafe CAbstractSynEvent* ReducingSynProviderCreateEvent(CReducingSynProvider* e)
    {
        CReducingSynEvent* synEvent;
        if (e == default(CReducingSynProvider*))
        {
            AfxThrowInvalidArgException();
        }
        // The 44-byte event is built by gcs; if gcs throws, the unwind helper runs fqa on the raw
        // memory before the exception leaves.
        CReducingSynEvent* memory = (CReducingSynEvent*)@new(44u);
        bool constructed = false;
        try
        {
            if (memory != default(CReducingSynEvent*))
            {
                synEvent = gcs(memory, 1);
            }
            else
            {
                synEvent = default(CReducingSynEvent*);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)memory);
            }
        }
        if (synEvent == default(CReducingSynEvent*))
        {
            AfxThrowInvalidArgException();
        }
        // Before the event is returned, its member at offset 8 is passed to gdi together with this
        // provider.
        gdi((fh*)((nint)synEvent + 8), e);
        return (CAbstractSynEvent*)synEvent;
    }
    internal static unsafe void AbstractSynEventDestruct(CAbstractSynEvent* e)
    {
    }
    internal static unsafe void ProviderPropertyInitialize(fh* e)
    {
    }
    internal static unsafe void ReducingSynEventDestruct(CReducingSynEvent* e)
    {
        // Tears down the members at offsets 28 and 44, in that order.
        gcy((CReducingSynEvent*)((nint)e + 28));
        fqg((CAbstractSynObject*)((nint)e + 44));
    }
    internal static unsafe CAbstractSynProvider* ReducingSynEventGetProvider(CReducingSynEvent* e)
    {
        // e points 36 bytes into the event, so this tests whether the containing event's start
        // would be null. The provider read below lies at offset 16 of that event.
        if ((nint)e - 36 == 0)
        {
            AfxThrowInvalidArgException();
        }
        return *(CAbstractSynProvider**)((nint)e - 20);
    }
    internal static unsafe int ReducingSynEventGetIndex(CReducingSynEvent* e)
    {
        if ((nint)e - 36 == 0)
        {
            AfxThrowInvalidArgException();
        }
        // Reads the int 16 bytes before e, which is offset 20 of the containing event.
        return *(int*)((nint)e - 16);
    }
    internal static unsafe void ProviderPropertyValidateGet(fh* e)
    {
        if (e == default(fh*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void ProviderPropertyValidateSet(fh* e)
    {
        if (e == default(fh*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void ProviderPropertyOnValueChanged(fh* e, CReducingSynProvider* pOldValue)
    {
        if (e == default(fh*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void ProviderPropertyDestruct(fh* e)
    {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RegistryOpenKey(CRegistry* e, ATL.CRegKey* RegKey, uint DesiredSAM)
    {
        if (e == default(CRegistry*))
        {
            AfxThrowInvalidArgException();
        }
        __POSITION* position = *(__POSITION**)((nint)e + 16);
        // Opening is done by gej, which gets the key, the access mask and the pointer stored at
        // offset 16; its result is returned unchanged.
        return gej(e, RegKey, DesiredSAM, position);
    }
    internal static unsafe void RegistrySetWow64Flags(CRegistry* e, uint Wow64Flags)
    {
        if (e == default(CRegistry*))
        {
            AfxThrowInvalidArgException();
        }
        *(int*)((nint)e + 40) = (int)Wow64Flags;
    }
    internal static unsafe void delete(void* A_0, void* A_1, c.__clr_placement_new_t A_2)
    {
    }
    internal static unsafe void ResponseProcessorDestruct(CResponseProcessor* e)
    {
        // Tears down the embedded member 16 bytes in.
        gfb((CResponseProcessor*)((nint)e + 16));
    }
    internal static unsafe void ResponseProcessorOnStart(CResponseProcessor* e)
    {
        if (e == default(CResponseProcessor*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void ResponseProcessorOnStop(CResponseProcessor* e)
    {
        if (e == default(CResponseProcessor*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void ResponseProcessorOnResponse(CResponseProcessor* e)
    {
        if (e == default(CResponseProcessor*))
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void ResponseProcessorThreadDestruct(CResponseProcessorThread* e)
    {
        CResponseProcessorThread* thread = (CResponseProcessorThread*)((nint)e + 64);
        // The +64 and -4 together hand giy the member at offset 60.
        giy((CBasicWorkerThread*)((nint)thread - 4));
    }
    /// <summary>
    /// An empty wrapper has a null array and its owning flag (offset 4) set.
    /// </summary>
    internal static unsafe CSafeArray* SafeArrayConstruct(CSafeArray* e)
    {
        *(int*)e = 0;
        *(byte*)((nint)e + 4) = 1;
        return e;
    }
    /// <summary>
    /// Wraps an existing array. A null array throws. Own decides whether SafeArrayDestruct will
    /// destroy it.
    /// </summary>
    internal static unsafe CSafeArray* SafeArrayConstruct(CSafeArray* e, tagSAFEARRAY* psa, [MarshalAs(UnmanagedType.U1)] bool Own)
    {
        if (psa == default(tagSAFEARRAY*))
        {
            AfxThrowInvalidArgException();
        }
        *(tagSAFEARRAY**)e = psa;
        *(bool*)((nint)e + 4) = Own;
        return e;
    }
    internal static unsafe void SafeArrayDestruct(CSafeArray* e)
    {
        // The array is destroyed only when it is owned and attached; a detached or non-owned array
        // is left alone.
        if (*(byte*)((nint)e + 4) != 0 && *(int*)e != 0)
        {
            SafeArrayFree(e);
        }
    }
    /// <summary>
    /// Only an empty wrapper may create. SafeArrayCreateVector makes a one-dimensional array with
    /// lLbound as its lower bound. It returns 1 on success and 0 when creation fails, and the
    /// owning flag is not changed.
    /// </summary>
    internal static unsafe int SafeArrayCreate(CSafeArray* e, ushort vt, int lLbound, uint cElements)
    {
        if (*(int*)e != 0)
        {
            AfxThrowInvalidArgException();
        }
        tagSAFEARRAY* array = SafeArrayCreateVector(vt, lLbound, cElements);
        *(tagSAFEARRAY**)e = array;
        int result;
        if (array == null)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }
    internal static unsafe int SafeArrayFree(CSafeArray* e)
    {
        if (*(int*)e == 0)
        {
            AfxThrowInvalidArgException();
        }
        // On a success HRESULT (non-negative) the wrapper is emptied and the owning flag is set
        // again. On failure the array stays attached. Either way the HRESULT is returned.
        int hresult = SafeArrayDestroy(*(int*)e);
        byte succeeded = default(byte);
        if (hresult >= 0)
        {
            succeeded = 1;
        }
        if (succeeded != 0)
        {
            *(int*)e = 0;
            *(byte*)((nint)e + 4) = 1;
        }
        return hresult;
    }
    /// <summary>
    /// Requires an attached, owned array. Clearing the owning flag while keeping the pointer means
    /// SafeArrayIsAttached still reports 1, but destruct will no longer destroy the array.
    /// </summary>
    internal static unsafe tagSAFEARRAY* SafeArrayDetach(CSafeArray* e)
    {
        if (*(int*)e == 0)
        {
            AfxThrowInvalidArgException();
        }
        if (*(byte*)((nint)e + 4) == 0)
        {
            AfxThrowInvalidArgException();
        }
        *(byte*)((nint)e + 4) = 0;
        return *(tagSAFEARRAY**)e;
    }
    internal static unsafe int SafeArrayIsAttached(CSafeArray* e)
    {
        int result;
        if (*(int*)e == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }
    internal static unsafe void SynchronizedAlgorithmDestruct(CSynchronizedAlgorithm* e)
    {
        // Tears down the member 40 bytes in.
        gga((CSynchronizedAlgorithm*)((nint)e + 40));
    }
    internal static unsafe uint SynchronizedAlgorithmGetTimeout(CSynchronizedAlgorithm* e)
    {
        if (e == default(CSynchronizedAlgorithm*))
        {
            AfxThrowInvalidArgException();
        }
        // The timeout may only be asked for while the algorithm is active; it is then always 0.
        if (*(byte*)((nint)e + 12) == 0)
        {
            AfxThrowInvalidArgException();
        }
        return 0u;
    }
    internal static unsafe void SynchronizedAlgorithmGetObjects(CSynchronizedAlgorithm* e, CAbstractSynObject** pObjects, uint ObjectCount)
    {
        if (e == default(CSynchronizedAlgorithm*))
        {
            AfxThrowInvalidArgException();
        }
        if (*(byte*)((nint)e + 12) == 0)
        {
            AfxThrowInvalidArgException();
        }
        AfxThrowInvalidArgException();
    }
    internal static unsafe uint SynchronizedAlgorithmGetWaitTime(CSynchronizedAlgorithm* e, long LongTickCount)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        if (*(byte*)((nint)e + 12) == 0)
        {
            AfxThrowInvalidArgException();
        }
        AfxThrowInvalidArgException();
        return 0u;
    }
    internal static unsafe void SynchronizedAlgorithmOnSignaled(CSynchronizedAlgorithm* e, int* pSignaledFlags, uint FlagCount, long LongTickCount)
    {
        if (e == default(CSynchronizedAlgorithm*))
        {
            AfxThrowInvalidArgException();
        }
        if (*(byte*)((nint)e + 12) == 0)
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void SynchronizedAlgorithmOnError(CSynchronizedAlgorithm* e, uint Error)
    {
        if (e == default(CSynchronizedAlgorithm*))
        {
            AfxThrowInvalidArgException();
        }
        if (*(byte*)((nint)e + 12) == 0)
        {
            AfxThrowInvalidArgException();
        }
        AfxThrowInvalidArgException();
    }
    internal static unsafe CAbstractSynProvider* SynchronizedAlgorithmGetSynProvider(CSynchronizedAlgorithm* e)
    {
        if (e == null)
        {
            AfxThrowInvalidArgException();
        }
        // The provider at offset 16 can be read whether or not the algorithm is active.
        return *(CAbstractSynProvider**)((nint)e + 16);
    }
    internal static unsafe void SynchronizedAlgorithmSetSynProvider(CSynchronizedAlgorithm* e, CAbstractSynProvider* pSynProvider)
    {
        if (e == default(CSynchronizedAlgorithm*))
        {
            AfxThrowInvalidArgException();
        }
        // The provider can only be replaced while the algorithm is inactive.
        if (*(byte*)((nint)e + 12) != 0)
        {
            AfxThrowInvalidArgException();
        }
        *(CAbstractSynProvider**)((nint)e + 16) = pSynProvider;
    }
    internal static unsafe void SynchronizedAlgorithmOnActiveChanged(CSynchronizedAlgorithm* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
    {
        if (e == default(CSynchronizedAlgorithm*))
        {
            AfxThrowInvalidArgException();
        }
        // When the flag is now set, the current GetLongTickCount value is stored at offset 32;
        // turning the flag off leaves that field alone.
        if (*(byte*)((nint)e + 12) != 0)
        {
            *(long*)((nint)e + 32) = GetLongTickCount();
        }
    }
    internal static unsafe void SynchronizedAlgorithmOnStart(CSynchronizedAlgorithm* e)
    {
        if (e == default(CSynchronizedAlgorithm*))
        {
            AfxThrowInvalidArgException();
        }
        if (*(byte*)((nint)e + 12) == 0)
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void SynchronizedAlgorithmOnStop(CSynchronizedAlgorithm* e)
    {
        if (e == default(CSynchronizedAlgorithm*))
        {
            AfxThrowInvalidArgException();
        }
        if (*(byte*)((nint)e + 12) == 0)
        {
            AfxThrowInvalidArgException();
        }
    }
    internal static unsafe void RegisterExitHandler()
    {
        // Registers OnProcessExit to run when the process exits; its body is empty.
        _atexit_m((delegate*<void>)(&OnProcessExit));
    }
    internal static void OnProcessExit()
    {
    }
    internal static unsafe void SynProviderDestruct(CSynProvider* e)
    {
    }
    internal static unsafe void SynEventReset(CSynEvent* e)
    {
    }
    internal static unsafe void SynEventDestruct(CSynEvent* e)
    {
        // Tears down the members at offsets 32 and 20, in that order.
        ghe((CSynObject*)((nint)e + 32));
        fqg((CAbstractSynObject*)((nint)e + 20));
    }
    internal static unsafe void SynObjectDestruct(CSynObject* e)
    {
        ghe((CSynObject*)((nint)e + 12));
        fqg((CAbstractSynObject*)((nint)e + 28));
    }
    internal static unsafe int SynObjectClose(CSynObject* e)
    {
        // e points 20 bytes into the object, so the handle at e - 12 is offset 8 of the object,
        // the same field SynObjectWait reads. Closing requires an open handle.
        if ((nint)e - 20 == 0)
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)((nint)e - 12) == 0)
        {
            AfxThrowInvalidArgException();
        }
        // The handle is cleared even when CloseHandle fails, and the CloseHandle result is
        // returned.
        int result = CloseHandle(*(int*)((nint)e - 12));
        *(int*)((nint)e - 12) = 0;
        return result;
    }
    /// <summary>
    /// Returns 1 when the handle at object offset 8 is non-zero, otherwise 0.
    /// </summary>
    internal static unsafe int SynObjectIsOpen(CSynObject* e)
    {
        if ((nint)e - 20 == 0)
        {
            AfxThrowInvalidArgException();
        }
        int result;
        if (*(int*)((nint)e - 12) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }
    internal static unsafe uint SynObjectWait(CSynObject* e, uint Milliseconds)
    {
        if (e == default(CSynObject*))
        {
            AfxThrowInvalidArgException();
        }
        if (*(int*)((nint)e + 8) == 0)
        {
            AfxThrowInvalidArgException();
        }
        // Waits on the handle for at most Milliseconds and returns the WaitForSingleObject result
        // unchanged; a zero handle throws first.
        return WaitForSingleObject(*(int*)((nint)e + 8), Milliseconds);
    }
}
