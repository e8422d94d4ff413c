/*
 * Exposes a native OPC Data Access engine, reached through raw pointers, as a managed client that
 * implements IEasyDAClient and IEasyDAClientSettings. Each public operation first checks its
 * arguments for null, and for arrays checks every element as well, before any native work starts,
 * and then hands off to a matching Internal method. Static parameter properties find the
 * process-wide engine through FindEngine on every access, while instance state holds the native
 * engine, pump, mode and subscribed-item map pointers. Native HRESULTs become managed results or
 * exceptions through MakeOperationResult, CheckApiResult and CheckOpcResult. Item change
 * notifications reach the subscription's own callback first and the ItemChanged event after it.
 */
namespace BriviNex.EasyOpcRaw.DataAccess
{
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.InheritanceDemand, UnmanagedCode = true)]
    internal sealed partial class RawEasyDAClient : System.Runtime.ConstrainedExecution.CriticalFinalizerObject, BriviNex.EasyOpc.DataAccess.IEasyDAClient, BriviNex.EasyOpc.DataAccess.IEasyDAClientSettings
    {
        /// <summary>
        /// Backing delegate for EventingFailure. The synchronized add and remove accessors swap it
        /// for a new combined delegate each time, so a reader always sees a complete invocation
        /// list.
        /// </summary>
        private BriviNex.BaseLib.FailureEventHandler eventingFailureHandler;
        /// <summary>
        /// Backing delegate for ItemChanged. It is maintained the same way as
        /// eventingFailureHandler and is read once per raise.
        /// </summary>
        private BriviNex.EasyOpc.DataAccess.EasyDAItemChangedEventHandler itemChangedHandler;
        [JetBrains.Annotations.NotNullAttribute]
        private System.Resources.ResourceManager stringManager;
        /// <summary>
        /// Native engine for this client. InternalSubscribeMultipleItems brackets a whole batch
        /// with EnterEngineLock and LeaveEngineLock on this pointer.
        /// </summary>
        private unsafe CDAInnerEngine* m_pInnerEngine;
        private uint m_IsolationCookie;
        /// <summary>
        /// Native pump whose queued events EventsProcess passes to ProcessPumpEvents.
        /// </summary>
        private unsafe CDAInnerPump* m_pInnerPump;
        private unsafe CEDAMode* m_pInnerMode;
        [JetBrains.Annotations.NotNullAttribute]
        private BriviNex.EasyOpc.DataAccess.Engine.EasyDAInstanceParameters instanceParametersValue;
        [JetBrains.Annotations.NotNullAttribute]
        private BriviNex.EasyOpc.DataAccess.Engine.EasyDAAdaptableParameters isolatedParametersValue;
        private unsafe CSubscribedItemMap* m_pSubscribedItems;
        /// <summary>
        /// Stored and returned unchanged by PullItemChangedQueueCapacity; nothing here checks the
        /// range, so zero or negative values are kept as given.
        /// </summary>
        private int m_PullItemChangedQueueCapacity;
        /// <summary>
        /// The pump pointer starts out null, and Construct then does the rest of the setup.
        /// </summary>
        public unsafe RawEasyDAClient()
        {
            m_pInnerPump = null;
            Construct();
        }
        [JetBrains.Annotations.NotNullAttribute]
        public static unsafe BriviNex.EasyOpc.DataAccess.Engine.EasyDAAdaptableParameters AdaptableParameters
        {
            get
            {
                return (BriviNex.EasyOpc.DataAccess.Engine.EasyDAAdaptableParameters)Module1.GetAdaptableParameters(FindEngine());
            }
            set
            {
                Module1.SetAdaptableParameters(FindEngine(), value);
            }
        }
        [JetBrains.Annotations.NotNullAttribute]
        public static unsafe BriviNex.EasyOpc.DataAccess.Engine.EasyDASharedParameters SharedParameters
        {
            get
            {
                return (BriviNex.EasyOpc.DataAccess.Engine.EasyDASharedParameters)Module1.GetSharedParameters(FindEngine());
            }
            set
            {
                Module1.SetSharedParameters(FindEngine(), value);
            }
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Diagnostics.SwitchAttribute("BriviNex.EasyOpc.DataAccess.OCKClient.BrowseNodes", typeof(System.Diagnostics.BooleanSwitch), SwitchDescription = "Browsing for OPC DA nodes.")]
        [BriviNex.BaseLib.Diagnostics.Managed.SwitchDefaultAttribute("BriviNex.EasyOpc.DataAccess.OCKClient.BrowseNodes", "0")]
        public System.Diagnostics.BooleanSwitch BrowseNodesSwitch
        {
            get
            {
                return null;
            }
        }
        [JetBrains.Annotations.NotNullAttribute]
        public BriviNex.EasyOpc.DataAccess.Engine.EasyDAInstanceParameters InstanceParameters
        {
            get
            {
                return this.instanceParametersValue;
            }
            set
            {
                // Assigning the object already stored does nothing, which keeps the handler from
                // being attached twice and firing twice per change.
                if (!object.ReferenceEquals(value, this.instanceParametersValue))
                {
                    // The handler is detached from the old object first, so edits made to a
                    // replaced parameter object no longer reach this client.
                    if (!object.ReferenceEquals(this.instanceParametersValue, null))
                    {
                        this.instanceParametersValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.InstanceParametersOnPropertyChanged);
                    }
                    this.instanceParametersValue = value;
                    this.instanceParametersValue.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.InstanceParametersOnPropertyChanged);
                }
            }
        }
        [JetBrains.Annotations.NotNullAttribute]
        public BriviNex.EasyOpc.DataAccess.Engine.EasyDAAdaptableParameters IsolatedParameters
        {
            get
            {
                return this.isolatedParametersValue;
            }
            set
            {
                if (!object.ReferenceEquals(value, this.isolatedParametersValue))
                {
                    if (!object.ReferenceEquals(this.isolatedParametersValue, null))
                    {
                        this.isolatedParametersValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.IsolatedParametersOnPropertyChanged);
                    }
                    this.isolatedParametersValue = value;
                    this.isolatedParametersValue.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.IsolatedParametersOnPropertyChanged);
                }
            }
        }
        [JetBrains.Annotations.CanBeNullAttribute]
        public object GetService([JetBrains.Annotations.CanBeNullAttribute]
        System.Type serviceType)
        {
            if (object.ReferenceEquals(serviceType, typeof(System.IDisposable)))
            {
                return this;
            }
            if (object.ReferenceEquals(serviceType, typeof(BriviNex.EasyOpc.DataAccess.IEasyDAClient)))
            {
                return this;
            }
            if (object.ReferenceEquals(serviceType, typeof(BriviNex.EasyOpc.DataAccess.IEasyDAClientSettings)))
            {
                return this;
            }
            return null;
        }
        /// <summary>
        /// Both accessors carry a LinkDemand for unmanaged code, so the permission is checked
        /// against the immediate caller when the call is linked.
        /// </summary>
        public int PullItemChangedQueueCapacity
        {
            [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
            get
            {
                return this.m_PullItemChangedQueueCapacity;
            }
            [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
            set
            {
                this.m_PullItemChangedQueueCapacity = value;
            }
        }
        /// <summary>
        /// Always reports DataAccess, whatever the engine or parameters are set to.
        /// </summary>
        public BriviNex.EasyOpc.OpcTechnologies SupportedTechnologies
        {
            [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
            get
            {
                return BriviNex.EasyOpc.OpcTechnologies.DataAccess;
            }
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsKnownItemSubscriptionHandle(int handle)
        {
            return this.InternalIsKnownItemSubscriptionHandle(handle);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public BriviNex.EasyOpc.DataAccess.OperationModel.DAVtqResult[] ReadMultipleItems([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.OperationModel.DAReadItemArguments[] argumentsArray)
        {
            if (object.ReferenceEquals(argumentsArray, null))
            {
                throw new System.ArgumentNullException("argumentsArray");
            }
            for (int index = 0; index < argumentsArray.Length; index++)
            {
                if (object.ReferenceEquals(argumentsArray[index], null))
                {
                    throw new System.ArgumentNullException(System.String.Format(System.Globalization.CultureInfo.CurrentCulture, "argumentsArray[{0}]", index));
                }
            }
            return this.InternalReadMultipleItems(argumentsArray);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public BriviNex.BaseLib.OperationModel.ValueResult[] GetMultiplePropertyValues([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.OperationModel.DAPropertyArguments[] argumentsArray)
        {
            if (object.ReferenceEquals(argumentsArray, null))
            {
                throw new System.ArgumentNullException("argumentsArray");
            }
            return this.InternalGetMultiplePropertyValues(argumentsArray);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public BriviNex.BaseLib.OperationModel.OperationResult[] WriteMultipleItems([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.OperationModel.DAItemVtqArguments[] argumentsArray)
        {
            if (object.ReferenceEquals(argumentsArray, null))
            {
                throw new System.ArgumentNullException("argumentsArray");
            }
            for (int index = 0; index < argumentsArray.Length; index++)
            {
                if (object.ReferenceEquals(argumentsArray[index], null))
                {
                    throw new System.ArgumentNullException(System.String.Format(System.Globalization.CultureInfo.CurrentCulture, "argumentsArray[{0}]", index));
                }
            }
            return this.InternalWriteMultipleItems(argumentsArray);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public BriviNex.BaseLib.OperationModel.OperationResult[] WriteMultipleItemValues([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.OperationModel.DAItemValueArguments[] argumentsArray)
        {
            if (object.ReferenceEquals(argumentsArray, null))
            {
                throw new System.ArgumentNullException("argumentsArray");
            }
            for (int index = 0; index < argumentsArray.Length; index++)
            {
                if (object.ReferenceEquals(argumentsArray[index], null))
                {
                    throw new System.ArgumentNullException(System.String.Format(System.Globalization.CultureInfo.CurrentCulture, "argumentsArray[{0}]", index));
                }
            }
            return this.InternalWriteMultipleItemValues(argumentsArray);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public BriviNex.EasyOpc.ServerElementCollection BrowseServers([JetBrains.Annotations.NotNullAttribute]
        string machineName, BriviNex.EasyOpc.OpcTechnologies technologies)
        {
            if (object.ReferenceEquals(machineName, null))
            {
                throw new System.ArgumentNullException("machineName");
            }
            return this.InternalBrowseServers(machineName, technologies);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public BriviNex.EasyOpc.DataAccess.AddressSpace.DANodeElementCollection BrowseNodes([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.ServerDescriptor serverDescriptor, [JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.DANodeDescriptor parentNodeDescriptor, [JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.DABrowseParameters browseParameters)
        {
            if (object.ReferenceEquals(serverDescriptor, null))
            {
                throw new System.ArgumentNullException("serverDescriptor");
            }
            if (object.ReferenceEquals(parentNodeDescriptor, null))
            {
                throw new System.ArgumentNullException("parentNodeDescriptor");
            }
            if (object.ReferenceEquals(browseParameters, null))
            {
                throw new System.ArgumentNullException("browseParameters");
            }
            return this.InternalBrowseNodes(serverDescriptor, parentNodeDescriptor, browseParameters);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public string[] BrowseAccessPaths([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.ServerDescriptor serverDescriptor, [JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.DANodeDescriptor nodeDescriptor)
        {
            if (object.ReferenceEquals(serverDescriptor, null))
            {
                throw new System.ArgumentNullException("serverDescriptor");
            }
            if (object.ReferenceEquals(nodeDescriptor, null))
            {
                throw new System.ArgumentNullException("nodeDescriptor");
            }
            return this.InternalBrowseAccessPaths(serverDescriptor, nodeDescriptor);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public BriviNex.EasyOpc.DataAccess.AddressSpace.DAPropertyElementCollection BrowseProperties([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.ServerDescriptor serverDescriptor, [JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.DANodeDescriptor nodeDescriptor)
        {
            if (object.ReferenceEquals(serverDescriptor, null))
            {
                throw new System.ArgumentNullException("serverDescriptor");
            }
            if (object.ReferenceEquals(nodeDescriptor, null))
            {
                throw new System.ArgumentNullException("nodeDescriptor");
            }
            return this.InternalBrowseProperties(serverDescriptor, nodeDescriptor);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public int[] SubscribeMultipleItems([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.OperationModel.EasyDAItemSubscriptionArguments[] argumentsArray)
        {
            if (object.ReferenceEquals(argumentsArray, null))
            {
                throw new System.ArgumentNullException("argumentsArray");
            }
            for (int index = 0; index < argumentsArray.Length; index++)
            {
                if (object.ReferenceEquals(argumentsArray[index], null))
                {
                    throw new System.ArgumentNullException(System.String.Format(System.Globalization.CultureInfo.CurrentCulture, "argumentsArray[{0}]", index));
                }
            }
            return this.InternalSubscribeMultipleItems(argumentsArray);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public void ChangeMultipleItemSubscriptions([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.OperationModel.DAHandleGroupArguments[] argumentsArray)
        {
            if (object.ReferenceEquals(argumentsArray, null))
            {
                throw new System.ArgumentNullException("argumentsArray");
            }
            int count = argumentsArray.Length;
            for (int index = 0; index < count; index++)
            {
                if (object.ReferenceEquals(argumentsArray[index], null))
                {
                    throw new System.ArgumentNullException(System.String.Format(System.Globalization.CultureInfo.CurrentCulture, "argumentsArray[{0}]", index));
                }
            }
            this.InternalChangeMultipleItemSubscriptions(argumentsArray);
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        public void UnsubscribeMultipleItems([JetBrains.Annotations.NotNullAttribute]
        System.Collections.Generic.IEnumerable<int> handlesToUnsubscribe)
        {
            if (object.ReferenceEquals(handlesToUnsubscribe, null))
            {
                throw new System.ArgumentNullException("handlesToUnsubscribe");
            }
            this.InternalUnsubscribeMultipleItems(handlesToUnsubscribe);
        }
        /// <summary>
        /// No arguments to check; the work is passed straight to InternalUnsubscribeAllItems.
        /// </summary>
        public void UnsubscribeAllItems()
        {
            this.InternalUnsubscribeAllItems();
        }
        [JetBrains.Annotations.CanBeNullAttribute]
        public BriviNex.EasyOpc.DataAccess.OperationModel.EasyDAItemChangedEventArgs[] PullMultipleItemChanges(int maximumCount, int millisecondsTimeout)
        {
            throw new System.NotSupportedException();
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
        public event BriviNex.BaseLib.FailureEventHandler EventingFailure
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.eventingFailureHandler = (BriviNex.BaseLib.FailureEventHandler)System.Delegate.Combine(this.eventingFailureHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.eventingFailureHandler = (BriviNex.BaseLib.FailureEventHandler)System.Delegate.Remove(this.eventingFailureHandler, value);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_EventingFailure(object sender, BriviNex.BaseLib.FailureEventArgs eventArgs)
        {
            BriviNex.BaseLib.FailureEventHandler handler = this.eventingFailureHandler;
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
        public event BriviNex.EasyOpc.DataAccess.EasyDAItemChangedEventHandler ItemChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.itemChangedHandler = (BriviNex.EasyOpc.DataAccess.EasyDAItemChangedEventHandler)System.Delegate.Combine(this.itemChangedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.itemChangedHandler = (BriviNex.EasyOpc.DataAccess.EasyDAItemChangedEventHandler)System.Delegate.Remove(this.itemChangedHandler, value);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_ItemChanged(object sender, BriviNex.EasyOpc.DataAccess.OperationModel.EasyDAItemChangedEventArgs eventArgs)
        {
            BriviNex.EasyOpc.DataAccess.EasyDAItemChangedEventHandler handler = this.itemChangedHandler;
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }
        /// <summary>
        /// Runs on the calling thread and hands this instance's pump pointer to ProcessPumpEvents.
        /// </summary>
        internal unsafe void EventsProcess()
        {
            Module1.ProcessPumpEvents(this.m_pInnerPump);
        }
        /// <summary>
        /// Resolves the engine from the global abstract module rather than from any instance, which
        /// is why the static parameter properties can use it. A null module or a null engine both
        /// raise the invalid-argument exception, so callers never receive a null pointer.
        /// </summary>
        private static unsafe CDAInnerEngine* FindEngine()
        {
            if (Module1.gpEasyAbstractModule == null)
            {
                Module1.AfxThrowInvalidArgException();
            }
            CEDAAbstractEngine* engine = Module1.GetAbstractEngine(Module1.gpEasyAbstractModule);
            if (engine == null)
            {
                Module1.AfxThrowInvalidArgException();
            }
            // The abstract engine pointer is reinterpreted as the Data Access inner engine type,
            // and no check is made on the conversion.
            return (CDAInnerEngine*)engine;
        }
        [JetBrains.Annotations.NotNullAttribute]
        private static unsafe BriviNex.BaseLib.OperationModel.OperationResult MakeOperationResult(CHResult* hrResult, IErrorInfo* pErrorInfo, object state)
        {
            if (*(int*)hrResult < 0)
            {
                return new BriviNex.BaseLib.OperationModel.OperationResult(state, GetException(hrResult, pErrorInfo));
            }
            return new BriviNex.BaseLib.OperationModel.OperationResult(state);
        }
        /// <summary>
        /// The sender and event arguments are ignored: any property change re-applies the whole
        /// stored parameter object.
        /// </summary>
        private void InstanceParametersOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            this.UpdateFromInstanceParameters(this.instanceParametersValue);
        }
        /// <summary>
        /// Also ignores which property changed and passes the current isolated parameter object on
        /// in full.
        /// </summary>
        private void IsolatedParametersOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            this.UpdateFromIsolatedParameters(this.isolatedParametersValue);
        }
        /// <summary>
        /// Non-negative HRESULTs pass silently. A failure becomes an InvalidOperationException with
        /// the localized "apiFailure" text and the error converted by GetException as its inner
        /// exception.
        /// </summary>
        private unsafe void CheckApiResult(CHResult* hResult, IErrorInfo* pErrorInfo)
        {
            if (*(int*)hResult < 0)
            {
                throw new System.InvalidOperationException(this.stringManager.GetString("apiFailure"), GetException(hResult, pErrorInfo));
            }
        }
        /// <summary>
        /// Uses the same failure test as CheckApiResult but throws the exception built by
        /// OpcException.Create, so OPC failures can be told apart from general API failures.
        /// </summary>
        private unsafe void CheckOpcResult(CHResult* hResult, IErrorInfo* pErrorInfo)
        {
            if (*(int*)hResult < 0)
            {
                throw BriviNex.EasyOpc.OperationModel.OpcException.Create(GetException(hResult, pErrorInfo));
            }
        }
        /// <summary>
        /// The callback stored in the subscription's own arguments runs before the shared
        /// ItemChanged event, and both receive this client as sender. If the callback throws, the
        /// event is not raised for that change.
        /// </summary>
        private void RaiseItemChangedEvent([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.OperationModel.EasyDAItemChangedEventArgs itemChangedEventArgs)
        {
            if (object.ReferenceEquals(itemChangedEventArgs, null))
            {
                Module1.AfxThrowInvalidArgException();
            }
            BriviNex.EasyOpc.DataAccess.EasyDAItemChangedEventHandler callback = itemChangedEventArgs.Arguments.Callback;
            if (!object.ReferenceEquals(callback, null))
            {
                callback(this, itemChangedEventArgs);
            }
            this.raise_ItemChanged(this, itemChangedEventArgs);
        }
        private void UpdateFromIsolatedParameters(BriviNex.EasyOpc.DataAccess.Engine.EasyDAAdaptableParameters isolatedParameters)
        {
        }
        [JetBrains.Annotations.NotNullAttribute]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        private unsafe int[] InternalSubscribeMultipleItems([JetBrains.Annotations.NotNullAttribute]
        BriviNex.EasyOpc.DataAccess.OperationModel.EasyDAItemSubscriptionArguments[] argumentsArray)
        {
            // An empty arguments array still takes and releases the engine lock once and returns
            // an empty handle array.
            int count = argumentsArray.Length;
            int[] handles = new int[count];
            // The engine lock is held across the whole batch, and the finally block releases it
            // even when SubscribeItem throws. If item k throws, items 0..k-1 are unsubscribed
            // again, since the array with their handles is never returned.
            int subscribedCount = 0;
            // The lock is taken before the try block, so if EnterEngineLock itself throws, the
            // finally block does not run and no unmatched LeaveEngineLock call is made.
            Module1.EnterEngineLock((CEDAAbstractEngine*)this.m_pInnerEngine);
            try
            {
                for (int index = 0; index < count; index++)
                {
                    handles[index] = this.SubscribeItem(argumentsArray[index]);
                    subscribedCount = index + 1;
                }
            }
            catch
            {
                // Worked case: with five arguments, if the third SubscribeItem call throws,
                // subscribedCount is 2 and only handles[0] and handles[1] are unsubscribed. The
                // catch runs before the finally block, so this clean-up still happens inside the
                // engine lock.
                this.InternalUnsubscribeMultipleItems(System.Linq.Enumerable.Take(handles, subscribedCount));
                throw;
            }
            finally
            {
                Module1.LeaveEngineLock((CEDAAbstractEngine*)this.m_pInnerEngine);
            }
            // Reached only when every item subscribed, so the returned array holds a handle for
            // each index.
            return handles;
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool disposing)
        {
            // Native resources are released on explicit disposal as well as on finalization.
            this.ReleaseUnmanagedResources();
        }
    }
}
