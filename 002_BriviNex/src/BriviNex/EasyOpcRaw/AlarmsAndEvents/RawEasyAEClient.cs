/*
 * Exposes an OPC Alarms and Events client whose public members check their arguments and then pass
 * the work to Internal-prefixed methods and to a native engine reached through NativeModule.
 * Static parameter properties read and write engine-wide settings through FindEngine. The
 * per-instance parameter objects are watched through PropertyChanged, so that edits to them are
 * applied back to the client. Notifications reach callers in two ways: RaiseNotificationEvent
 * first calls the callback carried in the notification's arguments, then the Notification event.
 * Defining CODE_ANALYSIS keeps the SuppressMessage attributes in the compiled assembly.
 */
#define CODE_ANALYSIS

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using JetBrains.Annotations;
using BriviNex.BaseLib;
using BriviNex.EasyOpc;
using BriviNex.EasyOpc.AlarmsAndEvents;
using BriviNex.EasyOpc.AlarmsAndEvents.AddressSpace;
using BriviNex.EasyOpc.AlarmsAndEvents.Engine;
using BriviNex.EasyOpc.AlarmsAndEvents.OperationModel;
using BriviNex.EasyOpc.OperationModel;

namespace BriviNex.EasyOpcRaw.AlarmsAndEvents
{
/// <summary>
/// The "raw" (C++-like) version of <see cref="EasyAEClient"/>, an OPC Alarm and Event client.
/// </summary>
internal sealed unsafe partial class RawEasyAEClient : CriticalFinalizerObject, IEasyAEClient, IEasyAEClientSettings
{
    #region Construction and destruction
    public RawEasyAEClient()
    {
        // Every field assignment is left to Construct; the constructor body does nothing else.
        Construct();
    }
    #endregion

    #region Public properties
    /// <summary>
    /// Static, so every client instance reads and writes the same engine-wide adaptable parameters.
    /// Each access looks up the engine again through FindEngine, which throws if no module or
    /// engine exists.
    /// </summary>
    [NotNull]
    public static EasyAEAdaptableParameters AdaptableParameters
    {
        get {
            // The native getter's result is cast to the A&E parameter type; an object of any other
            // runtime type would throw InvalidCastException here.
            return (EasyAEAdaptableParameters) NativeModule.GetAdaptableParameters(FindEngine());
        }

        set {
            NativeModule.SetAdaptableParameters(FindEngine(), value);
        }
    }

    /// <summary>
    /// Shared by all instances in the same way as AdaptableParameters, and it also resolves the
    /// engine anew on every get and set.
    /// </summary>
    [NotNull]
    public static EasyAESharedParameters SharedParameters
    {
        get {
            return (EasyAESharedParameters) NativeModule.GetSharedParameters(FindEngine());
        }

        set
        {
            NativeModule.SetSharedParameters(FindEngine(), value);
        }
    }

    /// <summary>
    /// The setter moves the PropertyChanged subscription from the old object to the new one. Later
    /// edits to the current object, and only to it, then call UpdateFromInstanceParameters.
    /// </summary>
    [NotNull]
    public EasyAEInstanceParameters InstanceParameters
    {
        get
        {
            return instanceParametersValue;
        }

        set
        {
            // Assigning the same object again is skipped. Otherwise a second handler would be
            // attached to it and would fire twice per change.
            if (!ReferenceEquals(value, instanceParametersValue))
            {
                // The null check covers the first assignment, when no object is held yet.
                if (!ReferenceEquals(instanceParametersValue, null))
                {
                    instanceParametersValue.PropertyChanged -= InstanceParametersOnPropertyChanged;
                }
                instanceParametersValue = value;
                // A null value would throw NullReferenceException here, after the field has
                // already been overwritten.
                instanceParametersValue.PropertyChanged += InstanceParametersOnPropertyChanged;
            }
        }
    }

    /// <summary>
    /// Follows the same detach-then-attach pattern as InstanceParameters, but changes are routed to
    /// UpdateFromIsolatedParameters.
    /// </summary>
    [NotNull]
    public EasyAEAdaptableParameters IsolatedParameters
    {
        get
        {
            return isolatedParametersValue;
        }

        set
        {
            if (!ReferenceEquals(value, isolatedParametersValue))
            {
                if (!ReferenceEquals(isolatedParametersValue, null))
                {
                    isolatedParametersValue.PropertyChanged -= IsolatedParametersOnPropertyChanged;
                }
                isolatedParametersValue = value;
                isolatedParametersValue.PropertyChanged += IsolatedParametersOnPropertyChanged;
            }
        }
    }
    #endregion

