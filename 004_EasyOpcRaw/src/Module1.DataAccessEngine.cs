/*
 * Helpers that work on native-layout engine objects through raw pointers, reading and writing
 * fields at fixed byte offsets, so each offset must match the layout these objects are built with.
 * Field accessors read and write 32-bit or one-byte slots. Reset methods write default values into
 * slots that lie before the pointer they are given, and ijf copies slot by slot. Many methods take
 * an interior pointer, check the enclosing address found by subtracting a fixed offset, throw the
 * invalid-argument exception when it is null, and then forward to other helpers. Factory methods
 * allocate raw memory, run a constructor, and hand the memory to an unwind routine if that
 * constructor throws, while the last group keeps property-change handlers in step with parameter
 * objects reached through a GC handle field.
 */
using System;
using System.Diagnostics;
using System.Security;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
	/// <summary>
	/// Frees the GCHandle whose value is stored as a 32-bit integer at e, then zeroes that slot,
	/// undoing icq; a zero slot makes the conversion to GCHandle throw.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void icp(mu* e)
	{
		IntPtr p;
		GCHandle s;
		
		p = new IntPtr(*(Int32*)e);
		s = (GCHandle)p;
		s.Free();
		*(Int32*)e = 0;
	}
	/// <summary>
	/// Allocates a GCHandle with no target and stores its value as a 32-bit integer at e, returning
	/// e so the call can be chained; icp frees it later.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static mu* icq(mu* e)
	{
		IntPtr p;
		
		p = (IntPtr)(GCHandle.Alloc(null));
		*(Int32*)e = (Int32)(p.ToPointer());
		return e;
	}
	/// <summary>
	/// Returns the unsigned 32-bit field at byte offset 8 of the timeouts block, and ict writes it;
	/// each later getter/setter pair through ido/idp does the same for the next 4-byte slot,
	/// covering offsets 12 to 52.
	/// </summary>
	internal static uint ics(CEDAModeTimeouts* e)
	{
		// The slot is read as Int32 and cast to uint, so a stored bit pattern of -1 comes back as
		// 4294967295; the setters cast the other way and keep the bits.
		return (uint)(*(Int32*)((IntPtr)e+8));
	}
	internal static void ict(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+8) = (Int32)Value;
	}
	internal static uint icu(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+12));
	}
	internal static void icv(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+12) = (Int32)Value;
	}
	internal static uint icw(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+16));
	}
	internal static void icx(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+16) = (Int32)Value;
	}
	internal static uint icy(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+20));
	}
	internal static void icz(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+20) = (Int32)Value;
	}
	internal static uint ida(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+24));
	}
	internal static void idb(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+24) = (Int32)Value;
	}
	internal static uint idc(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+28));
	}
	internal static void idd(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+28) = (Int32)Value;
	}
	internal static uint ide(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+32));
	}
	internal static void idf(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+32) = (Int32)Value;
	}
	internal static uint idg(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+36));
	}
	internal static void idh(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+36) = (Int32)Value;
	}
	internal static uint idi(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+40));
	}
	internal static void idj(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+40) = (Int32)Value;
	}
	internal static uint idk(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+44));
	}
	internal static void idl(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+44) = (Int32)Value;
	}
	internal static uint idm(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+48));
	}
	internal static void idn(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+48) = (Int32)Value;
	}
	internal static uint ido(CEDAModeTimeouts* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+52));
	}
	internal static void idp(CEDAModeTimeouts* e, uint Value)
	{
		*(Int32*)((IntPtr)e+52) = (Int32)Value;
	}
	/// <summary>
	/// Reads the byte at offset 8 as a flag, where any nonzero byte is true; idr writes it, and
	/// ids/idt use the byte at offset 9 in the same way.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool idq(COCKModeParameters* e)
	{
		return *(Byte*)((IntPtr)e+8) != 0;
	}
	internal static void idr(COCKModeParameters* e, [MarshalAs(UnmanagedType.U1)] bool Value)
	{
		*(Boolean*)((IntPtr)e+8) = Value;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ids(COCKModeParameters* e)
	{
		return *(Byte*)((IntPtr)e+9) != 0;
	}
	internal static void idt(COCKModeParameters* e, [MarshalAs(UnmanagedType.U1)] bool Value)
	{
		*(Boolean*)((IntPtr)e+9) = Value;
	}
	/// <summary>
	/// The 32-bit slot at offset 12 is cast to the data-source enum without a range check, so a
	/// stored number outside its named members comes back as an unnamed enum value.
	/// </summary>
	internal static tagOPCDATASOURCE idu(COCKModeParameters* e)
	{
		return (tagOPCDATASOURCE)(*(Int32*)((IntPtr)e+12));
	}
	internal static void idv(COCKModeParameters* e, tagOPCDATASOURCE Value)
	{
		*(Int32*)((IntPtr)e+12) = (Int32)Value;
	}
	/// <summary>
	/// idw/idx handle the signed slot at offset 16, and idy/idz and iea/ieb handle the unsigned
	/// slots at 20 and 24.
	/// </summary>
	internal static int idw(COCKModeParameters* e)
	{
		return *(Int32*)((IntPtr)e+16);
	}
	internal static void idx(COCKModeParameters* e, int Value)
	{
		*(Int32*)((IntPtr)e+16) = Value;
	}
	internal static uint idy(COCKModeParameters* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+20));
	}
	internal static void idz(COCKModeParameters* e, uint Value)
	{
		*(Int32*)((IntPtr)e+20) = (Int32)Value;
	}
	internal static uint iea(COCKModeParameters* e)
	{
		return (uint)(*(Int32*)((IntPtr)e+24));
	}
	internal static void ieb(COCKModeParameters* e, uint Value)
	{
		*(Int32*)((IntPtr)e+24) = (Int32)Value;
	}
	internal static void ief(COCKMode* e)
	{
		return;
	}
	internal static void ieg(CEDAModeParameters* e)
	{
		return;
	}
	internal static void iei(COCKModeParameters* e)
	{
		return;
	}
	internal static void iej(CEDAModeSettings* e)
	{
		return;
	}
	internal static void iek(CEDAModeTimeouts* e)
	{
		return;
	}
	/// <summary>
	/// e points 124 bytes into an enclosing object, and the check throws when that enclosing
	/// address is null; kva then runs on the parameters block 88 bytes before e, and ijo runs on e.
	/// </summary>
	internal static void iel(CEDAAbstractMode* e)
	{
		if ((IntPtr)e-124 == IntPtr.Zero)
		{
			AfxThrowInvalidArgException();
		}
		kva((COCKModeParameters*)((IntPtr)e-88));
		ijo((CEDAModeParameters*)e);
		return;
	}
	/// <summary>
	/// ieq, ier and ies add only a null check before forwarding to the shared algorithm-base
	/// helpers iks, ikt and iku; iff, ifg and ifh repeat this for the properties algorithm.
	/// </summary>
	internal static uint ieq(CEDABrowseAccessPathsAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return iks((CEDAServerAlgorithmBase*)e);
	}
	internal static void ier(CEDABrowseAccessPathsAlgorithm* e, CAbstractSynObject** pObjects, uint ObjectCount)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ikt((CEDAServerAlgorithmBase*)e, pObjects, ObjectCount);
		return;
	}
	internal static uint ies(CEDABrowseAccessPathsAlgorithm* e, long LongTickCount)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return iku((CEDAServerAlgorithmBase*)e, LongTickCount);
	}
	/// <summary>
	/// Runs the base helper iky and then passes null to hng for the field at offset 132; ihx, ijz
	/// and ink keep the same order with offsets 172, 204 and 204.
	/// </summary>
	internal static void iew(CEDABrowseNodesAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		iky((CEDAServerAlgorithmBase*)e);
		hng((hn*)((IntPtr)e+132), null);
		return;
	}
	internal static uint iex(CEDABrowseNodesAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// State 2 at offset 52 returns 1 directly, and other states go to iks, so states 0, 1 and
		// 2 map to 0, 2 and 1, and any other state throws.
		if (*(Int32*)((IntPtr)e+52) != 2)
		{
			return iks((CEDAServerAlgorithmBase*)e);
		}
		else
		{
			return 1;
		}
	}
	internal static void ifc(COCKMode* e)
	{
		return;
	}
	internal static uint iff(CEDABrowsePropertiesAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return iks((CEDAServerAlgorithmBase*)e);
	}
	internal static void ifg(CEDABrowsePropertiesAlgorithm* e, CAbstractSynObject** pObjects, uint ObjectCount)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ikt((CEDAServerAlgorithmBase*)e, pObjects, ObjectCount);
		return;
	}
	internal static uint ifh(CEDABrowsePropertiesAlgorithm* e, long LongTickCount)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return iku((CEDAServerAlgorithmBase*)e, LongTickCount);
	}
	/// <summary>
	/// e sits 1304 bytes into the client object; after that null check, jgy runs on the part 32
	/// bytes before e and ind on the topic parameters 8 bytes before e.
	/// </summary>
	internal static void ifm(CEDAClient* e)
	{
		if ((IntPtr)e-1304 == IntPtr.Zero)
		{
			AfxThrowInvalidArgException();
		}
		jgy((COCKClient*)((IntPtr)e-32));
		ind((CEDATopicParameters*)((IntPtr)e-8));
		return;
	}
	internal static void ifn(CEDAClient* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// ifo runs on the client before gmp runs on its abstract-client base.
		ifo(e);
		gmp((CAbstractClient*)e);
		return;
	}
	internal static COCKTopic* ifp(CEDAClient* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		CEDATopic* p;
		// Allocates 0x2ac bytes for a topic; if ila throws, ar stays false and the finally block
		// passes the memory and fqa to the unwind routine, so a failed construction does not leak
		// it, while a null allocation yields null.
		CEDATopic* s = (CEDATopic*)@new(0x2ac);
		bool ar = false;
		try
		{
			if (s != null)
			{
				p = ila(s, 1);
				ar = true;
			}
			else
			{
				p = null;
				ar = true;
			}
		}
		finally
		{
			if (!ar)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)s);
			}
		}
		IntPtr t;
		// The caller gets a pointer 32 bytes into the topic, and ifq subtracts the same 32 to
		// recover the full object; the null branch keeps a null result null instead of turning it
		// into address 32.
		if (p != null)
		{
			t = (IntPtr)p+32;
		}
		else
		{
			t = IntPtr.Zero;
		}
		return (COCKTopic*)(void*)t;
	}
	internal static void ifq(CEDAClient* e, COCKTopic* pTopic)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pTopic == null)
		{
			AfxThrowInvalidArgException();
		}
		// Undoes ifp's +32 adjustment, so pTopic must come from a topic laid out that way.
		CEDATopic* p = (CEDATopic*)((IntPtr)pTopic-32);
		if (p == null)
		{
			AfxThrowInvalidArgException();
		}
		// jjw runs first on the client's base part and imd then runs ilm and ill on the topic;
		// after that, the byte at 0x120 is set to 1 and the client address goes into the 32-bit
		// slot at 0x20c, where imb later reads it.
		jjw((COCKClient*)e, pTopic);
		imd(p);
		*(SByte*)((IntPtr)pTopic+0x120) = 1;
		*(Int32*)((IntPtr)p+0x20c) = (Int32)e;
		CEDAClient* s = (CEDAClient*)((IntPtr)e+0x504);
		// ine, as shown, only null-checks its first argument and returns it, so no parameter
		// values change here.
		ine((CEDATopicParameters*)((IntPtr)p+0x208), (CEDATopicParameters*)s);
		return;
	}
	internal static int ifr(CEDAClient* e, global::_GUID* rclsid, uint dwClsCtx, global::_COSERVERINFO* pServerInfo, IUnknown** ppUnknown)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Forwards to jhn on the client's base part and returns jhn's int result unchanged.
		return jhn((COCKClient*)e, rclsid, dwClsCtx, pServerInfo, ppUnknown);
	}
	internal static void igl(CEDAClientTimeouts* e)
	{
		return;
	}
	internal static void igm(CEDAClientTimeouts* e)
	{
		return;
	}
	/// <summary>
	/// e is 40 bytes into its owner; after that owner is null-checked, the seven consecutive 32-bit
	/// slots from e-36 to e-12 are each set to 90000.
	/// </summary>
	internal static void ign(CEDAClientTimeouts* e)
	{
		if ((IntPtr)e-40 == IntPtr.Zero)
		{
			AfxThrowInvalidArgException();
		}
		*(Int32*)((IntPtr)e-36) = 90000;
		*(Int32*)((IntPtr)e-32) = 90000;
		*(Int32*)((IntPtr)e-28) = 90000;
		*(Int32*)((IntPtr)e-24) = 90000;
		*(Int32*)((IntPtr)e-20) = 90000;
		*(Int32*)((IntPtr)e-16) = 90000;
		*(Int32*)((IntPtr)e-12) = 90000;
		return;
	}
	internal static void igr(COCKClientParameters* e)
	{
		return;
	}
	internal static void igs(COCKLinkParameters* e)
	{
		return;
	}
	internal static void igt(COCKTopicParameters* e)
	{
		return;
	}
	/// <summary>
	/// Each call works at a fixed offset from e; the two fuf calls subtract a second time, so they
	/// land on e+0x1d8 (0x1ec-20) and e+0x1c0 (0x1cc-12).
	/// </summary>
	internal static void igu(CEDAConsumer* e)
	{
		hyb((CEDAConsumer*)((IntPtr)e+384));
		CClientParameters* p;
		COCKMachineParameters* s = (COCKMachineParameters*)((IntPtr)e+0x1ec);
		fuf((CComInstantiationParameters*)((IntPtr)s-20));
		p = (CClientParameters*)((IntPtr)e+0x1cc);
		fuf((CComInstantiationParameters*)((IntPtr)p-12));
		fyc((CInitializable*)((IntPtr)e+404));
		return;
	}
	internal static CMachine* igw(CEDAConsumer* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Uses the same allocate-construct-or-unwind pattern as ifp, with 0x16c bytes and hvs; the
		// result is returned without a pointer adjustment, and it is null when allocation fails.
		CEasyMachine* p = (CEasyMachine*)@new(0x16c);
		bool t = false;
		CEasyMachine* s;
		try
		{
			if (p != null)
			{
				s = hvs(p, 1);
				t = true;
			}
			else
			{
				s = null;
				t = true;
			}
		}
		finally
		{
			if (!t)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)p);
			}
		}
		return (CMachine*)(void*)s;
	}
	internal static void iha(CEDAConsumer* e, CAbstractClient* pClient)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (pClient == null)
		{
			AfxThrowInvalidArgException();
		}
		// Both pointers must be non-null; jxl hands the client to the base consumer, then ine gets
		// the client's block at +0x504 and the consumer's block at +0x17c.
		jxl((COCKConsumer*)e, pClient);
		CEDAConsumer* p = (CEDAConsumer*)((IntPtr)e+0x17c);
		ine((CEDATopicParameters*)((IntPtr)pClient+0x504), (CEDATopicParameters*)p);
		return;
	}
	/// <summary>
	/// The owner starts 408 bytes before e; jxj runs on e-4 and ind on e-16.
	/// </summary>
	internal static void ihb(CEDAConsumer* e)
	{
		if ((IntPtr)e-408 == IntPtr.Zero)
		{
			AfxThrowInvalidArgException();
		}
		jxj((COCKConsumer*)((IntPtr)e-4));
		ind((CEDATopicParameters*)((IntPtr)e-16));
		return;
	}
	/// <summary>
	/// The calls run in this order at fixed offsets from e; the last two subtract again, so fuf
	/// lands on e+0x564 and lcc on e+0x544.
	/// </summary>
	internal static void ihi(ATL.nr* e)
	{
		ihf((ATL.nr*)((IntPtr)e+0x510));
		fxb((CLockable*)((IntPtr)e+0x5e4));
		gun((CMachineClient*)((IntPtr)e+0x588));
		CNamed* p;
		CClientParameters* s = (CClientParameters*)((IntPtr)e+0x570);
		fuf((CComInstantiationParameters*)((IntPtr)s-12));
		p = (CNamed*)((IntPtr)e+0x548);
		lcc((ATL.an*)((IntPtr)p-4));
		return;
	}
	internal static void ihp(CEDAEngineParameters* e)
	{
		return;
	}
	/// <summary>
	/// Writes 5000 to the slot 16 bytes before e and 1000 to the slot 12 bytes before e, because
	/// the pointer given sits after those fields.
	/// </summary>
	internal static void ihq(CEDAEngineParameters* e)
	{
		*(Int32*)((IntPtr)e-16) = 5000;
		*(Int32*)((IntPtr)e-12) = 1000;
		return;
	}
	internal static void ihw(CEDAGetItemPropertyValueAlgorithm* e)
	{
		ihv((CEDAGetItemPropertyValueAlgorithm*)((IntPtr)e+184));
		return;
	}
	internal static void ihx(CEDAGetItemPropertyValueAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		iky((CEDAServerAlgorithmBase*)e);
		hng((hn*)((IntPtr)e+172), null);
		return;
	}
	internal static uint ihy(CEDAGetItemPropertyValueAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(Int32*)((IntPtr)e+52) != 2)
		{
			return iks((CEDAServerAlgorithmBase*)e);
		}
		else
		{
			return 1;
		}
	}
	/// <summary>
	/// State 2 returns 2 here, and other states go to iks, giving 0→0, 1→2, 2→2, with a throw for
	/// anything else.
	/// </summary>
	internal static uint iio(CEDAItemAlgorithmBase* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(Int32*)((IntPtr)e+52) != 2)
		{
			return iks((CEDAServerAlgorithmBase*)e);
		}
		else
		{
			return 2;
		}
	}
	/// <summary>
	/// e is 156 bytes into the mode; iel runs on the abstract-mode part at e-32 before ign writes
	/// its 90000 defaults at e.
	/// </summary>
	internal static void iiz(CEDAMode* e)
	{
		if ((IntPtr)e-156 == IntPtr.Zero)
		{
			AfxThrowInvalidArgException();
		}
		iel((CEDAAbstractMode*)((IntPtr)e-32));
		ign((CEDAClientTimeouts*)e);
		return;
	}
	internal static void ijd(CEDAModeSettings* e)
	{
		return;
	}
	/// <summary>
	/// Writes defaults into fields that lie before e: both flag bytes become 0, and the 32-bit
	/// slots from e-32 to e-12 become 5000, 100, 10000, 30000, 30000 and 3.
	/// </summary>
	internal static void ije(CEDAModeSettings* e)
	{
		*(SByte*)((IntPtr)e-36) = 0;
		*(SByte*)((IntPtr)e-35) = 0;
		*(Int32*)((IntPtr)e-12) = 3;
		*(Int32*)((IntPtr)e-20) = 30000;
		*(Int32*)((IntPtr)e-16) = 30000;
		*(Int32*)((IntPtr)e-24) = 10000;
		*(Int32*)((IntPtr)e-32) = 5000;
		*(Int32*)((IntPtr)e-28) = 100;
		return;
	}
	/// <summary>
	/// Copies the flag bytes at offsets 4 and 5 and the six 32-bit slots from 8 to 28 from rhs into
	/// e, then returns e; rhs is read without a check, so it must point to a valid settings block.
	/// </summary>
	internal static CEDAModeSettings* ijf(CEDAModeSettings* e, CEDAModeSettings* rhs)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		*(Byte*)((IntPtr)e+4) = *(Byte*)((IntPtr)rhs+4);
		*(Byte*)((IntPtr)e+5) = *(Byte*)((IntPtr)rhs+5);
		*(Int32*)((IntPtr)e+28) = *(Int32*)((IntPtr)rhs+28);
		*(Int32*)((IntPtr)e+20) = *(Int32*)((IntPtr)rhs+20);
		*(Int32*)((IntPtr)e+24) = *(Int32*)((IntPtr)rhs+24);
		*(Int32*)((IntPtr)e+16) = *(Int32*)((IntPtr)rhs+16);
		*(Int32*)((IntPtr)e+8) = *(Int32*)((IntPtr)rhs+8);
		*(Int32*)((IntPtr)e+12) = *(Int32*)((IntPtr)rhs+12);
		return e;
	}
	internal static void iji(CEDAModeTimeouts* e)
	{
		return;
	}
	internal static void ijn(CEDAModeParameters* e)
	{
		return;
	}
	internal static void ijo(CEDAModeParameters* e)
	{
		// ije runs on e itself and ijj on the block 32 bytes before e.
		ije((CEDAModeSettings*)e);
		ijj((CEDAModeTimeouts*)((IntPtr)e-32));
		return;
	}
	/// <summary>
	/// The settings part lies 56 bytes into the parameters block and the timeouts part at its
	/// start; ijf and ijk copy each part, and e is returned for chaining.
	/// </summary>
	internal static CEDAModeParameters* ijp(CEDAModeParameters* e, CEDAModeParameters* rhs)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ijf((CEDAModeSettings*)((IntPtr)e+56), (CEDAModeSettings*)((IntPtr)rhs+56));
		ijk((CEDAModeTimeouts*)e, (CEDAModeTimeouts*)rhs);
		return e;
	}
	internal static void ijy(CEDAReadItemAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ikx((CEDAServerAlgorithmBase*)e);
		return;
	}
	internal static void ijz(CEDAReadItemAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		iky((CEDAServerAlgorithmBase*)e);
		hng((hn*)((IntPtr)e+204), null);
		return;
	}
	internal static uint ika(CEDAReadItemAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(Int32*)((IntPtr)e+52) != 3)
		{
			return iio((CEDAItemAlgorithmBase*)e);
		}
		else
		{
			return 1;
		}
	}
	internal static void ikl(CEDAServerAlgorithmBase* e)
	{
		ikm((CEDAServerAlgorithmBase*)((IntPtr)e+96));
		return;
	}
	/// <summary>
	/// Copies the slot at offset 60 into offset 40, which ikr later requires to be nonzero.
	/// </summary>
	internal static void ikn(CEDAServerAlgorithmBase* e, CEDAAbstractEngine* pOldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		*(Int32*)((IntPtr)e+40) = *(Int32*)((IntPtr)e+60);
		return;
	}
	/// <summary>
	/// Requires nonzero slots at 40 and 80; when the object at 56 is set, gxy gets this algorithm
	/// first, then hyq gets the values at 60 and 80, and clearing 80 makes a second call throw
	/// until that slot is set again.
	/// </summary>
	internal static void ikr(CEDAServerAlgorithmBase* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(Int32*)((IntPtr)e+40) == 0)
		{
			AfxThrowInvalidArgException();
		}
		if (*(Int32*)((IntPtr)e+80) == 0)
		{
			AfxThrowInvalidArgException();
		}
		if (*(Int32*)((IntPtr)e+56) != 0)
		{
			gxy(*(Int32*)((IntPtr)e+56), e);
		}
		hyq(*(Int32*)((IntPtr)e+60), *(Int32*)((IntPtr)e+80));
		*(Int32*)((IntPtr)e+80) = 0;
		return;
	}
	/// <summary>
	/// Maps the state at offset 52: 0 gives 0, 1 gives 2, and any other value throws before the
	/// final return.
	/// </summary>
	internal static uint iks(CEDAServerAlgorithmBase* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		Int32 p = *(Int32*)((IntPtr)e+52);
		switch (p)
		{
			case (Int32)0:
			return 0;
			
			case (Int32)1:
			break;
			
			default:
			AfxThrowInvalidArgException();
			break;
		}
		return 2;
	}
	/// <summary>
	/// ggl runs before gxv here, while iky calls gxx before ggm, the mirror order.
	/// </summary>
	internal static void ikx(CEDAServerAlgorithmBase* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		ggl((CSynchronizedAlgorithm*)e);
		if (*(Int32*)((IntPtr)e+56) != 0)
		{
			gxv(*(Int32*)((IntPtr)e+56), (CSynchronizedAlgorithm*)e);
		}
		return;
	}
	internal static void iky(CEDAServerAlgorithmBase* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(Int32*)((IntPtr)e+56) != 0)
		{
			gxx(*(Int32*)((IntPtr)e+56), (CSynchronizedAlgorithm*)e);
		}
		ggm((CSynchronizedAlgorithm*)e);
		return;
	}
	/// <summary>
	/// ile runs on e+608, then fxb runs on the lockable part at e+0x274.
	/// </summary>
	internal static void ild(CEDATopic* e)
	{
		ile((CEDATopic*)((IntPtr)e+608));
		fxb((CLockable*)((IntPtr)e+0x274));
		return;
	}
	internal static void ilf(CEDATopic* e)
	{
		// The owner begins 640 bytes before e; kyt runs on e-488 and ind on e-108.
		if ((IntPtr)e-640 == IntPtr.Zero)
		{
			AfxThrowInvalidArgException();
		}
		kyt((COCKTopicParameters*)((IntPtr)e-488));
		ind((CEDATopicParameters*)((IntPtr)e-108));
		return;
	}
	internal static void ilj(CEDATopic* e, uint OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// A zero value is rejected before ill runs.
		if (OldValue == 0)
		{
			AfxThrowInvalidArgException();
		}
		ill(e);
		return;
	}
	internal static void ilk(CEDATopic* e, float OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// The value must lie in 0..100 inclusive, so 100 passes and 100.5 throws; NaN fails both
		// comparisons and also throws.
		if (!(0 <= (double)OldValue && (double)OldValue <= 100))
		{
			AfxThrowInvalidArgException();
		}
		ilm(e);
		return;
	}
	internal static void ilz(CEDATopic* e, uint OldValue)
	{
		// The owner lies 652 bytes before e; kyh gets the topic part at e-112 together with
		// OldValue.
		if ((IntPtr)e-652 == IntPtr.Zero)
		{
			AfxThrowInvalidArgException();
		}
		kyh((COCKTopic*)((IntPtr)e-112), OldValue);
		return;
	}
	internal static void imb(CEDATopic* e, [MarshalAs(UnmanagedType.U1)] bool OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		CEDATopic* p;
		// The byte at 0x220 picks the route: when it is set, the client that ifq stored at 0x20c
		// must be nonzero and goes to jhy, otherwise the value at 0x15c must be nonzero and goes
		// to jhz; both calls get the topic part 32 bytes into e.
		if (*(Byte*)((IntPtr)e+0x220) != 0)
		{
			if (*(Int32*)((IntPtr)e+0x20c) == 0)
			{
				AfxThrowInvalidArgException();
			}
			CEDATopic* s = (CEDATopic*)((IntPtr)e+32);
			jhy(*(Int32*)((IntPtr)e+0x20c), (COCKTopic*)s);
		}
		else
		{
			if (*(Int32*)((IntPtr)e+0x15c) == 0)
			{
				AfxThrowInvalidArgException();
			}
			p = (CEDATopic*)((IntPtr)e+32);
			jhz(*(Int32*)((IntPtr)e+0x15c), (COCKTopic*)p);
		}
		return;
	}
	internal static void imd(CEDATopic* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// ilm runs before ill, the same order ifq relies on.
		ilm(e);
		ill(e);
		return;
	}
	internal static void inc(CEDATopicParameters* e)
	{
		return;
	}
	internal static void ind(CEDATopicParameters* e)
	{
		return;
	}
	internal static CEDATopicParameters* ine(CEDATopicParameters* e, CEDATopicParameters* rhs)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return e;
	}
	internal static void ink(CEDAWriteItemAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		iky((CEDAServerAlgorithmBase*)e);
		hng((hn*)((IntPtr)e+204), null);
		return;
	}
	internal static uint inl(CEDAWriteItemAlgorithm* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		if (*(Int32*)((IntPtr)e+52) != 3)
		{
			return iio((CEDAItemAlgorithmBase*)e);
		}
		else
		{
			return 1;
		}
	}
	internal static void iob(CResultHolder* e)
	{
		// hgt runs on the block at e+136.
		hgt((CResultHolder*)((IntPtr)e+136));
		return;
	}
	internal static void iod(CResultHolder* e, int OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Only a negative 32-bit value at offset 20 triggers the hhm and inu calls with null and
		// the jes call, on the fields at 68, 72 and 88.
		if (*(Int32*)((IntPtr)e+20) < 0)
		{
			hhm((kv*)((IntPtr)e+68), null);
			inu((CComVariantPlus*)((IntPtr)e+72), null);
			jes((CVTQ*)((IntPtr)e+88));
		}
		return;
	}
	internal static void ioe(ky* e, int OldValue)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return;
	}
	internal static CComError* iof(ky* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Returns the address 8 bytes into e, so the result refers to the same memory as e and is
		// not a copy.
		CComError* p = (CComError*)((IntPtr)e+8);
		return p;
	}
	internal static void ioi(ky* e)
	{
		hgu((ky*)((IntPtr)e+0x3c));
		return;
	}
	internal static void iol(BriviNex.EasyOpcRaw.CInnerModule* e)
	{
		irk(e);
		return;
	}
	/// <summary>
	/// The handle field at 0x32c holds the static data object; the cast throws InvalidCastException
	/// if it holds another type, and a null target makes the property read throw
	/// NullReferenceException.
	/// </summary>
	internal static object iop(BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return ((BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData)GetHandleTarget((ld*)((IntPtr)e+0x32c))).AdaptableParameters;
	}
	internal static object ioq(BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		return ((BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData)GetHandleTarget((ld*)((IntPtr)e+0x32c))).SharedParameters;
	}
	/// <summary>
	/// Moves the property-change subscription when the adaptable parameters are replaced: the
	/// handler is removed from the old instance, the new one is stored, and the handler is added to
	/// it; passing the current instance changes nothing, so it is not subscribed twice.
	/// </summary>
	internal static void ior(BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerEngine* e, object value)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		BriviNex.EasyOpc.AlarmsAndEvents.Engine.EasyAEAdaptableParameters p;
		BriviNex.EasyOpc.AlarmsAndEvents.Engine.EasyAEAdaptableParameters s = ((BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData)GetHandleTarget((ld*)((IntPtr)e+0x32c))).AdaptableParameters;
		if (!Object.ReferenceEquals(value, s))
		{
			// The removal matches only if the updater at 0x328 is the same object used when
			// subscribing, because delegate equality compares target and method.
			s.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(GetAeEnginePropertyUpdater((og*)((IntPtr)e+0x328)).AdaptableParametersOnPropertyChanged);
			p = (BriviNex.EasyOpc.AlarmsAndEvents.Engine.EasyAEAdaptableParameters)value;
			((BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData)GetHandleTarget((ld*)((IntPtr)e+0x32c))).AdaptableParameters = p;
			p.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(GetAeEnginePropertyUpdater((og*)((IntPtr)e+0x328)).AdaptableParametersOnPropertyChanged);
		}
		return;
	}
	internal static void ios(BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerEngine* e, object value)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		BriviNex.EasyOpc.AlarmsAndEvents.Engine.EasyAESharedParameters p;
		BriviNex.EasyOpc.AlarmsAndEvents.Engine.EasyAESharedParameters s = ((BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData)GetHandleTarget((ld*)((IntPtr)e+0x32c))).SharedParameters;
		if (!Object.ReferenceEquals(value, s))
		{
			((BriviNex.BaseLib.ComponentParameters)s).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(GetAeEnginePropertyUpdater((og*)((IntPtr)e+0x328)).SharedParametersOnPropertyChanged);
			p = (BriviNex.EasyOpc.AlarmsAndEvents.Engine.EasyAESharedParameters)value;
			((BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData)GetHandleTarget((ld*)((IntPtr)e+0x32c))).SharedParameters = p;
			// iot gets the new shared parameters after they are stored and before this engine's
			// handler is attached, so changes raised during iot do not reach that handler.
			iot(e, p);
			((BriviNex.BaseLib.ComponentParameters)p).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(GetAeEnginePropertyUpdater((og*)((IntPtr)e+0x328)).SharedParametersOnPropertyChanged);
		}
		return;
	}
	/// <summary>
	/// Detaches both handlers from the current static data if there is one, then binds the handle
	/// to the value from static storage and attaches both handlers to it; if storage returns the
	/// same object, detaching first keeps a single subscription.
	/// </summary>
	internal static void iou(BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData s = (BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData)GetHandleTarget((ld*)((IntPtr)e+0x32c));
		if (!Object.ReferenceEquals(s, null))
		{
			s.AdaptableParameters.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(GetAeEnginePropertyUpdater((og*)((IntPtr)e+0x328)).AdaptableParametersOnPropertyChanged);
			((BriviNex.BaseLib.ComponentParameters)s.SharedParameters).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(GetAeEnginePropertyUpdater((og*)((IntPtr)e+0x328)).SharedParametersOnPropertyChanged);
		}
		BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData r = BriviNex.BaseLib.Execution.StaticStorage.Value<BriviNex.EasyOpcRaw.AlarmsAndEvents.Internal.RawEasyAEClientStaticData>();
		SetHandleTarget((ld*)((IntPtr)e+0x32c), r);
		r.AdaptableParameters.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(GetAeEnginePropertyUpdater((og*)((IntPtr)e+0x328)).AdaptableParametersOnPropertyChanged);
		((BriviNex.BaseLib.ComponentParameters)r.SharedParameters).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(GetAeEnginePropertyUpdater((og*)((IntPtr)e+0x328)).SharedParametersOnPropertyChanged);
		return;
	}
	internal static void iow(BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// After hpo, the slot at 0x268 is set to -1 and the slot at 0x264 to 1.
		hpo((CEasyAbstractEngine*)e);
		*(Int32*)((IntPtr)e+0x268) = -1;
		*(Int32*)((IntPtr)e+0x264) = 1;
		return;
	}
	internal static void iox(BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		hpp((CEasyAbstractEngine*)e);
		return;
	}
	internal static CEAEAbstractSubscription* CreateAeSubscription(BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerEngine* e)
	{
		if (e == null)
		{
			AfxThrowInvalidArgException();
		}
		// Allocates 0x120 bytes and constructs them through hbk with the same unwind guard as ifp;
		// the result is null when allocation yields null.
		BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerSubscription* p = (BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerSubscription*)@new(0x120);
		bool constructed = false;
		BriviNex.EasyOpcRaw.AlarmsAndEvents.CAEInnerSubscription* s;
		try
		{
			if (p != null)
			{
				s = hbk(p, 1);
				constructed = true;
			}
			else
			{
				s = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&fqa), (void*)p);
			}
		}
		return (CEAEAbstractSubscription*)(void*)s;
	}
}
