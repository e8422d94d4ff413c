/*
 * Helpers for OPC interop structures and for an OPC client object. The first group initializes,
 * copies, checks, sanitizes and frees COM-allocated OPC structures and vectors, using
 * CoTaskMemFree, VariantClear and VariantCopy. The second group covers the client: accessors on
 * requests, change handlers that run the base handler first, and two turnstiles. Flag bytes at
 * offsets 984 and 1016 of the client record whether each turnstile is set up. jke sets both flags
 * and jkg clears the second, so jhu needs jke to have run, and jhv needs jke without a later jkg.
 * Most entry points throw through AfxThrowInvalidArgException when their object pointer is null.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Copies Count event structures one by one. If a copy fails, the destination entries already
	/// copied are released in order and the failing HRESULT is returned. For example, with Count 3
	/// and a failure on index 1, only pDest[0] is cleaned up. A Count of 0 accepts null pointers
	/// and returns 0.
	/// </summary>
	internal static unsafe int CopyOPCEventStructVector(uint Count, __MIDL___MIDL_itf_opc_ae_0262_0004* pSrc, __MIDL___MIDL_itf_opc_ae_0262_0004* pDest)
	{
		if (Count != 0u)
		{
			if (pSrc == null || pDest == null)
			{
				AfxThrowInvalidArgException();
			}
		}
		uint index = 0u;
		while (index < Count)
		{
			int result = CopyOPCEventStruct(pSrc + index, pDest + index);
			if (result < 0)
			{
				for (uint copied = 0u; copied < index; copied++)
				{
					DoneOPCEventStruct(pDest + copied);
				}
				return result;
			}
			index++;
		}
		return 0;
	}

	/// <summary>
	/// Frees the vendor string and then the structure itself, so the pointer must come from the COM
	/// task allocator and must not be used afterwards.
	/// </summary>
	internal static unsafe void FreeOPCEventServerStatus(__MIDL___MIDL_itf_opc_ae_0262_0005* pEventServerStatus)
	{
		if (pEventServerStatus == null)
		{
			AfxThrowInvalidArgException();
		}
		CoTaskMemFree(pEventServerStatus->vendorInfo);
		CoTaskMemFree(pEventServerStatus);
	}

	/// <summary>
	/// Releases only the vendor string and leaves the structure's memory to its owner. The
	/// vendorInfo pointer is not reset, so calling this twice frees the same string twice.
	/// </summary>
	internal static unsafe void DoneOPCEventServerStatus(__MIDL___MIDL_itf_opc_ae_0262_0005* EventServerStatus)
	{
		CoTaskMemFree(EventServerStatus->vendorInfo);
	}

	/// <summary>
	/// The mask 4294967288 keeps every bit above the low three. For example, a filter of 5 passes
	/// and a filter of 8 fails. A filter of 0 passes only when AllowEmpty is true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsValidOPCEventTypeFilter(uint EventTypeFilter, [MarshalAs(UnmanagedType.U1)] bool AllowEmpty)
	{
		if (EventTypeFilter == 0u && !AllowEmpty)
		{
			return false;
		}
		uint unknownBits = EventTypeFilter & 4294967288u;
		return unknownBits == 0u;
	}

	/// <summary>
	/// Valid severities run from 1 to 1000 inclusive, or from 0 to 1000 when AllowZero is set. For
	/// example, 1001 always fails and 0 passes only with AllowZero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsValidOPCEventSeverity(uint EventSeverity, [MarshalAs(UnmanagedType.U1)] bool AllowZero)
	{
		bool result;
		if (!AllowZero)
		{
			result = EventSeverity >= 1u && EventSeverity <= 1000u;
		}
		else
		{
			result = EventSeverity <= 1000u;
		}
		return result;
	}

	internal static unsafe COPCEAIDList* jdb(COPCEAIDList* e, COPCEAIDList* rhs)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ef.CNode* node = e->m_pNodeHead;
		if (node != null)
		{
			do
			{
				node = node->pNext;
			}
			while (node != null);
		}
		// Resets head, tail, count and free list, then releases the block chain through lbo, so
		// that jde copies rhs into an empty list. Returns e so calls can be chained.
		e->m_pNodeHead = null;
		e->m_nCount = 0;
		e->m_pFreeList = null;
		e->m_pNodeTail = null;
		lbo(e->m_pBlocks);
		e->m_pBlocks = null;
		jde((ef*)e, (ef*)rhs);
		return e;
	}

	internal static unsafe void NoOpGroupParametersCleanup(COPCGroupParameters* e)
	{
	}

	/// <summary>
	/// Returns true when rhs differs from e in update rate, client group handle or time bias. The
	/// floats are compared after widening to double, which gives the same result as comparing them
	/// directly.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jdj(COPCGroupParameters* e, COPCGroupParameters* rhs)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		float otherUpdateRate = rhs->m_UpdateRate;
		float updateRate = e->m_UpdateRate;
		bool equal = (double)updateRate == (double)otherUpdateRate && e->m_ClientGroupHandle == rhs->m_ClientGroupHandle && e->m_TimeBias == rhs->m_TimeBias;
		return !equal;
	}

	internal static unsafe void jdk(COPCGroupParameters* e)
	{
		*(float*)((byte*)e - 12) = 0f;
		*(int*)((byte*)e - 20) = 0;
		*(int*)((byte*)e - 16) = 0;
	}

	internal static unsafe void jdn(COPCNodeParameters* e)
	{
		lcc((ATL.an*)((byte*)e + 8));
	}

	internal static unsafe void jdr(COPCBrowsePathParameters* e, CStringListPlus* OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		*((sbyte*)e + 40) = 0;
	}

	internal static unsafe void jdz(COPCNodeParametersExt* e)
	{
		gwz((COPCNodeParametersExt*)((byte*)e + 60));
	}

	internal static unsafe void jed(COPCItemParametersExt* e)
	{
		ibu((COPCItemParametersExt*)((byte*)e + 72));
	}

	/// <summary>
	/// A null vector is accepted when Count is 0, and then nothing is freed. Otherwise each entry's
	/// blob is freed before the array block itself.
	/// </summary>
	internal static unsafe void FreeOPCItemResultVector(uint Count, tagOPCITEMRESULT* pItemResultVector)
	{
		if (Count != 0u && pItemResultVector == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pItemResultVector != null)
		{
			uint index = 0u;
			if (index < Count)
			{
				do
				{
					CoTaskMemFree(pItemResultVector[index].pBlob);
					index++;
				}
				while (index < Count);
			}
			CoTaskMemFree(pItemResultVector);
		}
	}

	/// <summary>
	/// Clears each item's variant value so that any strings or arrays it owns are released, then
	/// frees the array.
	/// </summary>
	internal static unsafe void FreeOPCItemStateVector(uint Count, tagOPCITEMSTATE* pItemStateVector)
	{
		if (Count != 0u && pItemStateVector == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pItemStateVector != null)
		{
			uint index = 0u;
			if (index < Count)
			{
				do
				{
					VariantClear(&pItemStateVector[index].vDataValue);
					index++;
				}
				while (index < Count);
			}
			CoTaskMemFree(pItemStateVector);
		}
	}

	/// <summary>
	/// Frees the two strings and the blob but leaves their pointers in place. Reinitialize the
	/// definition with InitOPCItemDef before reusing it.
	/// </summary>
	internal static unsafe void DoneOPCItemDef(tagOPCITEMDEF* ItemDef)
	{
		CoTaskMemFree(ItemDef->szAccessPath);
		CoTaskMemFree(ItemDef->szItemID);
		CoTaskMemFree(ItemDef->pBlob);
	}

	/// <summary>
	/// The three parallel arrays must all be non-null whenever Count is nonzero. Each index is
	/// processed quality first, because the value and error cleanup read that element's quality
	/// afterwards.
	/// </summary>
	internal static unsafe void CleanUpOPCResultVector(uint Count, ushort* pQualities, tagVARIANT* pDataValues, int* pErrors)
	{
		if (Count != 0u && pQualities == null)
		{
			AfxThrowInvalidArgException();
		}
		if (Count != 0u && pDataValues == null)
		{
			AfxThrowInvalidArgException();
		}
		if (Count != 0u && pErrors == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pQualities != null && pDataValues != null && pErrors != null)
		{
			uint index = 0u;
			if (index < Count)
			{
				do
				{
					CleanUpOPCQuality(pQualities + index);
					CleanUpOPCValue(pQualities[index], pDataValues + index);
					CleanUpOPCItemError(pQualities[index], pErrors + index);
					index++;
				}
				while (index < Count);
			}
		}
	}

	/// <summary>
	/// New definitions start active with no strings, no blob, no client handle and a requested type
	/// of 0. This is the state that DoneOPCItemDef can release without harm.
	/// </summary>
	internal static unsafe void InitOPCItemDef(tagOPCITEMDEF* ItemDef)
	{
		ItemDef->szAccessPath = null;
		ItemDef->szItemID = null;
		ItemDef->bActive = 1;
		ItemDef->hClient = 0;
		ItemDef->dwBlobSize = 0;
		ItemDef->pBlob = null;
		ItemDef->vtRequestedDataType = 0;
		ItemDef->wReserved = 0;
	}

	internal static unsafe void DoneOPCServerStatus(tagOPCSERVERSTATUS* ServerStatus)
	{
		CoTaskMemFree(ServerStatus->szVendorInfo);
	}

	/// <summary>
	/// Unlike DoneOPCServerStatus, this version also frees the structure block, so only a
	/// task-allocated status may be passed.
	/// </summary>
	internal static unsafe void FreeOPCServerStatus(tagOPCSERVERSTATUS* pServerStatus)
	{
		if (pServerStatus == null)
		{
			AfxThrowInvalidArgException();
		}
		CoTaskMemFree(pServerStatus->szVendorInfo);
		CoTaskMemFree(pServerStatus);
	}

	/// <summary>
	/// Accepts only the three stream formats OPCSTMFORMATDATA, OPCSTMFORMATDATATIME and
	/// OPCSTMFORMATWRITECOMPLETE. Any other format number returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsValidOPCClipboardFormat(ushort Format)
	{
		bool result;
		if (Format != OPCSTMFORMATDATA && Format != OPCSTMFORMATDATATIME && Format != OPCSTMFORMATWRITECOMPLETE)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Each entry owns its own property vector, which is freed with its own count through
	/// FreeOPCItemPropertyVector before the outer array is released.
	/// </summary>
	internal static unsafe void FreeOPCItemPropertiesVector(uint Count, tagOPCITEMPROPERTIES* pItemPropertiesVector)
	{
		if (Count != 0u && pItemPropertiesVector == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pItemPropertiesVector != null)
		{
			uint index = 0u;
			if (index < Count)
			{
				do
				{
					ref tagOPCITEMPROPERTIES properties = ref pItemPropertiesVector[index];
					FreeOPCItemPropertyVector((uint)properties.dwNumProperties, properties.pItemProperties);
					index++;
				}
				while (index < Count);
			}
			CoTaskMemFree(pItemPropertiesVector);
		}
	}

	internal static unsafe void FreeOPCItemPropertyVector(uint Count, tagOPCITEMPROPERTY* pItemPropertyVector)
	{
		if (Count != 0u && pItemPropertyVector == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pItemPropertyVector != null)
		{
			uint index = 0u;
			if (index < Count)
			{
				do
				{
					tagOPCITEMPROPERTY* property = pItemPropertyVector + index;
					CoTaskMemFree(property->szItemID);
					CoTaskMemFree(property->szDescription);
					VariantClear(&property->vValue);
					index++;
				}
				while (index < Count);
			}
			CoTaskMemFree(pItemPropertyVector);
		}
	}

	/// <summary>
	/// For each element, frees both strings and the nested property vector, then frees the element
	/// array itself.
	/// </summary>
	internal static unsafe void FreeOPCBrowseElementVector(uint Count, tagOPCBROWSEELEMENT* pBrowseElementVector)
	{
		if (Count != 0u && pBrowseElementVector == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pBrowseElementVector != null)
		{
			uint index = 0u;
			if (index < Count)
			{
				do
				{
					tagOPCBROWSEELEMENT* element = pBrowseElementVector + index;
					CoTaskMemFree(element->szName);
					CoTaskMemFree(element->szItemID);
					FreeOPCItemPropertyVector((uint)element->ItemProperties.dwNumProperties, element->ItemProperties.pItemProperties);
					index++;
				}
				while (index < Count);
			}
			CoTaskMemFree(pBrowseElementVector);
		}
	}

	/// <summary>
	/// The cast treats the value variant as sitting at the start of the structure, so only that
	/// variant is cleared.
	/// </summary>
	internal static unsafe void DoneOPCItemVQT(tagOPCITEMVQT* ItemVQT)
	{
		VariantClear((tagVARIANT*)ItemVQT);
	}

	/// <summary>
	/// The value variant is initialized through the same cast. Quality and timestamp are marked as
	/// not specified, and the reserved fields are zeroed.
	/// </summary>
	internal static unsafe void InitOPCItemVQT(tagOPCITEMVQT* ItemVQT)
	{
		VariantInit((tagVARIANT*)ItemVQT);
		ItemVQT->bQualitySpecified = 0;
		ItemVQT->wQuality = 0;
		ItemVQT->wReserved = 0;
		ItemVQT->ftTimeStamp.dwLowDateTime = 0u;
		ItemVQT->ftTimeStamp.dwHighDateTime = 0u;
		ItemVQT->bTimeStampSpecified = 0;
		ItemVQT->dwReserved = 0u;
	}

	/// <summary>
	/// First checks that Count * 32 bytes are readable. If they are not, the caller's pointer is
	/// set to null and false is returned. Otherwise every element's variant is sanitized, and the
	/// result is false if any of them failed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SanitizeOPCItemStatePtr(tagOPCITEMSTATE** pItemStateVector, uint Count)
	{
		if (IsBadReadPtr(*pItemStateVector, Count * 32u) != 0)
		{
			*pItemStateVector = null;
			return false;
		}
		uint index = 0u;
		bool result = true;
		if (index < Count)
		{
			do
			{
				result = SanitizeVariant(&(*pItemStateVector)[index].vDataValue) ? result : false;
				index++;
			}
			while (index < Count);
		}
		return result;
	}

	/// <summary>
	/// Acts only when bit 8192 of the leading type word is set. It reads the array pointer at
	/// offset 8, and returns false if that pointer is null. When the array's feature word has bit
	/// 128 set and the upper 16 bits of the int at offset 8 are zero, it clears only that bit with
	/// the mask 65407. For example, a feature word of 146 becomes 18. All other cases return true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SanitizeVariant(tagVARIANT* Variant)
	{
		if ((*(ushort*)Variant & 8192) != 0)
		{
			tagSAFEARRAY* array = *(tagSAFEARRAY**)((byte*)Variant + 8);
			if (array == null)
			{
				return false;
			}
			ushort* features = (ushort*)((byte*)array + 2);
			if ((*features & 128) != 0 && (*(int*)((byte*)array + 8) & -65536) == 0)
			{
				*features = (ushort)(*features & 65407);
			}
		}
		return true;
	}

	/// <summary>
	/// Same pattern as SanitizeOPCItemStatePtr, but it checks 16 bytes per variant and sanitizes
	/// each variant directly.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SanitizeVariantPtr(tagVARIANT** pVariant, uint Count)
	{
		if (IsBadReadPtr(*pVariant, Count * 16u) != 0)
		{
			*pVariant = null;
			return false;
		}
		uint index = 0u;
		bool result = true;
		if (index < Count)
		{
			do
			{
				result = SanitizeVariant(*pVariant + index) ? result : false;
				index++;
			}
			while (index < Count);
		}
		return result;
	}

	/// <summary>
	/// Clears each variant, then frees the array block. The block is passed to CoTaskMemFree even
	/// when it is null, which that function accepts.
	/// </summary>
	internal static unsafe void FreeVariantVector(uint Count, tagVARIANT* pVariants)
	{
		if (Count != 0u && pVariants == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pVariants != null)
		{
			uint index = 0u;
			if (index < Count)
			{
				do
				{
					VariantClear(pVariants + index);
					index++;
				}
				while (index < Count);
			}
		}
		CoTaskMemFree(pVariants);
	}

	internal static unsafe void InitVariantVector(uint Count, tagVARIANT* pVariants)
	{
		if (Count != 0u && pVariants == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pVariants != null)
		{
			uint index = 0u;
			if (index < Count)
			{
				do
				{
					VariantInit(pVariants + index);
					index++;
				}
				while (index < Count);
			}
		}
	}

	/// <summary>
	/// Copies are made with VariantCopy into the destination slots. On the first failure, the
	/// earlier destination slots are cleared and the HRESULT is returned, giving the same rollback
	/// as CopyOPCEventStructVector.
	/// </summary>
	internal static unsafe int CopyVariantVector(uint Count, tagVARIANT* pSrcVariants, tagVARIANT* pDestVariants)
	{
		if (Count != 0u)
		{
			if (pSrcVariants == null || pDestVariants == null)
			{
				AfxThrowInvalidArgException();
			}
		}
		uint index = 0u;
		while (index < Count)
		{
			int result = VariantCopy(pDestVariants + index, pSrcVariants + index);
			if (result < 0)
			{
				for (uint copied = 0u; copied < index; copied++)
				{
					VariantClear(pDestVariants + copied);
				}
				return result;
			}
			index++;
		}
		return 0;
	}

	/// <summary>
	/// Returns true whenever either of the bits 192 is set. Otherwise the value counts only when
	/// the bits masked by 60 equal 20. For example, 192 and 20 give true, and 24 gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CarriesOPCValue(ushort Quality)
	{
		bool result;
		if ((Quality & 192) == 0)
		{
			result = (Quality & 60) == 20;
		}
		else
		{
			result = true;
		}
		return result;
	}

	internal static unsafe void CleanUpOPCQuality(ushort* Quality)
	{
	}

	/// <summary>
	/// Turns a result code of 1 into 0 and leaves every other error code unchanged.
	/// </summary>
	internal static unsafe void CleanUpOPCItemError(ushort Quality, int* Error)
	{
		if (*Error == 1)
		{
			*Error = 0;
		}
	}

	/// <summary>
	/// Looks only at the two bits masked by 192. A quality such as 64 is neither bad nor good.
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

	internal static unsafe COPCItemDef* InitializeItemDefinition(COPCItemDef* e)
	{
		InitOPCItemDef((tagOPCITEMDEF*)e);
		return e;
	}

	internal static unsafe void ReleaseItemDefinition(COPCItemDef* e)
	{
		DoneOPCItemDef((tagOPCITEMDEF*)e);
	}

	internal static unsafe COPCItemVQT* InitializeItemVqt(COPCItemVQT* e)
	{
		InitOPCItemVQT((tagOPCITEMVQT*)e);
		return e;
	}

	internal static unsafe void ReleaseItemVqt(COPCItemVQT* e)
	{
		DoneOPCItemVQT((tagOPCITEMVQT*)e);
	}

	/// <summary>
	/// Checks only the target for null, then delegates the assignment to jer.
	/// </summary>
	internal static unsafe void AssignVtqChecked(CVTQ* e, CVTQ* rhs)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		jer(e, rhs);
	}

	internal static unsafe ATL.CFileTime* jeu(CVTQ* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return &e->m_Timestamp;
	}

	internal static unsafe CComVariantPlus* jev(CVTQ* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return &e->m_Value;
	}

	internal static unsafe CComVariantPlus* ldu(CVTQ* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return &e->m_Value;
	}

	/// <summary>
	/// Releases the stored value according to its stored quality. This follows the same order as
	/// CleanUpOPCResultVector.
	/// </summary>
	internal static unsafe void jey(CVTQ* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		CleanUpOPCQuality(&e->m_Quality);
		CleanUpOPCValue(e->m_Quality, (tagVARIANT*)&e->m_Value);
	}

	internal static unsafe void ClearComObjectRoot(ATL.CComObjectRootBase* e)
	{
	}

	internal static unsafe void jfo(COCKRequest* e)
	{
		jfp((COCKRequest*)((byte*)e + 224));
	}

	internal static unsafe ushort jfq(COCKRequest* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return e->UserData;
	}

	internal static unsafe tagOCKREQUESTTYPE jfr(COCKRequest* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return e->RequestType;
	}

	internal static unsafe COCKMode* jfs(COCKRequest* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return &e->Mode;
	}

	internal static unsafe COCKTopic* jft(COCKRequest* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return e->Owner;
	}

	internal static unsafe CVTQ* jfu(COCKRequest* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return &e->VTQIn;
	}

	internal static unsafe void jfw(COCKResponse* e)
	{
		jfy((COCKResponse*)((byte*)e + 96));
	}

	internal static unsafe void jga(COCKResponse* e, CVTQ* VTQ)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		AssignVtqChecked(&e->VTQ, VTQ);
	}

	internal static unsafe void jgf(jx* e)
	{
		joo((jh*)((byte*)e + 128));
	}

	internal static unsafe void jgo(jy* e)
	{
		jnz((jf*)((byte*)e + 128));
	}

	internal static unsafe void jgp(jz* e)
	{
		jno((jd*)((byte*)e + 128));
	}

	internal static unsafe void ReleaseBrowseNodesEnum(COCKClientBrowseNodesEnum* e)
	{
	}

	internal static unsafe void ReleaseGetItemIdEnum(COCKClientGetItemID30Enum* e)
	{
	}

	/// <summary>
	/// Runs jvn on the base part of the client, then calls jls on the member at offset 420 with
	/// fixed arguments.
	/// </summary>
	internal static unsafe void jgz(COCKClient* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		jvn((COCKClientBase*)e);
		jls((ix*)((byte*)e + 420), 14321u, 1);
	}

	internal static unsafe void DisposeClient(COCKClient* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		jvo((COCKClientBase*)e);
	}

	/// <summary>
	/// The base handler runs first, then jie and jif each receive the implementation state that is
	/// now current.
	/// </summary>
	internal static unsafe void jhc(COCKClient* e, tagCLIENTSTATE OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		gkt((CAbstractClient*)e, OldValue);
		jie(e, e->ImplState);
		jif(e, e->ImplState);
	}

	/// <summary>
	/// After the base handler, jhe is called only when gmd reports true for the client.
	/// </summary>
	internal static unsafe void OnClientFlagChanged(COCKClient* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		gld((CAbstractClient*)e, OldValue);
		if (gmd((CAbstractClient*)e))
		{
			jhe(e);
		}
	}

	/// <summary>
	/// This handler and the two after it only check the client pointer.
	/// </summary>
	internal static unsafe void OnClientTimeoutChanged(COCKClient* e, uint OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
	}

	internal static unsafe void OnClientRevisionChanged(COCKClient* e, uint OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
	}

	internal static unsafe void OnClientTimestampChanged(COCKClient* e, _FILETIME OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
	}

	/// <summary>
	/// Requires the client's first turnstile to be set up (flag at offset 984, set by jke) and a
	/// WRITE_ITEMS request. The request is then passed through jtg on that turnstile and on to joz.
	/// </summary>
	internal static unsafe void jhu(COCKClient* e, COCKRequest* pRequest)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*((byte*)e + 984) == 0)
		{
			AfxThrowInvalidArgException();
		}
		if (pRequest == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pRequest->RequestType != tagOCKREQUESTTYPE.WRITE_ITEMS)
		{
			AfxThrowInvalidArgException();
		}
		qb* turnstile = &e->Turnstile0;
		if (turnstile == null)
		{
			AfxThrowInvalidArgException();
		}
		joz(jtg((jc*)turnstile, pRequest), pRequest);
	}

	/// <summary>
	/// Read counterpart of jhu. It requires the second turnstile flag at offset 1016 and a
	/// READ_ITEMS request.
	/// </summary>
	internal static unsafe void jhv(COCKClient* e, COCKRequest* pRequest)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*((byte*)e + 1016) == 0)
		{
			AfxThrowInvalidArgException();
		}
		if (pRequest == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pRequest->RequestType != tagOCKREQUESTTYPE.READ_ITEMS)
		{
			AfxThrowInvalidArgException();
		}
		qb* turnstile = &e->Turnstile1;
		if (turnstile == null)
		{
			AfxThrowInvalidArgException();
		}
		joz(jtg((jc*)turnstile, pRequest), pRequest);
	}

	/// <summary>
	/// Allocates 460 bytes and constructs them with jnh. If construction throws, the finally block
	/// releases the memory through the unwind deleter. A null result, or a negative HRESULT from
	/// hjd on the member at offset 12, throws.
	/// </summary>
	internal static unsafe COCKLink* jib(COCKClient* e)
	{
		ATL.qn* link;
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ATL.qn* memory = (ATL.qn*)@new(460u);
		bool constructed = false;
		try
		{
			if (memory != null)
			{
				link = jnh(memory, 0, 1);
			}
			else
			{
				link = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), memory);
			}
		}
		if (link == null)
		{
			AfxThrowInvalidArgException();
		}
		if (hjd((ATL.ei*)((byte*)link + 12)) < 0)
		{
			AfxThrowInvalidArgException();
		}
		return (COCKLink*)link;
	}

	internal static unsafe void jja(OCKClientGetItemID30Info* e)
	{
		lcc((ATL.an*)((byte*)e + 8));
	}

	/// <summary>
	/// Always returns true. It sets the found byte at offset 4 of the info record the first time
	/// lbm returns zero for the stored item ID, and once that byte is set, later calls skip the
	/// check.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jjb(COCKClient* e, ATL.an* ItemDataID, OCKClientEnumNodesInfo* pEnumNodesInfo)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pEnumNodesInfo == null)
		{
			AfxThrowInvalidArgException();
		}
		OCKClientGetItemID30Info* info = *(OCKClientGetItemID30Info**)((byte*)pEnumNodesInfo + 12);
		if (info == null)
		{
			AfxThrowInvalidArgException();
		}
		byte* found = (byte*)info + 4;
		if (*found == 0)
		{
			char* itemID = *(char**)info;
			if (lbm(ItemDataID, itemID) == 0)
			{
				*found = 1;
			}
		}
		return true;
	}

	/// <summary>
	/// Sets up both turnstiles and then sets their flags. It throws if either flag is already set,
	/// so a second call is allowed only after the flags are cleared.
	/// </summary>
	internal static unsafe void jke(COCKClient* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*((byte*)e + 984) != 0)
		{
			AfxThrowInvalidArgException();
		}
		jmd((jc*)&e->Turnstile0);
		*((sbyte*)e + 984) = 1;
		if (*((byte*)e + 1016) != 0)
		{
			AfxThrowInvalidArgException();
		}
		jmd((jc*)&e->Turnstile1);
		*((sbyte*)e + 1016) = 1;
	}

	/// <summary>
	/// Requires the second turnstile flag. When the int at offset 12 of that turnstile is nonzero,
	/// jkh and jmd run on it first. The flag is then cleared, which makes later jhv calls throw.
	/// </summary>
	internal static unsafe void jkg(COCKClient* e)
	{
		qb* turnstile;
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*((byte*)e + 1016) == 0)
		{
			AfxThrowInvalidArgException();
		}
		turnstile = &e->Turnstile1;
		if (turnstile == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(int*)((byte*)turnstile + 12) != 0)
		{
			jkh(e, &e->Turnstile1);
			jmd((jc*)&e->Turnstile1);
		}
		*((sbyte*)e + 1016) = 0;
	}

	/// <summary>
	/// Requires a non-empty request map and gmf to report true. The int at offset 592 selects jkl
	/// ahead of the one at offset 588, which selects jkj. If both are zero, the fixed failure
	/// HRESULT is returned.
	/// </summary>
	internal static unsafe int jki(COCKClient* e, qg* RequestSetMapByItemID)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(int*)((byte*)RequestSetMapByItemID + 12) == 0)
		{
			AfxThrowInvalidArgException();
		}
		if (!gmf((CAbstractClient*)e))
		{
			AfxThrowInvalidArgException();
		}
		if (*(int*)((byte*)e + 592) != 0)
		{
			return jkl(e, RequestSetMapByItemID);
		}
		if (*(int*)((byte*)e + 588) != 0)
		{
			return jkj(e, RequestSetMapByItemID);
		}
		return -1073442798;
	}

	internal static unsafe COCKConsumer* GetClientConsumer(COCKClient* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return (COCKConsumer*)gqt((CClient*)e);
	}

	/// <summary>
	/// Uses the same offset 592 and 588 selection as jki, between jko and jkn, with its own failure
	/// code when neither is set.
	/// </summary>
	internal static unsafe int jkp(COCKClient* e, char* ItemID, COCKPropertyElementMap* PropertyElementMap)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (ItemID == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(int*)((byte*)e + 592) != 0)
		{
			return jko(e, ItemID, PropertyElementMap);
		}
		if (*(int*)((byte*)e + 588) != 0)
		{
			return jkn(e, ItemID, PropertyElementMap);
		}
		return -1073442775;
	}

	/// <summary>
	/// Runs the base handler first. jig is then called only when the cache age is negative, and it
	/// receives both the cache age and the reload age.
	/// </summary>
	internal static unsafe void jkq(COCKClient* e, int OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		gqj((CClient*)e, OldValue);
		if (e->CacheAge < 0)
		{
			jig(e, e->CacheAge, e->CacheReloadAge);
		}
	}

	/// <summary>
	/// Requires a non-null topic and a topic map. It calls ghv on the section at offset 28 of the
	/// map, then clears the caller's topic pointer.
	/// </summary>
	internal static unsafe void jkt(COCKClient* e, COCKTopic** pTopic)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*pTopic == null)
		{
			AfxThrowInvalidArgException();
		}
		jj* topicMap = *(jj**)((byte*)e + 356);
		if (topicMap == null)
		{
			AfxThrowInvalidArgException();
		}
		ghv((CSynCriticalSection*)((byte*)topicMap + 28));
		*pTopic = null;
	}

	internal static unsafe uint jku(COCKClient* e, COCKTopic* pTopic)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pTopic == null)
		{
			AfxThrowInvalidArgException();
		}
		jj* topicMap = *(jj**)((byte*)e + 356);
		if (topicMap == null)
		{
			AfxThrowInvalidArgException();
		}
		return jpd(topicMap, pTopic);
	}

	/// <summary>
	/// Throws when jsp returns false for the given handle.
	/// </summary>
	internal static unsafe void jkv(COCKClient* e, uint TopicHandle)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		jj* topicMap = *(jj**)((byte*)e + 356);
		if (topicMap == null)
		{
			AfxThrowInvalidArgException();
		}
		if (!jsp(topicMap, TopicHandle))
		{
			AfxThrowInvalidArgException();
		}
	}

	/// <summary>
	/// An explicit item ID takes priority and is copied as it is, returning 0. Without one, the
	/// browse path is resolved through jky. If neither is given, a fixed failure HRESULT is
	/// returned.
	/// </summary>
	internal static unsafe int ResolveItemId(COCKClient* e, char* ItemIDIn, CStringListPlus* pBrowsePath, ATL.an* ResolvedItemID)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (ItemIDIn != null)
		{
			lby(ResolvedItemID, ItemIDIn);
			return 0;
		}
		if (pBrowsePath == null)
		{
			return -1073442757;
		}
		return jky(e, pBrowsePath, ResolvedItemID);
	}
}