    #region Implementation of service provider
    /// <summary>
    /// Answers only for IDisposable, IEasyAEClient and IEasyAEClientSettings, and each of these
    /// returns this same object. Any other type, including null, yields null. Matching is by exact
    /// Type identity, so a related interface type is not matched.
    /// </summary>
    [CanBeNull]
    public object GetService([CanBeNull] Type serviceType)
    {
        if (ReferenceEquals(serviceType, typeof(IDisposable)))
            return this;

        if (ReferenceEquals(serviceType, typeof(IEasyAEClient)))
            return this;

        if (ReferenceEquals(serviceType, typeof(IEasyAEClientSettings)))
            return this;

        return null;
    }
    #endregion

    #region IEasyAEClientSettings Members

    public int PullNotificationQueueCapacity
    {
        // The getter and setter carry a LinkDemand for unmanaged code, so the immediate caller
        // must hold that permission.
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        get
        {
            return m_PullNotificationQueueCapacity;
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        set
        {
            m_PullNotificationQueueCapacity = value;
        }
    }
    #endregion

    #region IEasyAEClient Members

    public OpcTechnologies SupportedTechnologies
    {
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        get { return OpcTechnologies.OpcAlarmsAndEvents; }
    }

    [NotNull]
    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
    public bool IsKnownEventsSubscriptionHandle(int handle)
    {
        return InternalIsKnownEventsSubscriptionHandle(handle);
    }

    /// <summary>
    /// Only null checks happen here; whether the descriptors name something that exists is left to
    /// InternalGetConditionState.
    /// </summary>
    [NotNull]
    public AEConditionState GetConditionState(
        [NotNull] ServerDescriptor serverDescriptor,
        [NotNull] AENodeDescriptor sourceDescriptor,
        [NotNull] string conditionName,
        [NotNull] long[] attributes
    )
    {
        // Check the arguments
        if (ReferenceEquals(serverDescriptor, null))
            throw new ArgumentNullException("serverDescriptor");
        if (ReferenceEquals(sourceDescriptor, null))
            throw new ArgumentNullException("sourceDescriptor");
        if (ReferenceEquals(conditionName, null))
            throw new ArgumentNullException("conditionName");
        if (ReferenceEquals(attributes, null))
            throw new ArgumentNullException("attributes");

        return InternalGetConditionState(serverDescriptor, sourceDescriptor, conditionName, attributes);
    }

    public void AcknowledgeCondition(
        [NotNull] ServerDescriptor serverDescriptor,
        [NotNull] AENodeDescriptor sourceDescriptor,
        [NotNull] string conditionName,
        DateTime activeTime,
        long cookie,
        [NotNull] string acknowledgerId,
        [NotNull] string comment
    )
    {
        // Check the arguments
        if (ReferenceEquals(serverDescriptor, null))
            throw new ArgumentNullException("serverDescriptor");
        if (ReferenceEquals(sourceDescriptor, null))
            throw new ArgumentNullException("sourceDescriptor");
        if (ReferenceEquals(conditionName, null))
            throw new ArgumentNullException("conditionName");
        if (ReferenceEquals(acknowledgerId, null))
            throw new ArgumentNullException("acknowledgerId");
        if (ReferenceEquals(comment, null))
            throw new ArgumentNullException("comment");

        // activeTime and cookie are value types and are forwarded without any check.
        InternalAcknowledgeCondition(serverDescriptor, sourceDescriptor, conditionName, activeTime, cookie, acknowledgerId, comment);
    }

    [NotNull]
    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
    public ServerElementCollection BrowseServers([NotNull] string machineName, OpcTechnologies technologySpecificParameters)
    {
        // Check the arguments
        if (ReferenceEquals(machineName, null))
            throw new ArgumentNullException("machineName");

        // technologySpecificParameters is forwarded without a check; only the machine name is
        // required.
        return InternalBrowseServers(machineName, technologySpecificParameters);
    }

    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
    public AENodeElementCollection BrowseNodes(
        [NotNull] ServerDescriptor serverDescriptor,
        [NotNull] AENodeDescriptor parentNodeDescriptor,
        [NotNull] AEBrowseParameters browseParameters
    )
    {
        // Check the arguments
        if (ReferenceEquals(serverDescriptor, null))
            throw new ArgumentNullException("serverDescriptor");
        if (ReferenceEquals(parentNodeDescriptor, null))
            throw new ArgumentNullException("parentNodeDescriptor");
        if (ReferenceEquals(browseParameters, null))
            throw new ArgumentNullException("browseParameters");

        return InternalBrowseNodes(serverDescriptor, parentNodeDescriptor, browseParameters);
    }

    [NotNull]
    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
    public AECategoryElementCollection QueryEventCategories(
        [NotNull] ServerDescriptor serverDescriptor,
        [NotNull] AEEventType eventTypes
    )
    {
        // Check the arguments
        if (ReferenceEquals(serverDescriptor, null))
            throw new ArgumentNullException("serverDescriptor");
        if (ReferenceEquals(eventTypes, null))
            throw new ArgumentNullException("eventTypes");
        // The event type is widened to long and then truncated to uint before the native filter
        // check, so only its low 32 bits are tested. A rejected filter raises ArgumentException
        // with a localized message from stringManager.
        if (!NativeModule.IsValidOPCEventTypeFilter((uint)(long)eventTypes, true))
            throw new ArgumentException(stringManager.GetString("eventTypesAreInvalid"), "eventTypes");

        return InternalQueryEventCategories(serverDescriptor, eventTypes);
    }

    [NotNull]
    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
    public AEConditionElementCollection QuerySourceConditions(
        [NotNull] ServerDescriptor serverDescriptor,
        [NotNull] AENodeDescriptor sourceDescriptor
    )
    {
        // Check the arguments
        if (ReferenceEquals(serverDescriptor, null))
            throw new ArgumentNullException("serverDescriptor");
        if (ReferenceEquals(sourceDescriptor, null))
            throw new ArgumentNullException("sourceDescriptor");

        return InternalQuerySourceConditions(serverDescriptor, sourceDescriptor);
    }

    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
    public int SubscribeEvents([NotNull] EasyAEEventsSubscriptionArguments arguments)
    {
        // Check the arguments
        if (ReferenceEquals(arguments, null))
            throw new ArgumentNullException("arguments");

        // The arguments object is unpacked into five values. Its Callback travels with the
        // subscription, and RaiseNotificationEvent later reads it back from the notification's
        // Arguments.
        return InternalSubscribeEvents(arguments.ServerDescriptor, arguments.SubscriptionParameters, arguments.RefreshWhenActive, arguments.Callback, arguments.State);
    }

    public void ChangeEventSubscription(int handle, int notificationRate, [NotNull] AESubscriptionFilter filter, bool active)
    {
        // Check the arguments
        if (notificationRate <= 0)
            throw new ArgumentOutOfRangeException("notificationRate");
        if (ReferenceEquals(filter, null))
            throw new ArgumentNullException("filter");

        InternalChangeEventSubscription(handle, notificationRate, filter, active);
    }

    public void RefreshEventSubscription(int handle)
    {
        // The handle is passed on unchecked; IsKnownEventsSubscriptionHandle can test it first.
        InternalRefreshEventSubscription(handle);
    }

    public void UnsubscribeEvents(int handle)
    {
        InternalUnsubscribeEvents(handle);
    }

    public void UnsubscribeAllEvents()
    {
        InternalUnsubscribeAllEvents();
    }

    [CanBeNull]
    public EasyAENotificationEventArgs[] PullMultipleNotifications(int maximumCount, int millisecondsTimeout)
    {
        // Pulling is not offered by this client, so notifications arrive only through the
        // Notification event or per-subscription callbacks.
        throw new NotSupportedException();
    }

    #region Events
    /// <summary>
    /// This attribute survives compilation only because CODE_ANALYSIS is defined at the top of the
    /// file.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
    public event FailureEventHandler EventingFailure;

    [SpecialName]
    protected void raise_EventingFailure(object value0, FailureEventArgs value1)
    {
        FailureEventHandler handler;

        // The delegate is copied to a local before the null test. If a handler is removed on
        // another thread between the test and the call, the local copy still holds a non-null
        // delegate.
        handler = EventingFailure;
        if (!ReferenceEquals(handler, null))
            handler (value0, value1);
    }

    [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
    [CanBeNull]
    public event EasyAENotificationEventHandler Notification;

    [SpecialName]
    protected void raise_Notification(object value0, EasyAENotificationEventArgs value1)
    {
        EasyAENotificationEventHandler handler;

        // Uses the same local-copy pattern as raise_EventingFailure, for the same reason.
        handler = Notification;
        if (!ReferenceEquals(handler, null))
            handler (value0, value1);
    }
    #endregion

    #endregion

    #region Helper - native methods
    /// <summary>
    /// Both the global module pointer and the engine it yields must be non-null; if either is
    /// missing, AfxThrowInvalidArgException is called.
    /// </summary>
    private static CAEInnerEngine* FindEngine()
    {
        if (NativeModule.gpEasyAbstractModule == null)
            NativeModule.AfxThrowInvalidArgException();
        CEAEAbstractEngine* engine = NativeModule.GetAbstractEngine(NativeModule.gpEasyAbstractModule);
        if (engine == null)
            NativeModule.AfxThrowInvalidArgException();
        // The abstract engine pointer is reinterpreted as the inner engine type, with no runtime
        // check.
        return (CAEInnerEngine*) engine;
    }

    private void InstanceParametersOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
        // The sender and event arguments are ignored; any property change re-applies the whole
        // current instance parameter set.
        UpdateFromInstanceParameters(instanceParametersValue);
    }

    private void IsolatedParametersOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
        UpdateFromIsolatedParameters(isolatedParametersValue);
    }

