/*
 * Native OPC Alarms and Events structures are read and written here at fixed byte offsets, and
 * pointer-sized fields are handled as 4-byte ints throughout. Managed objects reach native code
 * through GCHandle values stored in the first int of small wrapper objects. Arrays of variants and
 * element pointers are copied to or from an archive in size-capped chunks. Filter parameters are
 * edited, compared and reset field by field, and subcondition and returned-attribute maps are
 * filled by key. Event fields are clamped to their allowed bits or ranges, and 72-byte event
 * records are zeroed by the Init methods before the Done methods free their pointers.
 */
using ATL;
using BriviNex.EasyOpc.AlarmsAndEvents.OperationModel;
using BriviNex.EasyOpcRaw.AlarmsAndEvents;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// The first int at e is taken as a GCHandle value. The handle's target is replaced with t, and
	/// e is returned unchanged so calls can chain.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe lf* SetClientHandleTarget(lf* e, RawEasyAEClient32 t)
	{
		IntPtr intPtr = new IntPtr(*(int*)(void*)e);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		return e;
	}

	/// <summary>
	/// Reads the GCHandle stored in the first int of e and casts its target. A target of another
	/// type throws InvalidCastException, and a null target yields null.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe EasyAEEventsSubscriptionArguments GetSubscriptionArgumentsTarget(lg* e)
	{
		IntPtr intPtr = new IntPtr(*(int*)(void*)e);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (EasyAEEventsSubscriptionArguments)gCHandle.Target;
	}

	/// <summary>
	/// Same lookup as GetSubscriptionArgumentsTarget: the first int of e becomes a GCHandle and its
	/// target is returned as subscription arguments.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe EasyAEEventsSubscriptionArguments ToSubscriptionArguments(lg* e)
	{
		IntPtr intPtr = new IntPtr(*(int*)(void*)e);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (EasyAEEventsSubscriptionArguments)gCHandle.Target;
	}

	/// <summary>
	/// Stores t as the target of the GCHandle held in the first int of e, leaves the handle itself
	/// in place and returns e.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe lg* SetSubscriptionArgumentsTarget(lg* e, EasyAEEventsSubscriptionArguments t)
	{
		IntPtr intPtr = new IntPtr(*(int*)(void*)e);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		return e;
	}

	/// <summary>
	/// A count of zero does nothing, but a nonzero count with a null array throws. Each variant
	/// takes 16 bytes, and a chunk holds at most 134217727 elements, which keeps its byte count at
	/// 2147483632, below 2^31. For example, 10 variants move as one 160-byte chunk.
	/// </summary>
	internal static unsafe void SerializeComVariants(CArchive* ar, CComVariant* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		// Bit 0 of the int at offset 24 of the archive picks the direction. When the bit is clear,
		// the elements are handed to lce; when it is set, lcd fills them.
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			CComVariant* source = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 134217727u) ? 134217727u : remaining;
				lce(ar, (void*)source, chunk * 16u);
				remaining -= chunk;
				source = (CComVariant*)((byte*)source + chunk * 16u);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			CComVariant* target = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 134217727u) ? 134217727u : remaining;
				uint size = chunk * 16u;
				// lcd must deliver every requested byte of the chunk. A short count throws an
				// archive exception instead of returning with a partly filled array.
				if (lcd(ar, (void*)target, size) != size)
				{
					AfxThrowArchiveException(3, 0);
					return;
				}
				remaining -= chunk;
				target = (CComVariant*)((byte*)target + chunk * 16u);
			}
		}
	}

	/// <summary>
	/// Same chunked transfer as SerializeComVariants, but for 4-byte element pointers. Chunks cap
	/// at 536870911 elements, or 2147483644 bytes, and chunk &lt;&lt; 2 gives the byte count; 3
	/// pointers move as 12 bytes. Only the pointer values pass through the archive, not the objects
	/// they point to.
	/// </summary>
	internal static unsafe void SerializeEventCategoryElements(CArchive* ar, COCKEventCategoryElement** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			COCKEventCategoryElement** source = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				lce(ar, (void*)source, chunk << 2);
				remaining -= chunk;
				source = (COCKEventCategoryElement**)((byte*)source + chunk * 4u);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			COCKEventCategoryElement** target = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				uint size = chunk << 2;
				if (lcd(ar, (void*)target, size) != size)
				{
					AfxThrowArchiveException(3, 0);
					return;
				}
				remaining -= chunk;
				target = (COCKEventCategoryElement**)((byte*)target + chunk * 4u);
			}
		}
	}

	/// <summary>
	/// Same chunked pointer transfer as SerializeEventCategoryElements, applied to condition
	/// element pointers.
	/// </summary>
	internal static unsafe void SerializeEventConditionElements(CArchive* ar, COCKEventConditionElement** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			COCKEventConditionElement** source = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				lce(ar, (void*)source, chunk << 2);
				remaining -= chunk;
				source = (COCKEventConditionElement**)((byte*)source + chunk * 4u);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			COCKEventConditionElement** target = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				uint size = chunk << 2;
				if (lcd(ar, (void*)target, size) != size)
				{
					AfxThrowArchiveException(3, 0);
					return;
				}
				remaining -= chunk;
				target = (COCKEventConditionElement**)((byte*)target + chunk * 4u);
			}
		}
	}

	/// <summary>
	/// Same chunked pointer transfer, applied to inner subscription pointers.
	/// </summary>
	internal static unsafe void SerializeInnerSubscriptions(CArchive* ar, CAEInnerSubscription** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			CAEInnerSubscription** source = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				lce(ar, (void*)source, chunk << 2);
				remaining -= chunk;
				source = (CAEInnerSubscription**)((byte*)source + chunk * 4u);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			CAEInnerSubscription** target = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				uint size = chunk << 2;
				if (lcd(ar, (void*)target, size) != size)
				{
					AfxThrowArchiveException(3, 0);
					return;
				}
				remaining -= chunk;
				target = (CAEInnerSubscription**)((byte*)target + chunk * 4u);
			}
		}
	}

	/// <summary>
	/// Copies a native GUID into System.Guid field by field. The int at 0, the ushorts at 4 and 6
	/// and the eight bytes at 8 through 15 go to the matching constructor parameters in the same
	/// order.
	/// </summary>
	internal static unsafe Guid ToGuid(_GUID* guid)
	{
		byte b = *(((byte*)guid) + 8);
		byte b2 = *(((byte*)guid) + 9);
		byte b3 = *(((byte*)guid) + 10);
		byte b4 = *(((byte*)guid) + 11);
		byte b5 = *(((byte*)guid) + 12);
		byte b6 = *(((byte*)guid) + 13);
		byte b7 = *(((byte*)guid) + 14);
		byte b8 = *(((byte*)guid) + 15);
		ushort num = *(ushort*)(((byte*)guid) + 4);
		ushort num2 = *(ushort*)(((byte*)guid) + 6);
		uint num3 = (uint)(*(int*)guid);
		return new Guid(num3, num, num2, b, b2, b3, b4, b5, b6, b7, b8);
	}

	/// <summary>
	/// Reads bit 0 of the ushort state word at offset 14. IsConditionActive and
	/// IsConditionAcknowledged read bits 1 and 2 of the same word, which are the three bits
	/// CleanUpOPCEventState keeps. A null pointer throws before any read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsConditionEnabled(COPCConditionEventParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return (byte)(*(ushort*)(((byte*)e) + 14) & 1) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsConditionActive(COPCConditionEventParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return (byte)(*(ushort*)(((byte*)e) + 14) >> 1 & 1) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsConditionAcknowledged(COPCConditionEventParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return (byte)(*(ushort*)(((byte*)e) + 14) >> 2 & 1) != 0;
	}

	/// <summary>
	/// Empty hook: the parameter-change notifications accept the pointer and do nothing.
	/// </summary>
	internal static unsafe void OnParametersChanging(pn* e)
	{
	}

	internal static unsafe void OnParametersChanged(pn* e)
	{
	}

	/// <summary>
	/// Returns the address of the member at offset 8 rather than a copy, so changes made through
	/// the result act on e itself. ClearAttributeValues passes this same member to ixu.
	/// </summary>
	internal static unsafe gv* GetAttributeValues(COPCEventAttributeValues* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return (gv*)(((byte*)e) + 8);
	}

	internal static unsafe void ClearAttributeValues(COPCEventAttributeValues* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ixu((gv*)(((byte*)e) + 8));
	}

	/// <summary>
	/// Only checks e for null; the id and old value are not used.
	/// </summary>
	internal static unsafe void OnAttributeValueChanged(COPCEventAttributeValues* e, uint eaid, tagVARIANT* OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
	}

	/// <summary>
	/// The type code is read from the first ushort of e, and 16 is subtracted, so cases 0, 2, 3 and
	/// 5 cover VT_I1, VT_UI2, VT_UI4 and VT_UI8. These cases compare the value at offset 8 of each
	/// operand and return 0, 1 or 2 for less, equal or greater, the same scale VarCmp uses. For
	/// example, VT_UI2 values 5 and 9 give 0. Any other code, including VT_UI1 and VT_I8, goes to
	/// VarCmp with lcid and dwFlags.
	/// </summary>
	internal static unsafe int CompareVariants(CComVariant* e, tagVARIANT* pvarLeft, tagVARIANT* pvarRight, uint lcid, uint dwFlags)
	{
		switch (*(ushort*)e - 16)
		{
		case 0:
		{
			sbyte num = *(sbyte*)(((byte*)pvarLeft) + 8);
			sbyte num2 = *(sbyte*)(((byte*)pvarRight) + 8);
			return (num == num2) ? 1 : ((num <= num2) ? 0 : 2);
		}
		case 2:
		{
			ushort num = *(ushort*)(((byte*)pvarLeft) + 8);
			ushort num2 = *(ushort*)(((byte*)pvarRight) + 8);
			return (num == num2) ? 1 : ((num <= num2) ? 0 : 2);
		}
		case 3:
		{
			uint num = *(uint*)(((byte*)pvarLeft) + 8);
			uint num2 = *(uint*)(((byte*)pvarRight) + 8);
			return (num == num2) ? 1 : ((num <= num2) ? 0 : 2);
		}
		case 5:
		{
			ulong num = *(ulong*)(((byte*)pvarLeft) + 8);
			ulong num2 = *(ulong*)(((byte*)pvarRight) + 8);
			return (num == num2) ? 1 : ((num > num2) ? 2 : 0);
		}
		default:
			return VarCmp(pvarLeft, pvarRight, lcid, dwFlags);
		}
	}

	/// <summary>
	/// The condition-state change hooks are empty, so calling them has no side effect.
	/// </summary>
	internal static unsafe void OnEnabledChanged(COPCEventConditionState* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
	{
	}

	internal static unsafe void OnActiveChanged(COPCEventConditionState* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
	{
	}

	internal static unsafe void OnAcknowledgedChanged(COPCEventConditionState* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
	{
	}

	internal static unsafe void OnQualityChanged(COPCEventConditionState* e, ushort OldValue)
	{
	}

	internal static unsafe void OnLastAckTimeChanged(COPCEventConditionState* e, CFileTime* OldValue)
	{
	}

	internal static unsafe void OnSubconditionActiveTimeChanged(COPCEventConditionState* e, CFileTime* OldValue)
	{
	}

	internal static unsafe void OnActiveTimeChanged(COPCEventConditionState* e, CFileTime* OldValue)
	{
	}

	internal static unsafe void OnInactiveTimeChanged(COPCEventConditionState* e, CFileTime* OldValue)
	{
	}

	internal static unsafe void OnActiveSubconditionChanged(COPCEventConditionState* e, char* OldValue)
	{
	}

	internal static unsafe void OnAcknowledgerIdChanged(COPCEventConditionState* e, char* OldValue)
	{
	}

	/// <summary>
	/// Hands the member at offset 108 to iwf.
	/// </summary>
	internal static unsafe void ReleaseConditionState(COPCEventConditionState* e)
	{
		iwf((COPCEventConditionState*)(((byte*)e) + 108));
	}

	/// <summary>
	/// Copy assignment from rhs. The ints at 4, 36 and 40 are copied directly. Each collection
	/// member at 8, 44 and 72 is first cleared with fss or fsa, then filled from the matching rhs
	/// member with jbb or jbd. Returning e lets assignments chain, and callers must pass a valid
	/// rhs.
	/// </summary>
	internal static unsafe COPCEventFilterParameters* AssignFilterParameters(COPCEventFilterParameters* e, COPCEventFilterParameters* rhs)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		*(int*)(((byte*)e) + 4) = *(int*)(((byte*)rhs) + 4);
		eg* ptr = (eg*)(((byte*)e) + 8);
		if (ptr == null)
		{
			AfxThrowInvalidArgException();
		}
		fss((eh*)ptr);
		jbb(ptr, (eg*)(((byte*)rhs) + 8));
		*(int*)(((byte*)e) + 36) = *(int*)(((byte*)rhs) + 36);
		*(int*)(((byte*)e) + 40) = *(int*)(((byte*)rhs) + 40);
		ea* ptr2 = (ea*)(((byte*)e) + 44);
		if (ptr2 == null)
		{
			AfxThrowInvalidArgException();
		}
		fsa((eb*)ptr2);
		jbd(ptr2, (ea*)(((byte*)rhs) + 44));
		ea* ptr3 = (ea*)(((byte*)e) + 72);
		if (ptr3 == null)
		{
			AfxThrowInvalidArgException();
		}
		fsa((eb*)ptr3);
		jbd(ptr3, (ea*)(((byte*)rhs) + 72));
		return e;
	}

	/// <summary>
	/// Compares field by field. The ints at 4 must match, then jba is called in both directions on
	/// the members at 8 and both calls must return nonzero. Next the ints at 36 and 40 must match,
	/// and jbc is called both ways on the members at 44 and 72. The first failed test returns
	/// false, so later members are not examined.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool FilterParametersEqual(COPCEventFilterParameters* e, COPCEventFilterParameters* rhs)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(int*)(((byte*)e) + 4) == *(int*)(((byte*)rhs) + 4))
		{
			eg* ptr = (eg*)(((byte*)rhs) + 8);
			eg* ptr2 = (eg*)(((byte*)e) + 8);
			if (ptr2 == null)
			{
				AfxThrowInvalidArgException();
			}
			if (jba(ptr2, ptr) != 0 && jba(ptr, ptr2) != 0 && *(int*)(((byte*)e) + 36) == *(int*)(((byte*)rhs) + 36) && *(int*)(((byte*)e) + 40) == *(int*)(((byte*)rhs) + 40))
			{
				ea* ptr3 = (ea*)(((byte*)rhs) + 44);
				ea* ptr4 = (ea*)(((byte*)e) + 44);
				if (ptr4 == null)
				{
					AfxThrowInvalidArgException();
				}
				if (jbc(ptr4, ptr3) != 0 && jbc(ptr3, ptr4) != 0)
				{
					ea* ptr5 = (ea*)(((byte*)rhs) + 72);
					ea* ptr6 = (ea*)(((byte*)e) + 72);
					if (ptr6 == null)
					{
						AfxThrowInvalidArgException();
					}
					if (jbc(ptr6, ptr5) != 0 && jbc(ptr5, ptr6) != 0)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// e is treated as pointing 108 bytes past the start of the filter parameters, so offsets -104,
	/// -72 and -68 land on the fields at 4, 36 and 40. The values written (7, 1 and 1000) and the
	/// three cleared collections are exactly what IsDefaultFilter tests for. 1 and 1000 are also
	/// the bounds CleanUpOPCEventSeverity clamps to, and 7 sets the three bits CleanUpOPCEventType
	/// recognises.
	/// </summary>
	internal static unsafe void ResetFilterParameters(COPCEventFilterParameters* e)
	{
		if ((byte*)e - 108 == null)
		{
			AfxThrowInvalidArgException();
		}
		*(int*)(((byte*)e) - 104) = 7;
		COPCEventFilterParameters* ptr = (COPCEventFilterParameters*)(((byte*)e) - 108);
		if (ptr == null)
		{
			AfxThrowInvalidArgException();
		}
		fss((eh*)(((byte*)ptr) + 8));
		*(int*)(((byte*)e) - 72) = 1;
		*(int*)(((byte*)e) - 68) = 1000;
		COPCEventFilterParameters* ptr2 = (COPCEventFilterParameters*)(((byte*)e) - 108);
		if (ptr2 == null)
		{
			AfxThrowInvalidArgException();
		}
		fsa((eb*)(((byte*)ptr2) + 44));
		COPCEventFilterParameters* ptr3 = (COPCEventFilterParameters*)(((byte*)e) - 108);
		if (ptr3 == null)
		{
			AfxThrowInvalidArgException();
		}
		fsa((eb*)(((byte*)ptr3) + 72));
	}

	/// <summary>
	/// Passes the text to fsd on the member at offset 44, then passes fsd's result and the same
	/// text to lby. ClearEventAreas and IsDefaultFilter use the same member.
	/// </summary>
	internal static unsafe void AddEventArea(COPCEventFilterParameters* e, char* EventArea)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ea* ptr = (ea*)(((byte*)e) + 44);
		if (ptr == null)
		{
			AfxThrowInvalidArgException();
		}
		eb* ptr2 = fsd((eb*)ptr, EventArea);
		lby(ptr2, EventArea);
	}

	/// <summary>
	/// Writes ecid into the slot that fsy returns for ecid in the member at offset 8, the member
	/// ClearEventCategories clears.
	/// </summary>
	internal static unsafe void AddEventCategory(COPCEventFilterParameters* e, uint ecid)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		eg* ptr = (eg*)(((byte*)e) + 8);
		if (ptr == null)
		{
			AfxThrowInvalidArgException();
		}
		*(int*)fsy((eh*)ptr, ecid) = (int)ecid;
	}

	/// <summary>
	/// Same steps as AddEventArea, applied to the member at offset 72 that ClearEventSources
	/// clears.
	/// </summary>
	internal static unsafe void AddEventSource(COPCEventFilterParameters* e, char* EventSource)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ea* ptr = (ea*)(((byte*)e) + 72);
		if (ptr == null)
		{
			AfxThrowInvalidArgException();
		}
		eb* ptr2 = fsd((eb*)ptr, EventSource);
		lby(ptr2, EventSource);
	}

	/// <summary>
	/// Returns true only when the int at 4 is 7, the int at offset 12 inside each of the members at
	/// 8, 44 and 72 is zero, and the ints at 36 and 40 are 1 and 1000. The check stops at the first
	/// test that fails.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDefaultFilter(COPCEventFilterParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(int*)(((byte*)e) + 4) == 7)
		{
			eg* ptr = (eg*)(((byte*)e) + 8);
			if (ptr == null)
			{
				AfxThrowInvalidArgException();
			}
			if (*(int*)(((byte*)ptr) + 12) == 0)
			{
				ea* ptr2 = (ea*)(((byte*)e) + 44);
				if (ptr2 == null)
				{
					AfxThrowInvalidArgException();
				}
				if (*(int*)(((byte*)ptr2) + 12) == 0)
				{
					ea* ptr3 = (ea*)(((byte*)e) + 72);
					if (ptr3 == null)
					{
						AfxThrowInvalidArgException();
					}
					if (*(int*)(((byte*)ptr3) + 12) == 0 && *(int*)(((byte*)e) + 36) == 1 && *(int*)(((byte*)e) + 40) == 1000)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	internal static unsafe void ClearEventAreas(COPCEventFilterParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		fsa((eb*)(((byte*)e) + 44));
	}

	internal static unsafe void ClearEventCategories(COPCEventFilterParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		fss((eh*)(((byte*)e) + 8));
	}

	internal static unsafe void ClearEventSources(COPCEventFilterParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		fsa((eb*)(((byte*)e) + 72));
	}

	/// <summary>
	/// Hands the member at offset 68 to iyu.
	/// </summary>
	internal static unsafe void ReleaseEventParameters(COPCEventParameters* e)
	{
		iyu((COPCEventParameters*)(((byte*)e) + 68));
	}

	/// <summary>
	/// Hands the member at offset 32 to jbo.
	/// </summary>
	internal static unsafe void ReleaseSubconditions(COPCEventSubconditionMap* e)
	{
		jbo((COPCEventSubconditionMap*)(((byte*)e) + 32));
	}

	/// <summary>
	/// Returns the address of the map at offset 4, the same map AddSubcondition fills through jcb.
	/// </summary>
	internal static unsafe mi* GetSubconditionMap(COPCEventSubconditionMap* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return (mi*)(((byte*)e) + 4);
	}

	/// <summary>
	/// jbt runs with the name before anything is allocated. A 24-byte block is then built by jbi;
	/// if jbi throws, fqa releases the block and the exception is rethrown. A null result throws an
	/// invalid argument exception. Otherwise the new pointer is stored in the slot jcb returns for
	/// Name in the map at offset 4.
	/// </summary>
	internal static unsafe void AddSubcondition(COPCEventSubconditionMap* e, char* Name, char* Definition, uint Severity, char* Description)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		jbt(e, Name);
		COPCEventSubcondition* ptr;
		COPCEventSubcondition* ptr2 = (COPCEventSubcondition*)@new(24u);
		try
		{
			ptr = (ptr2 != null) ? jbi(ptr2, Name, Definition, Severity, Description, 1) : null;
		}
		catch
		{
			fqa(ptr2);
			throw;
		}
		if (ptr == null)
		{
			AfxThrowInvalidArgException();
		}
		*(int*)jcb((mi*)(((byte*)e) + 4), Name) = (int)ptr;
	}

	/// <summary>
	/// Removes key from a chained hash table laid out as follows: bucket array pointer at offset 4,
	/// bucket count at 8, entry count at 12 and free-entry list head at 16. With no bucket array it
	/// returns 0 at once.
	/// </summary>
	internal static unsafe int RemoveSubconditionKey(mi* e, char* key)
	{
		if (*(int*)(((byte*)e) + 4) == 0)
		{
			return 0;
		}
		uint num = gap(key);
		// The hash from gap, modulo the bucket count, picks the bucket; hash 37 with 17 buckets
		// gives bucket 3.
		mi.CAssoc** ptr = (mi.CAssoc**)(*(int*)(((byte*)e) + 4)) + num % (uint)(*(int*)(((byte*)e) + 8));
		mi.CAssoc* ptr2 = *ptr;
		if (ptr2 != null)
		{
			// An entry matches when its stored hash at offset 12 equals the key hash and lbm
			// returns 0 for the key. ptr always holds the link that points at the current entry,
			// either the bucket slot or the previous entry's next field at offset 8, so a match
			// can be unlinked without a second walk.
			while ((*(int*)(((byte*)ptr2) + 12)) != (int)num || lbm((an*)ptr2, key) != 0)
			{
				ptr = (mi.CAssoc**)(((byte*)ptr2) + 8);
				ptr2 = *ptr;
				if (ptr2 == null)
				{
					return 0;
				}
			}
			*(int*)ptr = *(int*)(((byte*)ptr2) + 8);
			// After unlinking, lcc is run on the entry and the entry is pushed onto the free list
			// at offset 16 rather than released. The count is then decremented with overflow
			// checking, and jbw is called when the count reaches 0. The method returns 1 for a
			// removal and 0 when nothing matches.
			lcc((an*)ptr2);
			*(int*)(((byte*)ptr2) + 8) = *(int*)(((byte*)e) + 16);
			*(int*)(((byte*)e) + 16) = (int)ptr2;
			int num2 = checked(*(int*)(((byte*)e) + 12) - 1);
			*(int*)(((byte*)e) + 12) = num2;
			if (num2 == 0)
			{
				jbw(e);
			}
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Same chunked pointer transfer as the other pointer serializers, applied to subcondition
	/// pointers.
	/// </summary>
	internal static unsafe void SerializeEventSubconditions(CArchive* ar, COPCEventSubcondition** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			COPCEventSubcondition** source = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				lce(ar, (void*)source, chunk << 2);
				remaining -= chunk;
				source = (COPCEventSubcondition**)((byte*)source + chunk * 4u);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			COPCEventSubcondition** target = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				uint size = chunk << 2;
				if (lcd(ar, (void*)target, size) != size)
				{
					AfxThrowArchiveException(3, 0);
					return;
				}
				remaining -= chunk;
				target = (COPCEventSubcondition**)((byte*)target + chunk * 4u);
			}
		}
	}

	/// <summary>
	/// Only rejects a null pointer; no field is inspected.
	/// </summary>
	internal static unsafe void ValidateSubscriptionParameters(COPCEventSubscriptionParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
	}

	/// <summary>
	/// Returns the address of the map at offset 136, the same map SetReturnedAttributes writes
	/// into.
	/// </summary>
	internal static unsafe COPCReturnedAttributesMap* GetReturnedAttributesMap(COPCEventSubscriptionParameters* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return (COPCReturnedAttributesMap*)(((byte*)e) + 136);
	}

	/// <summary>
	/// Both e and the list must be non-null. The list pointer itself is stored as an int in the
	/// slot that jcq returns for ecid.
	/// </summary>
	internal static unsafe void SetReturnedAttributes(COPCEventSubscriptionParameters* e, uint ecid, COPCEAIDList* pEAIDList)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pEAIDList == null)
		{
			AfxThrowInvalidArgException();
		}
		*(int*)jcq((gw*)(((byte*)e) + 136), ecid) = (int)pEAIDList;
	}

	/// <summary>
	/// Same chunked pointer transfer, applied to COPCEAIDList pointers.
	/// </summary>
	internal static unsafe void SerializeEAIDLists(CArchive* ar, COPCEAIDList** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			COPCEAIDList** source = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				lce(ar, (void*)source, chunk << 2);
				remaining -= chunk;
				source = (COPCEAIDList**)((byte*)source + chunk * 4u);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			COPCEAIDList** target = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining >= 536870911u) ? 536870911u : remaining;
				uint size = chunk << 2;
				if (lcd(ar, (void*)target, size) != size)
				{
					AfxThrowArchiveException(3, 0);
					return;
				}
				remaining -= chunk;
				target = (COPCEAIDList**)((byte*)target + chunk * 4u);
			}
		}
	}

	/// <summary>
	/// Keeps only the low 8 bits of the mask, so 0x1234 becomes 0x34.
	/// </summary>
	internal static unsafe void CleanUpOPCEventChangeMask(ushort* ChangeMask)
	{
		*(short*)ChangeMask = (short)(*ChangeMask & 255);
	}

	/// <summary>
	/// Clamps the severity in place to 1..1000, or to 0..1000 when AllowZero is true. Without
	/// AllowZero, 0 becomes 1; 1500 becomes 1000 and 500 stays 500.
	/// </summary>
	internal static unsafe void CleanUpOPCEventSeverity(uint* Severity, [MarshalAs(UnmanagedType.U1)] bool AllowZero)
	{
		uint num = (!AllowZero) ? 1u : 0u;
		uint num2 = (*Severity > num) ? *Severity : num;
		uint num3 = (num2 < 1000u) ? num2 : 1000u;
		*Severity = num3;
		if ((!AllowZero && 1u > num3) || num3 > 1000u)
		{
			AfxThrowInvalidArgException();
		}
	}

	/// <summary>
	/// Keeps only bits 0 to 2, the bits the IsCondition methods read, so 0x0F becomes 7.
	/// </summary>
	internal static unsafe void CleanUpOPCEventState(ushort* State)
	{
		*(short*)State = (short)(*State & 7);
	}

	/// <summary>
	/// Reduces the type mask to its lowest set bit among 1, 2 and 4, so 6 becomes 2 and 7 becomes
	/// 1. A value with none of those bits, such as 0 or 8, is left as it is and then rejected with
	/// an invalid argument exception.
	/// </summary>
	internal static unsafe void CleanUpOPCEventType(uint* EventType)
	{
		if ((*(int*)EventType & 1) != 0)
		{
			*(int*)EventType = 1;
		}
		else if ((*(int*)EventType & 2) != 0)
		{
			*(int*)EventType = 2;
		}
		else if ((*(int*)EventType & 4) != 0)
		{
			*(int*)EventType = 4;
		}
		uint num = (uint)(*(int*)EventType);
		if (num != 1u && num != 2u && num != 4u)
		{
			AfxThrowInvalidArgException();
		}
	}

	/// <summary>
	/// Frees the task-memory blocks at offsets 4, 16, 32, 36 and 68, and the variant array at 64
	/// using the count at 60. Each pointer is zeroed afterward so the record no longer refers to
	/// freed memory.
	/// </summary>
	internal static unsafe void DoneOPCEventStruct(__MIDL___MIDL_itf_opc_ae_0262_0004* OnEventStruct)
	{
		CoTaskMemFree(*(int*)(((byte*)OnEventStruct) + 4));
		*(int*)(((byte*)OnEventStruct) + 4) = 0;
		CoTaskMemFree(*(int*)(((byte*)OnEventStruct) + 16));
		*(int*)(((byte*)OnEventStruct) + 16) = 0;
		CoTaskMemFree(*(int*)(((byte*)OnEventStruct) + 32));
		*(int*)(((byte*)OnEventStruct) + 32) = 0;
		CoTaskMemFree(*(int*)(((byte*)OnEventStruct) + 36));
		*(int*)(((byte*)OnEventStruct) + 36) = 0;
		FreeVariantVector((uint)(*(int*)(((byte*)OnEventStruct) + 60)), *(int*)(((byte*)OnEventStruct) + 64));
		*(int*)(((byte*)OnEventStruct) + 64) = 0;
		CoTaskMemFree(*(int*)(((byte*)OnEventStruct) + 68));
		*(int*)(((byte*)OnEventStruct) + 68) = 0;
	}

	/// <summary>
	/// Zeroes every field of the 72-byte record, so the pointers DoneOPCEventStruct later frees
	/// start out null.
	/// </summary>
	internal static unsafe void InitOPCEventStruct(__MIDL___MIDL_itf_opc_ae_0262_0004* OnEventStruct)
	{
		*(short*)OnEventStruct = 0;
		*(short*)(((byte*)OnEventStruct) + 2) = 0;
		*(int*)(((byte*)OnEventStruct) + 4) = 0;
		*(int*)(((byte*)OnEventStruct) + 8) = 0;
		*(int*)(((byte*)OnEventStruct) + 12) = 0;
		*(int*)(((byte*)OnEventStruct) + 16) = 0;
		*(int*)(((byte*)OnEventStruct) + 20) = 0;
		*(int*)(((byte*)OnEventStruct) + 24) = 0;
		*(int*)(((byte*)OnEventStruct) + 28) = 0;
		*(int*)(((byte*)OnEventStruct) + 32) = 0;
		*(int*)(((byte*)OnEventStruct) + 36) = 0;
		*(short*)(((byte*)OnEventStruct) + 40) = 0;
		*(short*)(((byte*)OnEventStruct) + 42) = 0;
		*(int*)(((byte*)OnEventStruct) + 44) = 0;
		*(int*)(((byte*)OnEventStruct) + 48) = 0;
		*(int*)(((byte*)OnEventStruct) + 52) = 0;
		*(int*)(((byte*)OnEventStruct) + 56) = 0;
		*(int*)(((byte*)OnEventStruct) + 60) = 0;
		*(int*)(((byte*)OnEventStruct) + 64) = 0;
		*(int*)(((byte*)OnEventStruct) + 68) = 0;
	}

	/// <summary>
	/// Initializes Count records laid out 72 bytes apart, so record 2 starts at byte 144. A zero
	/// count is allowed with a null array, but a nonzero count with a null array throws.
	/// </summary>
	internal static unsafe void InitOPCEventStructVector(uint Count, __MIDL___MIDL_itf_opc_ae_0262_0004* pOnEventStructs)
	{
		if (Count != 0 && pOnEventStructs == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pOnEventStructs != null)
		{
			uint num = 0u;
			if (0u != Count)
			{
				do
				{
					InitOPCEventStruct((__MIDL___MIDL_itf_opc_ae_0262_0004*)((byte*)pOnEventStructs + num * 72u));
					num++;
				}
				while (num != Count);
			}
		}
	}

	/// <summary>
	/// Mirrors InitOPCEventStructVector, calling DoneOPCEventStruct on each 72-byte record in
	/// order.
	/// </summary>
	internal static unsafe void DoneOPCEventStructVector(uint Count, __MIDL___MIDL_itf_opc_ae_0262_0004* pOnEventStructs)
	{
		if (Count != 0 && pOnEventStructs == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pOnEventStructs != null)
		{
			uint num = 0u;
			if (0u != Count)
			{
				do
				{
					DoneOPCEventStruct((__MIDL___MIDL_itf_opc_ae_0262_0004*)((byte*)pOnEventStructs + num * 72u));
					num++;
				}
				while (num != Count);
			}
		}
	}
}
