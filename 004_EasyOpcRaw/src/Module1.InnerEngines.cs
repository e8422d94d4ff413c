/*
 * Bridges native engine, item, pump and module structures to managed objects. Each managed object
 * is kept in a 32-bit slot inside a native structure that holds a GCHandle: an Alloc function
 * creates an empty handle, Set functions replace its target, Get functions read and cast it, and
 * Free functions release it and zero the slot. The DA engine keeps its shared static data at
 * offset 948 and its property updater at offset 944, and the parameter swap functions keep the
 * updater's PropertyChanged subscriptions on whichever parameter objects are current. Factory
 * functions allocate native memory and run a constructor, releasing the memory if the constructor
 * throws. The two archive functions copy pointer arrays in bounded chunks.
 */
using ATL;
using BriviNex.BaseLib;
using BriviNex.EasyOpc;
using BriviNex.EasyOpc.AlarmsAndEvents;
using BriviNex.EasyOpc.DataAccess;
using BriviNex.EasyOpc.DataAccess.Engine;
using BriviNex.EasyOpc.DataAccess.OperationModel;
using BriviNex.EasyOpcRaw;
using BriviNex.EasyOpcRaw.AlarmsAndEvents;
using BriviNex.EasyOpcRaw.DataAccess;
using BriviNex.EasyOpcRaw.DataAccess.Internal;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Returns the raw result of the conversion, so success codes other than zero reach the caller
	/// unchanged, unlike ChangeVariantTypeNonNegative.
	/// </summary>
	internal unsafe static int ChangeVariantTypeCompliant(CAEInnerEngine* e, tagVARIANT* pvargDest, tagVARIANT* pvarSrc)
	{
		return VariantChangeTypeToCLSCompliant(pvargDest, pvarSrc, true);
	}

	[SecuritySafeCritical]
	internal unsafe static object GetHandleTarget(void* e)
	{
		// The slot holds the handle value as a 32-bit int, which is widened back to an IntPtr
		// here. A slot that was zeroed by a Free function gives a zero IntPtr, and
		// GCHandle.FromIntPtr rejects that, so Get and Set calls are valid only between the
		// matching Alloc and Free.
		return GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetHandleTarget(void* e, object t)
	{
		// Reuses the handle already in the slot instead of allocating one, so the slot must have
		// been filled by an allocating function such as AllocAeEnginePropertyUpdaterHandle first.
		// The slot is returned so calls can be chained.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	[SecuritySafeCritical]
	internal unsafe static AEInnerEnginePropertyUpdater GetAeEnginePropertyUpdater(void* e)
	{
		// The cast throws if the handle's target is another type. A null target passes through as
		// null.
		return (AEInnerEnginePropertyUpdater)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetAeEnginePropertyUpdater(void* e, AEInnerEnginePropertyUpdater t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeAeEnginePropertyUpdaterHandle(void* e)
	{
		// Releases the handle and zeroes the slot, so a later Get or Set on this slot fails rather
		// than reaching a released handle.
		GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static void* AllocAeEnginePropertyUpdaterHandle(void* e)
	{
		*(int*)e = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
		return e;
	}

	internal unsafe static object ipn(CDAInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Offset 948 is the handle slot for the engine's RawEasyDAClientStaticData. ips fills it
		// from static storage, so the engine must have gone through ips before this read.
		return ((RawEasyDAClientStaticData)GetHandleTarget((byte*)e + 948)).AdaptableParameters;
	}

	internal unsafe static object ipo(CDAInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return ((RawEasyDAClientStaticData)GetHandleTarget((byte*)e + 948)).SharedParameters;
	}

	internal unsafe static void ipp(CDAInnerEngine* e, object value)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Swaps the adaptable parameters on the shared static data and moves the property
		// updater's subscription from the old object to the new one. If the same instance is
		// passed again, nothing changes, so its handler is never attached twice.
		RawEasyDAClientStaticData rawEasyDAClientStaticData = (RawEasyDAClientStaticData)GetHandleTarget((byte*)e + 948);
		EasyDAAdaptableParameters adaptableParameters = rawEasyDAClientStaticData.AdaptableParameters;
		if (!object.ReferenceEquals(value, adaptableParameters))
		{
			adaptableParameters.PropertyChanged -= GetDaPropertyUpdater((byte*)e + 944).AdaptableParametersOnPropertyChanged;
			// value must be an EasyDAAdaptableParameters. Any other type throws at this cast after
			// the old handler has already been detached.
			EasyDAAdaptableParameters adaptableParameters2 = (EasyDAAdaptableParameters)value;
			rawEasyDAClientStaticData.AdaptableParameters = adaptableParameters2;
			adaptableParameters2.PropertyChanged += GetDaPropertyUpdater((byte*)e + 944).AdaptableParametersOnPropertyChanged;
		}
	}

	internal unsafe static void ipq(CDAInnerEngine* e, object value)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Works like ipp but for the shared parameters. ipr gets the new object after it is stored
		// and before the updater subscribes to its changes.
		RawEasyDAClientStaticData rawEasyDAClientStaticData = (RawEasyDAClientStaticData)GetHandleTarget((byte*)e + 948);
		EasyDASharedParameters sharedParameters = rawEasyDAClientStaticData.SharedParameters;
		if (!object.ReferenceEquals(value, sharedParameters))
		{
			((ComponentParameters)sharedParameters).PropertyChanged -= GetDaPropertyUpdater((byte*)e + 944).SharedParametersOnPropertyChanged;
			EasyDASharedParameters sharedParameters2 = (EasyDASharedParameters)value;
			rawEasyDAClientStaticData.SharedParameters = sharedParameters2;
			ipr(e, sharedParameters2);
			((ComponentParameters)sharedParameters2).PropertyChanged += GetDaPropertyUpdater((byte*)e + 944).SharedParametersOnPropertyChanged;
		}
	}

	internal unsafe static void ips(CDAInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Rebinds the engine to the process's RawEasyDAClientStaticData. Handlers on the previous
		// static data, if there is any, are detached first, so switching more than once leaves no
		// duplicate subscriptions.
		RawEasyDAClientStaticData rawEasyDAClientStaticData = (RawEasyDAClientStaticData)GetHandleTarget((byte*)e + 948);
		if (!object.ReferenceEquals(rawEasyDAClientStaticData, null))
		{
			rawEasyDAClientStaticData.AdaptableParameters.PropertyChanged -= GetDaPropertyUpdater((byte*)e + 944).AdaptableParametersOnPropertyChanged;
			((ComponentParameters)rawEasyDAClientStaticData.SharedParameters).PropertyChanged -= GetDaPropertyUpdater((byte*)e + 944).SharedParametersOnPropertyChanged;
		}
		// The object from static storage can be shared, so every change notification from its
		// parameters reaches this engine's updater at offset 944.
		RawEasyDAClientStaticData value = BriviNex.BaseLib.Execution.StaticStorage.Value<RawEasyDAClientStaticData>();
		SetHandleTarget((byte*)e + 948, value);
		value.AdaptableParameters.PropertyChanged += GetDaPropertyUpdater((byte*)e + 944).AdaptableParametersOnPropertyChanged;
		((ComponentParameters)value.SharedParameters).PropertyChanged += GetDaPropertyUpdater((byte*)e + 944).SharedParametersOnPropertyChanged;
	}

	internal unsafe static void ReleaseDaEngine(CDAInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		hpo((CEasyAbstractEngine*)e);
	}

	internal unsafe static void TerminateDaEngine(CDAInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		hpp((CEasyAbstractEngine*)e);
	}

	internal unsafe static CEDAAbstractItem* CreateDaItem(CDAInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Allocates 224 bytes, then constructs the item with iqg. The flag is set only after
		// construction returns. If iqg throws, the finally block passes the raw memory to
		// ___CxxCallUnwindDelDtor with fqa, and the exception still propagates. If @new returns
		// null, the result is null and nothing is constructed.
		CDAInnerItem* ptr = (CDAInnerItem*)@new(224u);
		bool flag = false;
		CDAInnerItem* result;
		try
		{
			if (ptr != null)
			{
				result = iqg(ptr, 1);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), ptr);
			}
		}
		return (CEDAAbstractItem*)result;
	}

	internal unsafe static int ChangeVariantTypeNonNegative(CDAInnerEngine* e, tagVARIANT* pvargDest, tagVARIANT* pvarSrc)
	{
		// Every success code is reduced to 0 and failures pass through unchanged. For example, a
		// result of 1 becomes 0, while any negative result is returned as it is.
		int num = VariantChangeTypeToCLSCompliant(pvargDest, pvarSrc, true);
		int result;
		if (num >= 0)
		{
			result = 0;
		}
		else
		{
			result = num;
		}
		return result;
	}

	[SecuritySafeCritical]
	internal unsafe static DAInnerEnginePropertyUpdater GetDaPropertyUpdater(void* e)
	{
		return (DAInnerEnginePropertyUpdater)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetDaPropertyUpdater(void* e, DAInnerEnginePropertyUpdater t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeDaPropertyUpdaterHandle(void* e)
	{
		GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static void* AllocDaPropertyUpdaterHandle(void* e)
	{
		*(int*)e = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
		return e;
	}

	internal unsafe static void iqj(CDAInnerItem* e)
	{
		// Forwards to iqi on the embedded object at offset 208 of the item.
		iqi((CDAInnerItem*)((byte*)e + 208));
	}

	internal unsafe static void iqk(CDAInnerItem* e)
	{
		// Offset 196 is the item's raw DA client handle slot. With no client set, this throws
		// instead of calling UnsubscribeAllItems.
		if (object.ReferenceEquals(ReadRawDaClient((byte*)e + 196), null))
		{
			AfxThrowInvalidArgException();
		}
		GetRawDaClient((byte*)e + 196).UnsubscribeAllItems();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeServerDescriptorHandle(void* e)
	{
		GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static void* AllocServerDescriptorHandle(void* e)
	{
		*(int*)e = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
		return e;
	}

	[SecuritySafeCritical]
	internal unsafe static RawEasyDAClient32 GetRawDaClient(void* e)
	{
		return (RawEasyDAClient32)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[SecuritySafeCritical]
	internal unsafe static RawEasyDAClient32 ReadRawDaClient(void* e)
	{
		return (RawEasyDAClient32)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeRawDaClientHandle(void* e)
	{
		GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static void* AllocRawDaClientHandle(void* e)
	{
		*(int*)e = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
		return e;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeDaItemDescriptorHandle(void* e)
	{
		GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static void* AllocDaItemDescriptorHandle(void* e)
	{
		*(int*)e = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
		return e;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeDaGroupParametersHandle(void* e)
	{
		GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static void* AllocDaGroupParametersHandle(void* e)
	{
		*(int*)e = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
		return e;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeDaItemChangedHandle(void* e)
	{
		GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static void* AllocDaItemChangedHandle(void* e)
	{
		*(int*)e = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
		return e;
	}

	internal unsafe static int ird(CAtlModule* e)
	{
		// Returns the int stored at offset 8 of the module without further checks.
		return *(int*)((byte*)e + 8);
	}

	internal unsafe static void EmptyAtlModuleCleanup(_ATL_MODULE70* e)
	{
	}

	internal unsafe static int RegisterModuleStub(CInnerModule* e, IRegistrarBase* pRegistrar)
	{
		// Always reports 0 and does not touch the registrar.
		return 0;
	}

	internal unsafe static void irl(CInnerModule* e)
	{
		// The check passes unless e is exactly 44.
		if ((nint)e - 44 == 0)
		{
			AfxThrowInvalidArgException();
		}
		// hqs and hqt run only when the byte at offset 8 is nonzero. hqv runs in every case that
		// gets past the argument check.
		if (((byte*)e)[8] != 0)
		{
			hqs((CEasyAbstractModule*)e);
			hqt((CEasyAbstractModule*)e);
		}
		hqv((CEasyAbstractModule*)e);
	}

	internal unsafe static CEAEAbstractEngine* irm(CInnerModule* e)
	{
		if ((nint)e - 44 == 0)
		{
			AfxThrowInvalidArgException();
		}
		// Engines can be created only after gpConsumerSynProvider is set. Otherwise this throws
		// before any memory is allocated.
		if (gpConsumerSynProvider == null)
		{
			AfxThrowInvalidArgException();
		}
		// Same allocate-then-construct pattern as CreateDaItem: the memory is released only if iom
		// throws.
		CAEInnerEngine* ptr = (CAEInnerEngine*)@new(1148u);
		bool flag = false;
		CAEInnerEngine* result;
		try
		{
			if (ptr != null)
			{
				result = iom(ptr, 1);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), ptr);
			}
		}
		return (CEAEAbstractEngine*)result;
	}

	internal unsafe static CEDAAbstractEngine* irn(CInnerModule* e)
	{
		if ((nint)e - 44 == 0)
		{
			AfxThrowInvalidArgException();
		}
		if (gpConsumerSynProvider == null)
		{
			AfxThrowInvalidArgException();
		}
		// Same pattern as irm, with the same 1148-byte size, but ipk constructs a DA engine
		// instead of an AE engine.
		CDAInnerEngine* ptr = (CDAInnerEngine*)@new(1148u);
		bool flag = false;
		CDAInnerEngine* result;
		try
		{
			if (ptr != null)
			{
				result = ipk(ptr, 1);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), ptr);
			}
		}
		return (CEDAAbstractEngine*)result;
	}

	internal unsafe static void RaiseWin32Exception(uint dwExceptionCode, uint dwExceptionFlags)
	{
		RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
	}

	internal unsafe static void iru(CDAInnerPump* e)
	{
		irv((CDAInnerPump*)((byte*)e + 68));
	}

	internal unsafe static RawEasyDAClient32 irw(CDAInnerPump* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// The client is stored at offset 64 as a WeakReference. This returns null when no
		// reference is stored, and also when the referenced client has already been collected.
		if (object.ReferenceEquals(haw((byte*)e + 64), null))
		{
			return null;
		}
		return (RawEasyDAClient32)hav((byte*)e + 64).Target;
	}

	internal unsafe static void irx(CDAInnerPump* e, RawEasyDAClient32 client)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (object.ReferenceEquals(client, null))
		{
			// Storing a WeakReference means the pump does not keep the client reachable. Passing
			// null clears the slot.
			hax((byte*)e + 64, null);
		}
		else
		{
			hax((byte*)e + 64, new WeakReference(client));
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool isb(CDAInnerPump* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// The call goes ahead only when the int at offset 56 is zero. Any other value throws
		// before iry runs.
		if (*(int*)((byte*)e + 56) != 0)
		{
			AfxThrowInvalidArgException();
		}
		return iry(e);
	}

	internal unsafe static void DisposeDaPump(CDAInnerPump* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		irz(e);
	}

	internal unsafe static void RaiseDaPumpEvent(CDAInnerPump* e, CEasyEvent* Event)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// The event needs a live client. If the weak reference is empty or its client has been
		// collected, this throws instead of silently dropping the event.
		RawEasyDAClient32 obj = irw(e);
		if (object.ReferenceEquals(obj, null))
		{
			AfxThrowInvalidArgException();
		}
		obj.RaiseEvent(Event);
	}

	internal unsafe static void OnDaPumpError(CDAInnerPump* e, Exception exception)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
	}

	internal unsafe static void OnDaPumpException(CDAInnerPump* e, Exception exception)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
	}

	internal unsafe static CDAInnerItem** GetInnerItemPointerSlot(void* e)
	{
		return *(CDAInnerItem***)e;
	}

	internal unsafe static void ReleaseInnerItemSlot(void* e)
	{
		// Passes the slot's int value to lbj and then zeroes the slot. The other Release functions
		// below do the same.
		lbj(*(int*)e);
		*(int*)e = 0;
	}

	internal unsafe static void ReleaseInnerItemSlotHandle(void* e)
	{
		lbj(*(int*)e);
		*(int*)e = 0;
	}

	[SecuritySafeCritical]
	internal unsafe static ServerDescriptor GetServerDescriptor(void* e)
	{
		// Like the other typed getters, this reads the slot's handle and casts its target. The
		// setters that follow reuse the existing handle, so the matching Alloc function must have
		// run first.
		return (ServerDescriptor)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetServerDescriptor(void* e, ServerDescriptor t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetRawDaClient(void* e, RawEasyDAClient32 t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	[SecuritySafeCritical]
	internal unsafe static DAItemDescriptor GetDaItemDescriptor(void* e)
	{
		return (DAItemDescriptor)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetDaItemDescriptor(void* e, DAItemDescriptor t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	[SecuritySafeCritical]
	internal unsafe static DAGroupParameters GetDaGroupParameters(void* e)
	{
		return (DAGroupParameters)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetDaGroupParameters(void* e, DAGroupParameters t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	[SecuritySafeCritical]
	internal unsafe static EasyDAItemChangedEventHandler GetDaItemChangedHandler(void* e)
	{
		return (EasyDAItemChangedEventHandler)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetDaItemChangedHandler(void* e, EasyDAItemChangedEventHandler t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	[SecuritySafeCritical]
	internal unsafe static EasyDAItemSubscriptionArguments GetDaSubscriptionArguments(void* e)
	{
		return (EasyDAItemSubscriptionArguments)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[SecuritySafeCritical]
	internal unsafe static EasyDAItemSubscriptionArguments ReadDaSubscriptionArguments(void* e)
	{
		return (EasyDAItemSubscriptionArguments)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetDaSubscriptionArguments(void* e, EasyDAItemSubscriptionArguments t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}

	internal unsafe static void ReleaseInnerHandleSlotJ(void* e)
	{
		lbj(*(int*)e);
		*(int*)e = 0;
	}

	internal unsafe static void ReleaseInnerHandleSlotK(void* e)
	{
		lbj(*(int*)e);
		*(int*)e = 0;
	}

	internal unsafe static void ReleaseComVariantSlot(void* e)
	{
		// The slot holds a pointer to a CComVariant rather than a handle. ius with 3u runs only
		// when the pointer is non-null, and the slot is zeroed in both cases.
		CComVariant* ptr = *(CComVariant**)e;
		if (ptr != null)
		{
			ius(ptr, 3u);
		}
		*(int*)e = 0;
	}

	internal unsafe static void iut(CArchive* ar, COCKPropertyElement** pElements, int nCount)
	{
		// A null array is accepted only when nCount is 0. A count of 0 returns before either
		// branch touches the archive.
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		// Bit 0 of the int at offset 24 of the archive selects the direction. When it is clear,
		// the elements are passed to lce. When it is set, they are filled by lcd.
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint num = (uint)nCount;
			if ((uint)nCount <= 0)
			{
				return;
			}
			do
			{
				// Each chunk holds at most 536870911 elements, so its byte count (4 bytes per
				// pointer) is at most 2147483644 and fits in a 32-bit value. For nCount = 10, one
				// pass moves 40 bytes and the loop ends.
				int num2 = ((num < 536870911u) ? ((int)num) : 536870911);
				uint num3 = (uint)num2;
				lce(ar, pElements, num3 * 4);
				num -= num3;
				// The array pointer moves forward by the bytes just processed, using 32-bit
				// pointer arithmetic.
				pElements = (COCKPropertyElement**)((int)(num3 * 4) + (int)pElements);
			}
			while (num > 0);
			return;
		}
		uint num4 = (uint)nCount;
		if ((uint)nCount <= 0)
		{
			return;
		}
		do
		{
			int num5 = ((num4 < 536870911u) ? ((int)num4) : 536870911);
			uint num6 = (uint)num5;
			uint num7 = num6 * 4;
			// The byte count that lcd returns must equal the chunk's byte count. A shorter result
			// raises an archive exception, and the rest of the array is left untouched.
			if (lcd(ar, pElements, num7) != num7)
			{
				AfxThrowArchiveException(3, null);
				return;
			}
			num4 -= num6;
			pElements = (COCKPropertyElement**)((int)(num6 * 4) + (int)pElements);
		}
		while (num4 > 0);
	}

	/// <summary>
	/// Same chunked copy as iut, applied to an array of CDAInnerItem pointers.
	/// </summary>
	internal unsafe static void iuu(CArchive* ar, CDAInnerItem** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint num = (uint)nCount;
			if ((uint)nCount <= 0)
			{
				return;
			}
			do
			{
				int num2 = ((num < 536870911u) ? ((int)num) : 536870911);
				uint num3 = (uint)num2;
				lce(ar, pElements, num3 * 4);
				num -= num3;
				pElements = (CDAInnerItem**)((int)(num3 * 4) + (int)pElements);
			}
			while (num > 0);
			return;
		}
		uint num4 = (uint)nCount;
		if ((uint)nCount <= 0)
		{
			return;
		}
		do
		{
			int num5 = ((num4 < 536870911u) ? ((int)num4) : 536870911);
			uint num6 = (uint)num5;
			uint num7 = num6 * 4;
			if (lcd(ar, pElements, num7) != num7)
			{
				AfxThrowArchiveException(3, null);
				return;
			}
			num4 -= num6;
			pElements = (CDAInnerItem**)((int)(num6 * 4) + (int)pElements);
		}
		while (num4 > 0);
	}

	internal unsafe static void EmptyExceptionCleanup(CException* e)
	{
	}

	internal unsafe static void DisposeEventAttributeIdList(COPCEAIDList* e)
	{
		// The event attribute ID list is disposed through the attribute-list routine iwl, applied
		// to the same pointer.
		iwl((CMPACAttributeList*)e);
	}

	[SecuritySafeCritical]
	internal unsafe static EasyAENotificationEventHandler GetAeNotificationHandler(void* e)
	{
		// Reads the AE notification handler from its handle slot. SetAeNotificationHandler below
		// replaces the target without allocating a new handle.
		return (EasyAENotificationEventHandler)GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void* SetAeNotificationHandler(void* e, EasyAENotificationEventHandler t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
		handle.Target = t;
		return e;
	}
}