    private void CheckApiResult(CHResult* hResult, IErrorInfo* pErrorInfo)
    {
        // The HRESULT is read as a signed int, so any value with the top bit set, such as
        // 0x80000000, counts as failure, while 0 and 1 pass. The failure is wrapped as the inner
        // exception of an InvalidOperationException.
        if (*(int*) hResult < 0)
        {
            throw new InvalidOperationException(stringManager.GetString("apiFailure"), GetException(hResult, pErrorInfo));
        }
    }

    private void CheckOpcResult(CHResult* hResult, IErrorInfo* pErrorInfo)
    {
        if (*(int*) hResult < 0)
        {
            // Uses the same sign test as CheckApiResult, but throws an OpcException built from the
            // same inner exception.
            throw OpcException.Create(GetException(hResult, pErrorInfo));
        }
    }

    private void CheckNodeDescriptor(AENodeDescriptor nodeDescriptor)
    {
        // Only descriptors that carry a qualified name are accepted. Any other form produces an
        // OpcException wrapping NotImplementedException.
        if (ReferenceEquals(nodeDescriptor.QualifiedName, null))
        {
            throw OpcException.Create(new NotImplementedException(
                "The qualified name of the A&E node descriptor must be set. Browse paths for OPC-A&E are not yet supported in RawEasyAEClient."));
        }
    }

