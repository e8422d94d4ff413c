#define CODE_ANALYSIS

namespace BriviNex.EasyOpcRaw.AlarmsAndEvents
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Resources;
	using System.Security.Permissions;
	using System.Runtime.ConstrainedExecution;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using BriviNex.BaseLib;
	using BriviNex.EasyOpc;
	using BriviNex.EasyOpc.OperationModel;
	using BriviNex.EasyOpc.AlarmsAndEvents;
	using BriviNex.EasyOpc.AlarmsAndEvents.AddressSpace;
	using BriviNex.EasyOpc.AlarmsAndEvents.Engine;
	using BriviNex.EasyOpc.AlarmsAndEvents.OperationModel;

	/// <summary>
	///  Unamanaged <c>RAWEASYAECLIENT</c> class for 64-bit platforms.
	/// </summary>
	internal sealed partial class RawEasyAEClient64 : CriticalFinalizerObject, IEasyAEClient, IEasyAEClientSettings
	{
		// ----------------------------------------------------------------------
		//  Data

		#region Data
		private FailureEventHandler m_EventingFailure;
		private EasyAENotificationEventHandler m_Notification;
		private ResourceManager stringManager;
		/// <summary>
		/// Pointers into the native engine, pump, mode and subscription table. They are only handed
		/// to Module1 routines. Destruct, run on disposal and on finalization, is where the native
		/// side is torn down.
		/// </summary>
		private unsafe CAEInnerEngine* m_pInnerEngine;
		private uint m_IsolationCookie;
		private unsafe CAEInnerPump* m_pInnerPump;
		private unsafe CEAEMode* m_pInnerMode;
		private EasyAEInstanceParameters instanceParametersValue;
		private EasyAEAdaptableParameters isolatedParametersValue;
		private unsafe CAESubscriptions* m_pSubscriptions;
		private int m_PullNotificationQueueCapacity;
		#endregion Data

		// ----------------------------------------------------------------------
		//  Methods

		#region Methods

		internal unsafe void EventsProcess()
		{
			// KeepAlive keeps this instance reachable until the native call has returned.
			// Otherwise the critical finalizer could run Destruct while the pump pointer is still
			// in use.
			Module1.EventsProcess(m_pInnerPump);
			GC.KeepAlive(this);
		}
		#endregion Methods

		// ----------------------------------------------------------------------
		//  Constructors

		#region Constructors

		public RawEasyAEClient64()
		{
			// Native state is set up by Construct. Finalization reaches Destruct through
			// Dispose(false).
			Construct();
		}
		#endregion Constructors

		// ----------------------------------------------------------------------
		//  Properties

		#region Properties

		/// <summary>Gets or sets adaptable parameters</summary>
		/// <value>Adaptable parameters</value>
		/// <seealso cref="AdaptableParameters"/>
		/// <seealso cref="EasyAEAdaptableParameters"/>
		public static unsafe EasyAEAdaptableParameters AdaptableParameters
		{
			get
			{
				// The engine is looked up on every access, so this throws whenever the module or
				// its engine is absent. The value is shared by every client in the process, not
				// per instance.
				return (EasyAEAdaptableParameters)Module1.AEInnerEngineGetAdaptableParameters(FindEngine());
			}
			set
			{
				// Writes go straight to the process-wide engine and affect all existing clients.
				Module1.AEInnerEngineSetAdaptableParameters(FindEngine(), value);
			}
		}


		/// <summary>Gets or sets service-wide parameters</summary>
		/// <value>Service-wide parameters</value>
		/// <seealso cref="SharedParameters"/>
		/// <seealso cref="EasyAESharedParameters"/>
		public static unsafe EasyAESharedParameters SharedParameters
		{
			get
			{
				// The same process-wide lookup as AdaptableParameters applies, with the same
				// failure when no engine exists.
				return (EasyAESharedParameters)Module1.AEInnerEngineGetSharedParameters(FindEngine());
			}
			set
			{
				Module1.AEInnerEngineSetSharedParameters(FindEngine(), value);
			}
		}


		/// <summary>
		///  Gets or sets instance-specific parameters
		/// </summary>
		/// <value>
		///  Instance-specific parameters
		/// </value>
		/// <seealso cref="InstanceParameters"/>
		/// <seealso cref="EasyAEInstanceParameters"/>
		public EasyAEInstanceParameters InstanceParameters
		{
			get
			{
				// Instance settings live on the managed side only. The setter stores the reference
				// as given and does not reject null.
				return instanceParametersValue;
			}
			set
			{
				instanceParametersValue = value;
			}
		}


		/// <summary>Gets or sets isolated parameters</summary>
		/// <value>Isolated parameters</value>
		/// <seealso cref="IsolatedParameters"/>
		/// <seealso cref="EasyAEAdaptableParameters"/>
		public EasyAEAdaptableParameters IsolatedParameters
		{
			get
			{
				// This is held per instance and stored as given. It is a separate value from the
				// process-wide AdaptableParameters.
				return isolatedParametersValue;
			}
			set
			{
				isolatedParametersValue = value;
			}
		}


		/// <summary>
		///  Returns the object that provides custom support in this client.
		/// </summary>
		/// <param name="serviceType">
		///  The type representing the service.
		/// </param>
		/// <returns>
		///  An instance of the service or null, depending on whether the
		///  service is supported.
		/// </returns>
		public object GetService(Type serviceType)
		{
			// Only these three interfaces are answered, and all of them are served by this same
			// object. The exact type identity is compared, so any other type, including a derived
			// one, yields null.
			if (ReferenceEquals(serviceType, typeof(IDisposable)))
			{
				GC.KeepAlive(this);
				return this;
			}
			if (ReferenceEquals(serviceType, typeof(IEasyAEClient)))
			{
				GC.KeepAlive(this);
				return this;
			}
			if (ReferenceEquals(serviceType, typeof(IEasyAEClientSettings)))
			{
				GC.KeepAlive(this);
				return this;
			}
			// The service was not found.
			return null;
		}


		/// <summary>
		///  Notification queue capacity for <c>PullMultipleNotifications</c>.
		/// </summary>
		/// <value>
		///  The notification queue capacity.
		/// </value>
		public int PullNotificationQueueCapacity
		{
			[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
			get
			{
				// The value is stored and returned as given, with no range check.
				return m_PullNotificationQueueCapacity;
			}
			[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
			set
			{
				m_PullNotificationQueueCapacity = value;
			}
		}


		/// <summary>
		///  Which OPC technology or technologies are explicitly supported.
		/// </summary>
		/// <value>
		///  One or more bits of the <see cref="OpcTechnologies"/> enumeration representing the technologies explicitly supported.
		/// </value>
		public OpcTechnologies SupportedTechnologies
		{
			[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
			get
			{
				// This client always reports Classic only.
				return OpcTechnologies.Classic;
			}
		}
		#endregion Properties

		#region Methods

		/// <summary>
		///  Determines whether the given handle is for an for an existing subscription,
		///  in any thread.
		/// </summary>
		/// <param name="handle">
		///  A subscription handle to test.
		/// </param>
		/// <returns>
		///  True if the subscription exists for the handle, irrespectively of the thread
		///  the method is called in.
		///  Returns false if no subscription exists for the handle.
		///  Also returns false if the handle has wrong value or the subscription has been
		///  already cancelled.
		/// </returns>
		/// <seealso cref="EasyAEClient.SubscribeEvents"/>
		/// <seealso cref="EasyAEClient.UnsubscribeEvents"/>
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsKnownEventsSubscriptionHandle(int handle)
		{
			return InternalIsKnownEventsSubscriptionHandle(handle);
		}


		/// <summary>Returns the active state of a condition.</summary>
		/// <param name="serverDescriptor">
		///  OPC server descriptor.
		/// </param>
		/// <param name="sourceDescriptor">
		///  Source of the condition.
		/// </param>
		/// <param name="conditionName">
		///  The name of the condition.
		/// </param>
		/// <param name="attributes">
		///  Attribute identifiers.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///  Thrown when <c>serverDescriptor</c>, <c>sourceDescriptor</c>,
		///  <c>conditionName</c> or <c>attributes</c> has a null reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		public AEConditionState GetConditionState(ServerDescriptor serverDescriptor, AENodeDescriptor sourceDescriptor, string conditionName, long[] attributes)
		{
			// All reference arguments are checked here so that null never reaches the native
			// layer. An empty condition name or an empty attribute array is passed on unchecked.
			if (ReferenceEquals(serverDescriptor, null))
			{
				throw new ArgumentNullException(nameof(serverDescriptor));
			}
			if (ReferenceEquals(sourceDescriptor, null))
			{
				throw new ArgumentNullException(nameof(sourceDescriptor));
			}
			if (ReferenceEquals(conditionName, null))
			{
				throw new ArgumentNullException(nameof(conditionName));
			}
			if (ReferenceEquals(attributes, null))
			{
				throw new ArgumentNullException(nameof(attributes));
			}
			// This keeps the instance reachable up to the point where the internal call starts.
			GC.KeepAlive(this);
			return InternalGetConditionState(serverDescriptor, sourceDescriptor, conditionName, attributes);
		}
		/// <summary> Acknowledges an event.</summary>
		/// <param name="serverDescriptor">
		///  OPC server descriptor.
		/// </param>
		/// <param name="sourceDescriptor">
		///  Source of the condition.
		/// </param>
		/// <param name="conditionName">
		///  The name of the condition.
		/// </param>
		/// <param name="activeTime">
		///  Active time moment of the condition. Pass DateTime.MinValue to initialize.
		/// </param>
		/// <param name="cookie">
		///  Acknowledge cookie. Pass long.MinValue to initialize.
		/// </param>
		/// <param name="acknowledgerId">
		///  Acknowledger identifier.
		/// </param>
		/// <param name="comment">
		///  Acknowledge comment.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///  Thrown when <c>serverDescriptor</c>, <c>sourceDescriptor</c>,
		///  <c>conditionName</c>, <c>acknowledgerId</c>, or <c>comment</c>
		///  has a null reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		public void AcknowledgeCondition(ServerDescriptor serverDescriptor, AENodeDescriptor sourceDescriptor, string conditionName, DateTime activeTime, long cookie, string acknowledgerId, string comment)
		{
			if (ReferenceEquals(serverDescriptor, null))
			{
				throw new ArgumentNullException(nameof(serverDescriptor));
			}
			if (ReferenceEquals(sourceDescriptor, null))
			{
				throw new ArgumentNullException(nameof(sourceDescriptor));
			}
			if (ReferenceEquals(conditionName, null))
			{
				throw new ArgumentNullException(nameof(conditionName));
			}
			if (ReferenceEquals(acknowledgerId, null))
			{
				throw new ArgumentNullException(nameof(acknowledgerId));
			}
			if (ReferenceEquals(comment, null))
			{
				throw new ArgumentNullException(nameof(comment));
			}
			// activeTime and cookie are not validated. As documented, DateTime.MinValue and
			// long.MinValue are the values to pass when no value is known.
			InternalAcknowledgeCondition(serverDescriptor, sourceDescriptor, conditionName, activeTime, cookie, acknowledgerId, comment);
		}
		/// <summary>Returns collection of OPC servers on a machine.</summary>
		/// <param name="machineName">
		///  Machine name, or an empty string for local machine.
		/// </param>
		/// <param name="unused">
		///  Unused.
		/// </param>
		/// <returns>
		///  Collection of OPC servers.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///  Thrown when name of the machine is null.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public ServerElementCollection BrowseServers(string machineName, OpcTechnologies unused)
		{
			// Argument checks
			if (ReferenceEquals(machineName, null))
			{
				// An empty string is allowed and means the local machine, so only null is
				// rejected.
				throw new ArgumentNullException(nameof(machineName));
			}
			// Prepare
			GC.KeepAlive(this);
			// Call the internal implementation.
			return InternalBrowseServers(machineName, unused);
		}
		/// <summary>
		///  Returns a collection of nodes in the specified OPC Alarms &amp; Events server.
		/// </summary>
		/// <param name="serverDescriptor">
		///  OPC server to browse.
		/// </param>
		/// <param name="parentNodeDescriptor">
		///  Parent node to browse.
		///  The qualified name of the alarms &amp; events node descriptor must be fully specified for
		///  this version of RawEasyAEClient. Browse paths for OPC-A&amp;E are not yet supported in
		///  RAWEASYAECLIENT.
		/// </param>
		/// <param name="browseParameters">
		///  Browse parameters.
		/// </param>
		/// <returns>
		///  Collection of OPC A&amp;E nodes.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///  Thrown when <c>serverDescriptor</c>, <c>parentNodeDescriptor</c>, or <c>browseParameters</c>
		///  has a null reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public AENodeElementCollection BrowseNodes(ServerDescriptor serverDescriptor, AENodeDescriptor parentNodeDescriptor, AEBrowseParameters browseParameters)
		{
			// Argument checks
			if (ReferenceEquals(serverDescriptor, null))
			{
				throw new ArgumentNullException(nameof(serverDescriptor));
			}
			if (ReferenceEquals(parentNodeDescriptor, null))
			{
				throw new ArgumentNullException(nameof(parentNodeDescriptor));
			}
			if (ReferenceEquals(browseParameters, null))
			{
				throw new ArgumentNullException(nameof(browseParameters));
			}
			// Prepare
			GC.KeepAlive(this);
			// Call the internal implementation.
			return InternalBrowseNodes(serverDescriptor, parentNodeDescriptor, browseParameters);
		}
		/// <summary>
		///  Returns the list of event categories which are implemented by a specified AE server.
		/// </summary>
		/// <param name="serverDescriptor">
		///  OPC server to browse.
		/// </param>
		/// <param name="eventTypes">
		///  The type of events to be returned. One or more bits of the <see cref="AEEventType"/>
		///  enumeration.
		/// </param>
		/// <returns>
		///  Collection of categories of events.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///  Thrown when <c>serverDescriptor</c>
		///  has a null reference.
		/// </exception>
		/// <exception cref="ArgumentException">
		///  Thrown if <c>eventTypes</c> is invalid.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public AECategoryElementCollection QueryEventCategories(ServerDescriptor serverDescriptor, AEEventType eventTypes)
		{
			// Argument checks
			if (ReferenceEquals(serverDescriptor, null))
			{
				throw new ArgumentNullException(nameof(serverDescriptor));
			}
			if (ReferenceEquals(eventTypes, null))
			{
				throw new ArgumentNullException(nameof(eventTypes));
			}
			// The filter bits are validated by the native rule before any server call. A rejected
			// value gives an ArgumentException with a localized message from the resource manager.
			if (!Module1.IsValidOPCEventTypeFilter((uint)eventTypes, false))
			{
				throw new ArgumentException(stringManager.GetString("eventTypesAreInvalid"), nameof(eventTypes));
			}
			// Prepare
			GC.KeepAlive(this);
			// Call the internal implementation.
			return InternalQueryEventCategories(serverDescriptor, eventTypes);
		}
		/// <summary>
		///  Returns the source conditions of a specified event source
		/// </summary>
		/// <param name="serverDescriptor">
		///  OPC server to check.
		/// </param>
		/// <param name="sourceDescriptor">
		///  Event source to check.
		/// </param>
		/// <returns>
		///  Collection of conditions.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///  Thrown when <c>serverDescriptor</c> or <c>sourceDescriptor</c>
		///  has a null reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public AEConditionElementCollection QuerySourceConditions(ServerDescriptor serverDescriptor, AENodeDescriptor sourceDescriptor)
		{
			// Argument checks
			if (ReferenceEquals(serverDescriptor, null))
			{
				throw new ArgumentNullException(nameof(serverDescriptor));
			}
			if (ReferenceEquals(sourceDescriptor, null))
			{
				throw new ArgumentNullException(nameof(sourceDescriptor));
			}
			// Prepare
			GC.KeepAlive(this);
			// Call the internal implementation.
			return InternalQuerySourceConditions(serverDescriptor, sourceDescriptor);
		}
		/// <summary>Subscribe for alarms and events.</summary>
		/// <param name="arguments">
		///  Subscription arguments.
		/// </param>
		/// <returns>
		///  Subscription handle. It can be then used with
		///  <see cref="RawEasyAEClient64.ChangeEventSubscription"/> and
		///  <see cref="RawEasyAEClient64.UnsubscribeEvents"/>.
		///  To determine whether a handle is valid, use <see cref="RawEasyAEClient64.IsKnownEventsSubscriptionHandle"/>
		///  method.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///  Thrown when <paramref name="arguments"/> has a null value.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		/// <seealso cref="EasyAEClient.SubscribeEvents(BriviNex.EasyOpc.AlarmsAndEvents.OperationModel.EasyAEEventsSubscriptionArguments)"/>
		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public int SubscribeEvents(EasyAEEventsSubscriptionArguments arguments)
		{
			// Argument checks
			if (ReferenceEquals(arguments, null))
			{
				throw new ArgumentNullException(nameof(arguments));
			}
			// Call the internal implementation.
			int result = InternalSubscribeEvents(
				arguments.ServerDescriptor,
				arguments.SubscriptionParameters,
				arguments.RefreshWhenActive,
				arguments.Callback,
				arguments.State);
			// KeepAlive comes after the call so the instance cannot be finalized while the
			// subscription is being created.
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		///  Change an existing event subscription.
		/// </summary>
		/// <param name="handle">
		///  A subscription handle. To create a subscription and get the handle, use
		///  <see cref="RawEasyAEClient64.SubscribeEvents"/> method.
		/// </param>
		/// <param name="notificationRate">
		///  The requested BufferTime value, in milliseconds.
		///  The server callback is issued when events occur at most once per each
		///  BufferTime interval.
		///  The bandwidth of the server event callback connection can be optimized by setting proper
		///  BufferTime value.
		///  Typically, servers may support the buffer time values from 100 to 5000 milliseconds.
		///  Hence, do not expect to achieve the actual buffer time value requested but the real value
		///  returned in <c>RevisedBufferTime</c> in the subscription state structure.
		///  This version of EasyOPCClient implementation does not support unbuffered
		///  (cyclic 0 ms) subscriptions.
		/// </param>
		/// <param name="filter">
		///  Event filter to use.
		/// </param>
		/// <param name="active">
		///  Whether the subscription is to be active.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///  Thrown when <c>filter</c> has a null value.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		///  Thrown when notification rate is not a positive value.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		/// <seealso cref="RawEasyAEClient64.SubscribeEvents"/>
		public void ChangeEventSubscription(int handle, int notificationRate, AESubscriptionFilter filter, [MarshalAs(UnmanagedType.U1)] bool active)
		{
			// Argument checks
			if (notificationRate <= 0)
			{
				// Zero is rejected as well as negatives, because unbuffered 0 ms subscriptions are
				// not supported. The rate is checked first, so a bad rate together with a null
				// filter reports the rate.
				throw new ArgumentOutOfRangeException(nameof(notificationRate));
			}
			if (ReferenceEquals(filter, null))
			{
				throw new ArgumentNullException(nameof(filter));
			}
			// Call the internal implementation.
			InternalChangeEventSubscription(handle, notificationRate, filter, active);
		}
		/// <summary>
		///  Refreshes an existing event subscription.
		/// </summary>
		/// <param name="handle">
		///  A subscription handle. To create a subscription and get the handle, use
		///  <see cref="RawEasyAEClient64.SubscribeEvents"/> method.
		/// </param>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		/// <seealso cref="RawEasyAEClient64.SubscribeEvents"/>
		public void RefreshEventSubscription(int handle)
		{
			// The handle is not validated here. An unknown or cancelled handle is left to the
			// internal implementation to report.
			InternalRefreshEventSubscription(handle);
		}
		/// <summary>
		///  Cancels an existing event subscription.
		/// </summary>
		/// <param name="handle">
		///  A subscription handle. To create a subscription and get the handle, use
		///  <see cref="RawEasyAEClient64.SubscribeEvents"/> method.
		/// </param>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		/// <seealso cref="RawEasyAEClient64.SubscribeEvents"/>
		public void UnsubscribeEvents(int handle)
		{
			InternalUnsubscribeEvents(handle);
		}
		/// <summary>
		///  Cancels all the event subscription.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		///  Thrown in case of other than OPC error.
		/// </exception>
		/// <exception cref="OpcException">
		///  Thrown when an OPC error occurred.
		/// </exception>
		/// <seealso cref="EasyAEClient"/>
		/// <seealso cref="RawEasyAEClient64.SubscribeEvents(BriviNex.EasyOpc.AlarmsAndEvents.OperationModel.EasyAEEventsSubscriptionArguments)"/>
		public void UnsubscribeAllEvents()
		{
			InternalUnsubscribeAllEvents();
		}
		/// <summary>
		///  Pulling of notifications is not supported by this client.
		/// </summary>
		/// <param name="maximumCount">
		///  The maximum number of notifications to return.
		/// </param>
		/// <param name="millisecondsTimeout">
		///  Time limit of the method call.
		/// </param>
		/// <returns>
		///  Never returns.
		/// </returns>
		/// <exception cref="NotSupportedException">
		///  Always thrown.
		/// </exception>
		public EasyAENotificationEventArgs[] PullMultipleNotifications(int maximumCount, int millisecondsTimeout)
		{
			// This always throws, whatever the arguments are.
			throw new NotSupportedException();
		}
		#endregion Methods

		// ----------------------------------------------------------------------
		//  Events

		#region Events
		// ----------------------------------------------------------------------
		//  Message: EventingFailure

		/// <summary>
		///  Event source <c>EventingFailure</c>.
		/// </summary>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		public event FailureEventHandler EventingFailure
		{
			// Synchronized locks on this instance. Combine and Remove produce new delegates, and
			// without the lock two concurrent adds could lose one handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_EventingFailure = (FailureEventHandler)Delegate.Combine(m_EventingFailure, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_EventingFailure = (FailureEventHandler)Delegate.Remove(m_EventingFailure, value);
				GC.KeepAlive(this);
			}
		}
		[SpecialName]
		protected void raise_EventingFailure(object sender, FailureEventArgs eventArgs)
		{
			// Copying to a local first means that a concurrent remove cannot turn the field to
			// null between the check and the call.
			FailureEventHandler temp = m_EventingFailure;
			if (!ReferenceEquals(temp, null))
			{
				temp(sender, eventArgs);
			}
		}
		// ----------------------------------------------------------------------
		//  Message: Notification

		/// <summary>
		///  Event source <c>Notification</c>.
		/// </summary>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		public event EasyAENotificationEventHandler Notification
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_Notification = (EasyAENotificationEventHandler)Delegate.Combine(m_Notification, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_Notification = (EasyAENotificationEventHandler)Delegate.Remove(m_Notification, value);
				GC.KeepAlive(this);
			}
		}
		[SpecialName]
		protected void raise_Notification(object sender, EasyAENotificationEventArgs eventArgs)
		{
			// The same snapshot pattern is used as for EventingFailure, so handlers removed during
			// the raise may still receive this one notification.
			EasyAENotificationEventHandler temp = m_Notification;
			if (!ReferenceEquals(temp, null))
			{
				temp(sender, eventArgs);
			}
		}
		#endregion Events

		#region Private and Protected Methods

		private void DestructDisposing()
		{
			// Finalization is suppressed after explicit disposal, so the native side is torn
			// down here as well.
			Destruct();
		}
		/// <summary>
		/// Both a missing module and a missing engine throw, so callers never get null. The cast
		/// assumes the module's engine is the alarms and events inner engine.
		/// </summary>
		private static unsafe CAEInnerEngine* FindEngine()
		{
			if (Module1.gpEasyAbstractModule == null)
			{
				Module1.AfxThrowInvalidArgException();
			}
			CEAEAbstractEngine* pEngine = Module1.CEasyAbstractModuleGetEngine(Module1.gpEasyAbstractModule);
			if (pEngine == null)
			{
				Module1.AfxThrowInvalidArgException();
			}
			return (CAEInnerEngine*)pEngine;
		}
		/// <summary>
		///  Checks OPC methods API result - throws exception if it's a failure.
		/// </summary>
		/// <param name="hResult">
		/// </param>
		/// <param name="pErrorInfo">
		/// </param>
		private unsafe void CheckApiResult(CHResult* hResult, IErrorInfo* pErrorInfo)
		{
			// A non-negative HRESULT means success, so success codes other than zero also pass.
			if (hResult->Value >= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			// The result is a failure.
			string message = stringManager.GetString("apiFailure");
			// API failures become InvalidOperationException, with the detailed cause as the inner
			// exception. OPC failures go through CheckOpcResult and become OpcException instead.
			throw new InvalidOperationException(message, GetException(hResult, pErrorInfo));
		}


		/// <summary>
		///  Checks OPC method result - throws exception if it's a failure.
		/// </summary>
		/// <param name="hResult">
		/// </param>
		/// <param name="pErrorInfo">
		/// </param>
		private unsafe void CheckOpcResult(CHResult* hResult, IErrorInfo* pErrorInfo)
		{
			if (hResult->Value >= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			// The result is a failure, throw the exception.
			throw OpcException.Create(GetException(hResult, pErrorInfo));
		}


		private void CheckNodeDescriptor(AENodeDescriptor nodeDescriptor)
		{
			// Only nodes identified by qualified name are supported. A descriptor without one is
			// rejected as an OpcException wrapping NotImplementedException.
			if (ReferenceEquals(nodeDescriptor.QualifiedName, null))
			{
				throw OpcException.Create(new NotImplementedException(
					 "The qualified name of the A&E node descriptor must be set. " +
					 "Browse paths for OPC-A&E are not yet supported in RAWEASYAECLIENT."));
			}
			GC.KeepAlive(this);
		}


		private void RaiseNotificationEvent(EasyAENotificationEventArgs notificationEventArgs)
		{
			if (ReferenceEquals(notificationEventArgs, null))
			{
				// This should not happen
				Module1.AfxThrowInvalidArgException();
			}
			// Issue callback, if defined.
			EasyAENotificationEventHandler callback = notificationEventArgs.Arguments.Callback;
			// The per-subscription callback runs before the Notification listeners. If the
			// callback throws, the event is not raised for this notification.
			if (!ReferenceEquals(callback, null))
			{
				callback(this, notificationEventArgs);
			}
			// Raise the event
			raise_Notification(this, notificationEventArgs);
		}
		#endregion Private and Protected Methods

		#region Disposing and Finalizing

		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Explicit disposal runs DestructDisposing, which runs Destruct; finalization runs
			// Destruct directly.
			if (disposing)
			{
				DestructDisposing();
			}
			else
			{
				// Do finalization
				Destruct();
			}
		}

		/// <summary>
		/// Releases all resources (OLE objects) used by the <see cref="RawEasyAEClient64"></see>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed once Dispose has run.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		#endregion  // Disposing and Finalizing
	}
}
