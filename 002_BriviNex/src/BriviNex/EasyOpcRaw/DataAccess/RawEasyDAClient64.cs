/*
 * Wraps a native OPC Data Access engine behind the IEasyDAClient and IEasyDAClientSettings
 * interfaces, holding raw pointers to native engine, pump, mode and subscribed-item objects. Each
 * public operation validates its managed arguments first and then hands off to an Internal method
 * that works against the native engine. Native HRESULT-style results come back through
 * MakeOperationResult, CheckApiResult or CheckOpcResult, which turn negative codes into failed
 * results or exceptions. Incoming item changes reach callers through RaiseItemChangedEvent. The
 * class is a CriticalFinalizerObject whose finalizer path releases the native side, so many
 * members call GC.KeepAlive to keep the object reachable while native work is pending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using BriviNex.BaseLib;
using BriviNex.BaseLib.Diagnostics.Managed;
using BriviNex.BaseLib.OperationModel;
using BriviNex.EasyOpc;
using BriviNex.EasyOpc.DataAccess;
using BriviNex.EasyOpc.DataAccess.AddressSpace;
using BriviNex.EasyOpc.DataAccess.Engine;
using BriviNex.EasyOpc.DataAccess.OperationModel;
using BriviNex.EasyOpc.OperationModel;

namespace BriviNex.EasyOpcRaw.DataAccess
{

	[SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
	internal sealed partial class RawEasyDAClient64 : CriticalFinalizerObject, IEasyDAClient, IEasyDAClientSettings
	{

		/// <summary>
		/// Construct performs the rest of the setup, and it runs only after the pump pointer has
		/// been set to null.
		/// </summary>
		public RawEasyDAClient64()

		{
			unsafe { this.m_pInnerPump = (CDAInnerPump*)null; }
			this.Construct();
		}

		#region IEasyDAClient Members

		/// <summary>
		/// Static, so every instance reads and writes the same engine-wide settings. Each get and
		/// set goes through FindEngine, which throws if the module or its engine is missing.
		/// </summary>
		public static unsafe EasyDAAdaptableParameters AdaptableParameters
		{
			get
			{
				return RawEasyDAClient64.FindEngine()->get_AdaptableParameters();
			}
			set
			{
				RawEasyDAClient64.FindEngine()->set_AdaptableParameters(value);
			}
		}

		/// <summary>
		/// Like AdaptableParameters, this is static and routed through FindEngine on every access,
		/// so the value is shared by all instances of this class.
		/// </summary>
		public static unsafe EasyDASharedParameters SharedParameters
		{
			get
			{
				return RawEasyDAClient64.FindEngine()->get_SharedParameters();
			}
			set
			{
				RawEasyDAClient64.FindEngine()->set_SharedParameters(value);
			}
		}

		#endregion

		#region IEasyClient Members

		[Switch("BriviNex.EasyOpc.DataAccess.OCKClient.BrowseNodes", typeof (BooleanSwitch), SwitchDescription = "Browsing for OPC DA nodes.")]
		[SwitchDefault("BriviNex.EasyOpc.DataAccess.OCKClient.BrowseNodes", "0")]
		public BooleanSwitch BrowseNodesSwitch
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Plain per-instance storage with no validation; a null value is stored as given.
		/// </summary>
		public EasyDAInstanceParameters InstanceParameters
		{
			get
			{
				return this.instanceParametersValue;
			}
			set
			{
				this.instanceParametersValue = value;
			}
		}

		public EasyDAAdaptableParameters IsolatedParameters
		{
			get
			{
				return this.isolatedParametersValue;
			}
			set
			{
				this.isolatedParametersValue = value;
			}
		}

		/// <summary>
		/// Returns this instance for IDisposable, IEasyDAClient and IEasyDAClientSettings, and null
		/// for any other type, including the class's own type.
		/// </summary>
		public Object GetService(Type serviceType)
		{
			if (serviceType == typeof (IDisposable))
			{
				GC.KeepAlive((Object)this);
				return (Object)this;
			}
			else
			{
				if (serviceType == typeof (IEasyDAClient))
				{
					GC.KeepAlive((Object)this);
					return (Object)this;
				}
				else
				{
					if (!(serviceType == typeof (IEasyDAClientSettings)))
						return (Object)null;
					GC.KeepAlive((Object)this);
					return (Object)this;
				}
			}
		}

		#endregion

		#region IEasyDAClient Members

		/// <summary>
		/// The value is stored as given, with no range check. Both accessors require unmanaged-code
		/// permission from the immediate caller.
		/// </summary>
		public int PullItemChangedQueueCapacity
		{
			[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
			get
			{
				return this.m_PullItemChangedQueueCapacity;
			}
			[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
			set
			{
				this.m_PullItemChangedQueueCapacity = value;
			}
		}

		/// <summary>
		/// A constant: this client reports OPC DA as its only technology.
		/// </summary>
		public OpcTechnologies SupportedTechnologies
		{
			[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
			get
			{
				return OpcTechnologies.Da;
			}
		}

		/// <summary>
		/// The result is marshaled as a one-byte boolean; the lookup itself is done by
		/// InternalIsKnownItemSubscriptionHandle.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsKnownItemSubscriptionHandle(int handle)
		{
			return this.InternalIsKnownItemSubscriptionHandle(handle);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public DAVtqResult[] ReadMultipleItems(DAReadItemArguments[] argumentsArray)
		{
			// Validation finishes before any native work starts. A null array or any null element
			// throws ArgumentNullException, so a null element at index 3 fails with the parameter
			// name "argumentsArray[3]" and nothing is read. An empty array passes and goes on to
			// InternalReadMultipleItems.
			if (argumentsArray == null)
				throw new ArgumentNullException("argumentsArray");
			for (int index = 0; index < argumentsArray.Length; ++index)
			{
				if (argumentsArray[index] == null)
				{
					string format = "argumentsArray[{0}]";
					throw new ArgumentNullException(string.Format((IFormatProvider)CultureInfo.CurrentCulture, format, (object)index));
				}
			}
			GC.KeepAlive((Object)this);
			return this.InternalReadMultipleItems(argumentsArray);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public ValueResult[] GetMultiplePropertyValues(DAPropertyArguments[] argumentsArray)
		{
			// Only the array reference is checked here; its elements reach
			// InternalGetMultiplePropertyValues unchecked.
			if (argumentsArray == null)
				throw new ArgumentNullException("argumentsArray");
			GC.KeepAlive((Object)this);
			return this.InternalGetMultiplePropertyValues(argumentsArray);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public OperationResult[] WriteMultipleItems(DAItemVtqArguments[] argumentsArray)
		{
			// The same all-or-nothing element check as ReadMultipleItems runs before anything is
			// written.
			if (argumentsArray == null)
				throw new ArgumentNullException("argumentsArray");
			for (int index = 0; index < argumentsArray.Length; ++index)
			{
				if (argumentsArray[index] == null)
				{
					string format = "argumentsArray[{0}]";
					throw new ArgumentNullException(string.Format((IFormatProvider)CultureInfo.CurrentCulture, format, (object)index));
				}
			}
			GC.KeepAlive((Object)this);
			return this.InternalWriteMultipleItems(argumentsArray);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public OperationResult[] WriteMultipleItemValues(DAItemValueArguments[] argumentsArray)
		{
			// Every element is checked before any write, so one null element stops the whole
			// batch.
			if (argumentsArray == null)
				throw new ArgumentNullException("argumentsArray");
			for (int index = 0; index < argumentsArray.Length; ++index)
			{
				if (argumentsArray[index] == null)
				{
					string format = "argumentsArray[{0}]";
					throw new ArgumentNullException(string.Format((IFormatProvider)CultureInfo.CurrentCulture, format, (object)index));
				}
			}
			GC.KeepAlive((Object)this);
			return this.InternalWriteMultipleItemValues(argumentsArray);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public ServerElementCollection BrowseServers(string machineName, OpcTechnologies forTechnologies)
		{
			if (machineName == null)
				throw new ArgumentNullException("machineName");
			GC.KeepAlive((Object)this);
			return this.InternalBrowseServers(machineName, forTechnologies);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public DANodeElementCollection BrowseNodes(ServerDescriptor serverDescriptor, DANodeDescriptor parentNodeDescriptor, DABrowseParameters browseParameters)
		{
			// The three arguments are checked in parameter order, so when several are null the
			// first one is the one reported.
			if (serverDescriptor == null)
				throw new ArgumentNullException("serverDescriptor");
			if (parentNodeDescriptor == null)
				throw new ArgumentNullException("parentNodeDescriptor");
			if (browseParameters == null)
				throw new ArgumentNullException("browseParameters");
			GC.KeepAlive((Object)this);
			return this.InternalBrowseNodes(serverDescriptor, parentNodeDescriptor, browseParameters);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public string[] BrowseAccessPaths(ServerDescriptor serverDescriptor, DANodeDescriptor nodeDescriptor)
		{
			if (serverDescriptor == null)
				throw new ArgumentNullException("serverDescriptor");
			if (nodeDescriptor == null)
				throw new ArgumentNullException("nodeDescriptor");
			GC.KeepAlive((Object)this);
			return this.InternalBrowseAccessPaths(serverDescriptor, nodeDescriptor);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public DAPropertyElementCollection BrowseProperties(ServerDescriptor serverDescriptor, DANodeDescriptor nodeDescriptor)
		{
			if (serverDescriptor == null)
				throw new ArgumentNullException("serverDescriptor");
			if (nodeDescriptor == null)
				throw new ArgumentNullException("nodeDescriptor");
			GC.KeepAlive((Object)this);
			return this.InternalBrowseProperties(serverDescriptor, nodeDescriptor);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public int[] SubscribeMultipleItems(EasyDAItemSubscriptionArguments[] argumentsArray)
		{
			// Every element is checked first, so a null element means no item is subscribed at
			// all. The returned handles line up by index with argumentsArray.
			if (argumentsArray == null)
				throw new ArgumentNullException("argumentsArray");
			for (int index = 0; index < argumentsArray.Length; ++index)
			{
				if (argumentsArray[index] == null)
				{
					string format = "argumentsArray[{0}]";
					throw new ArgumentNullException(string.Format((IFormatProvider)CultureInfo.CurrentCulture, format, (object)index));
				}
			}
			GC.KeepAlive((Object)this);
			return this.InternalSubscribeMultipleItems(argumentsArray);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public void ChangeMultipleItemSubscriptions(DAHandleGroupArguments[] argumentsArray)
		{
			if (argumentsArray == null)
				throw new ArgumentNullException("argumentsArray");
			int length = argumentsArray.Length;
			for (int index = 0; index < length; ++index)
			{
				if (argumentsArray[index] == null)
				{
					string format = "argumentsArray[{0}]";
					throw new ArgumentNullException(string.Format((IFormatProvider)CultureInfo.CurrentCulture, format, (object)index));
				}
			}
			GC.KeepAlive((Object)this);
			this.InternalChangeMultipleItemSubscriptions(argumentsArray);
		}

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public void UnsubscribeMultipleItems(IEnumerable<int> handlesToUnsubscribe)
		{
			// Only a null collection is rejected; the individual handles are passed on without
			// being checked here.
			if (handlesToUnsubscribe == null)
				throw new ArgumentNullException("handlesToUnsubscribe");
			this.InternalUnsubscribeMultipleItems(handlesToUnsubscribe);
		}

		public void UnsubscribeAllItems()
		{
			this.InternalUnsubscribeAllItems();
		}

		public EasyDAItemChangedEventArgs[] PullMultipleItemChanges(int maximumCount, int millisecondsTimeout)
		{
			// Throws NotSupportedException whatever the arguments are.
			throw new NotSupportedException();
		}

		#endregion

		#region IEasyClient Members

		#region Events

		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		public event FailureEventHandler EventingFailure
		{
			// Synchronized locks on this instance, so concurrent add and remove calls are
			// serialized and a handler is not lost when two threads combine at once.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.failureValue = (FailureEventHandler)Delegate.Combine((Delegate)this.failureValue, (Delegate)value);
				GC.KeepAlive((Object)this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.failureValue = (FailureEventHandler)Delegate.Remove((Delegate)this.failureValue, (Delegate)value);
				GC.KeepAlive((Object)this);
			}
		}

		[SpecialName]
		protected void raise_EventingFailure(Object value0, FailureEventArgs value1)
		{
			// The delegate is copied to a local once, so a remove on another thread between the
			// null check and the call cannot make it null.
			FailureEventHandler failureEventHandler = this.failureValue;
			if (failureEventHandler == null)
				return;
			failureEventHandler.Invoke(value0, value1);
		}

		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		public event EasyDAItemChangedEventHandler ItemChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.itemChangedValue = (EasyDAItemChangedEventHandler)Delegate.Combine((Delegate)this.itemChangedValue, (Delegate)value);
				GC.KeepAlive((Object)this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.itemChangedValue = (EasyDAItemChangedEventHandler)Delegate.Remove((Delegate)this.itemChangedValue, (Delegate)value);
				GC.KeepAlive((Object)this);
			}
		}

		[SpecialName]
		protected void raise_ItemChanged(Object value0, EasyDAItemChangedEventArgs value1)
		{
			// The handler list is read once into a local for the same reason as in
			// raise_EventingFailure.
			EasyDAItemChangedEventHandler itemChangedEventHandler = this.itemChangedValue;
			if (itemChangedEventHandler == null)
				return;
			itemChangedEventHandler.Invoke(value0, value1);
		}

		#endregion

		#endregion

		/// <summary>
		/// A disposing call releases the native side as the finalizing path does, since
		/// finalization is then suppressed.
		/// </summary>
		private void DestructDisposing()
		{
			this.DestructFinalizing();
		}

		// Implementation - event source

		#region EventSource Members

		/// <summary>
		/// Processes events.
		/// </summary>
		internal unsafe void EventsProcess()
		{
			// Dereferences the pump pointer directly, so it must have been assigned before events
			// are processed.
			this.m_pInnerPump->Process();
			GC.KeepAlive((Object)this);
		}

		#endregion

		// Implementation - helper methods

		#region Helper methods

		/// <summary>
		/// Finds, checks and returns the pointer to the inner engine.
		/// </summary>
		/// <returns>
		/// A pointer to the inner engine.
		/// </returns>
		private static unsafe CDAInnerEngine* FindEngine()
		{
			// Both the module and its engine must exist; if either is missing,
			// AfxThrowInvalidArgException raises an invalid-argument exception instead of
			// returning null.
			if (Module1.gpEasyAbstractModule == null)
				Module1.AfxThrowInvalidArgException();
			CEDAAbstractEngine* engine = Module1.gpEasyAbstractModule->GetEDAAbstractEngine();
			if (engine == null)
				Module1.AfxThrowInvalidArgException();
			// The abstract engine pointer is reinterpreted as the DA inner engine pointer.
			return (CDAInnerEngine*)engine;
		}

		private static unsafe OperationResult MakeOperationResult(CHResult* hrResult, IErrorInfo* pErrorInfo, object state)
		{
			// The first 32 bits of the result are read as a signed HRESULT, and a negative value
			// means failure. A code with the high bit set yields an OperationResult carrying the
			// exception from GetException, while 0 or 1 yields a success carrying only state.
			if (*(int*)hrResult < 0)
				return new OperationResult(state, RawEasyDAClient64.GetException(hrResult, pErrorInfo));
			else
				return new OperationResult(state);
		}

		/// <summary>
		/// Conversion errors of the listed interop kinds come back through exception, with value
		/// left null; any other exception type propagates. Both outputs are null when the variant
		/// converts to null.
		/// </summary>
		private static void NativeVariantToValueOrException(IntPtr nativeVariant, out object value, out Exception exception)
		{
			value = (object)null;
			exception = (Exception)null;
			try
			{
				value = Marshal.GetObjectForNativeVariant(nativeVariant);
			}
			catch (ExternalException ex)
			{
				exception = (Exception)ex;
			}
			catch (InvalidComObjectException ex)
			{
				exception = (Exception)ex;
			}
			catch (InvalidOleVariantTypeException ex)
			{
				exception = (Exception)ex;
			}
			catch (MarshalDirectiveException ex)
			{
				exception = (Exception)ex;
			}
			catch (NotSupportedException ex)
			{
				exception = (Exception)ex;
			}
			catch (SafeArrayRankMismatchException ex)
			{
				exception = (Exception)ex;
			}
			catch (SafeArrayTypeMismatchException ex)
			{
				exception = (Exception)ex;
			}
		}

		private static ValueResult ValueResultFromNativeVariant(object state, IntPtr nativeVariant, DateTimeKind dateTimeKind)
		{
			object obj = (object)null;
			Exception exception = (Exception)null;
			RawEasyDAClient64.NativeVariantToValueOrException(nativeVariant, out obj, out exception);
			// The converted value is run through SpecifyDateTimeKind with the caller's kind. On a
			// conversion failure that is applied to null, and the exception travels in the result
			// instead.
			return new ValueResult(state, exception, BriviNex.BaseLib.Utilities.Internal.ObjectUtilities.SpecifyDateTimeKind(obj, dateTimeKind));
		}

		private unsafe void CheckApiResult(CHResult* hResult, IErrorInfo* pErrorInfo)
		{
			// On failure, this throws an InvalidOperationException whose message is the localized
			// "apiFailure" string from stringManager and whose inner exception is built from the
			// HRESULT and error info. On success it only keeps this instance alive.
			if (*(int*)hResult >= 0)
			{
				GC.KeepAlive((Object)this);
			}
			else
			{
				string name = "apiFailure";
				throw new InvalidOperationException(this.stringManager.GetString(name), RawEasyDAClient64.GetException(hResult, pErrorInfo));
			}
		}

		private unsafe void CheckOpcResult(CHResult* hResult, IErrorInfo* pErrorInfo)
		{
			// Unlike CheckApiResult, a failure here surfaces as an OpcException created from the
			// native error, with no extra message wrapped around it.
			if (*(int*)hResult >= 0)
				GC.KeepAlive((Object)this);
			else
				throw BriviNex.EasyOpc.OperationModel.OpcException.Create((Exception)RawEasyDAClient64.GetException(hResult, pErrorInfo));
		}

		/// <summary>
		/// The per-subscription callback from the item's arguments runs first, then every
		/// ItemChanged handler, and both receive this client as sender. A null args object raises
		/// an invalid-argument exception before any handler runs. If the callback throws, the event
		/// is not raised.
		/// </summary>
		private void RaiseItemChangedEvent(EasyDAItemChangedEventArgs itemChangedEventArgs)
		{
			if (itemChangedEventArgs == null)
				Module1.AfxThrowInvalidArgException();
			EasyDAItemChangedEventHandler itemChangedEventHandler = itemChangedEventArgs.Arguments.Callback;
			if (itemChangedEventHandler != null)
				itemChangedEventHandler.Invoke((Object)this, itemChangedEventArgs);
			this.raise_ItemChanged((Object)this, itemChangedEventArgs);
		}

		#endregion

		#region Internal operations

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		private unsafe int[] InternalSubscribeMultipleItems(EasyDAItemSubscriptionArguments[] argumentsArray)
		{
			this.UpdateFromParameters();
			int length = argumentsArray.Length;
			int[] handles = new int[length];
			// The engine stays locked for the whole batch; the finally releases it even when one
			// item fails, and that failure ends the remaining items. The items subscribed before
			// it are unsubscribed again, since their handles are never returned.
			int subscribedCount = 0;
			this.m_pInnerEngine->Lock();
			try
			{
				for (int index = 0; index < length; ++index)
				{
					handles[index] = this.SubscribeItem(argumentsArray[index]);
					subscribedCount = index + 1;
				}
			}
			catch
			{
				// The catch runs before the finally, so this cleanup happens while the engine is
				// still locked. For example, with five items where the third throws,
				// subscribedCount is 2, so handles[0] and handles[1] are unsubscribed and the
				// unfilled slots are skipped.
				this.InternalUnsubscribeMultipleItems(System.Linq.Enumerable.Take(handles, subscribedCount));
				throw;
			}
			finally
			{
				this.m_pInnerEngine->Unlock();
			}
			GC.KeepAlive((Object)this);
			return handles;
		}

		#endregion

		#region IDisposable Members

		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches end in DestructFinalizing; the split only routes the disposing case
			// through DestructDisposing.
			if (disposing)
			{
				this.DestructDisposing();
			}
			else
			{
				this.DestructFinalizing();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// After explicit disposal the finalizer is suppressed, so DestructFinalizing runs only
			// once, through DestructDisposing.
			GC.SuppressFinalize((Object)this);
			GC.KeepAlive((Object)this);
		}

		#endregion

		/// <summary>
		/// Backing delegate for EventingFailure. It is changed only inside the synchronized
		/// accessors and read once per raise in raise_EventingFailure.
		/// </summary>
		private FailureEventHandler failureValue;
		/// <summary>
		/// Backing delegate for ItemChanged, guarded and read the same way as failureValue.
		/// </summary>
		private EasyDAItemChangedEventHandler itemChangedValue;
		private ResourceManager stringManager;
		/// <summary>
		/// The native engine that InternalSubscribeMultipleItems locks for the whole of a batch.
		/// </summary>
		private unsafe CDAInnerEngine* m_pInnerEngine;
		private uint m_IsolationCookie;
		private unsafe CDAInnerPump* m_pInnerPump;
		private unsafe CEDAMode* m_pInnerMode;
		private EasyDAInstanceParameters instanceParametersValue;
		private EasyDAAdaptableParameters isolatedParametersValue;
		private unsafe SubscribedItemCollection* m_pSubscribedItems;
		/// <summary>
		/// Storage behind PullItemChangedQueueCapacity.
		/// </summary>
		private int m_PullItemChangedQueueCapacity;
	}

}