    private void RaiseNotificationEvent([NotNull] EasyAENotificationEventArgs notificationEventArgs)
    {
        // Check the arguments
        if (ReferenceEquals(notificationEventArgs, null))
            NativeModule.AfxThrowInvalidArgException();
        // Invoke the per-operation callback, if any
        EasyAENotificationEventHandler callback = notificationEventArgs.Arguments.Callback;
        // The per-subscription callback runs before the global Notification event. An exception
        // thrown from it therefore stops the global handlers from seeing this notification.
        if (!ReferenceEquals(callback, null))
            callback(this, notificationEventArgs);
        // Invoke the global handler
        raise_Notification(this, notificationEventArgs);
    }
    #endregion

    #region Helper - non-native methods
    private void UpdateFromIsolatedParameters(EasyAEAdaptableParameters isolatedParameters)
    {
    }
    #endregion

    #region Implementation
    /// <summary>
    /// HandleProcessCorruptedStateExceptions lets catch blocks in this method see corrupted-state
    /// exceptions, such as access violations. The disposing flag is ignored, so disposal and
    /// finalization share one release path.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected void Dispose(bool disposing)
    {
        // Native resources are released on explicit disposal as well as on finalization.
        ReleaseUnmanagedResources();
    }
    #endregion

    #region Event handling
    internal void EventsProcess()
    {
        // The native pump pointer is handed to ProcessPumpEvents; the pump's events are processed
        // in that native call.
        NativeModule.ProcessPumpEvents(m_pInnerPump);
    }
    #endregion

    #region Native member fields
    [NotNull]
    private ResourceManager stringManager;

    private CAEInnerEngine* m_pInnerEngine;

    private uint m_IsolationCookie;

    private CAEInnerPump* m_pInnerPump;

    private CEAEMode* m_pInnerMode;
    #endregion

    #region Member fields
    [NotNull]
    private EasyAEInstanceParameters instanceParametersValue;

    [NotNull]
    private EasyAEAdaptableParameters isolatedParametersValue;
    #endregion

    #region Fields
    private SubscriptionMap* m_pSubscriptions;
    #endregion

    #region Native properties
    /// <summary>
    /// Backing store for PullNotificationQueueCapacity; the property reads and writes it with no
    /// range check.
    /// </summary>
    private int m_PullNotificationQueueCapacity;
    #endregion
}
}
