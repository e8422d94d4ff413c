namespace TORRELIO.AnybusNetGateway
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using TORRELIO.Common;
    using postit;
    using postit.abcc;
    using postit.applicationdata;
    using postit.enums;
    using postit.events;
    using postit.gateway;
    using postit.message;
    using postit.network;
    using Properties;

    /// <summary>
    /// Class that is used to initialize and control the Anybus .NET Gateway.
    /// This class is a wrapper for the PostIT .NET Gateway implementing IGateway.
    /// </summary>
    internal class Gateway : IGateway, IDisposable
    {
        #region Subtypes

        /// <summary>
        /// Helper type for event data used when converting values to a byte sequence.
        /// </summary>
        /// <seealso cref="MessageChannel.ValuesToBytesRequested"/>
        private class ValuesToBytesEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the parameter data associated with the values.
            /// </summary>
            public IList<TypeAndCount> ParameterData { get; private set; }

            /// <summary>
            /// Gets the values.
            /// </summary>
            public IList<object> Values { get; private set; }

            /// <summary>
            /// Gets or sets a sequence of bytes.
            /// </summary>
            /// <remarks>
            /// Used by event subscribers to access byte sequences from the publisher.
            /// </remarks>
            public IList<byte> Bytes { get; set; }
            
            /// <summary>
            /// Gets or sets a value indicating whether the event was handled by any subscriber.
            /// </summary>
            /// <remarks>
            /// Used by event subscribers to indicate that they have handled the event. Subscribers should not change the value back to false.
            /// </remarks>
            public bool Handled { get; set; }

            /// <summary>
            /// Initializes a new instance of the ValuesToBytesEventArgs class.
            /// </summary>
            /// <param name="parameterData">
            /// The parameter data.
            /// </param>
            /// <param name="values">
            /// The values.
            /// </param>
            [ContractVerification( true )]
            public ValuesToBytesEventArgs( IList<TypeAndCount> parameterData, IList<object> values )
            {
                Contract.Requires<ArgumentNullException>( parameterData != null, "parameterData" );
                Contract.Requires<ArgumentNullException>( values != null, "values" );
                Contract.Requires<ArgumentException>( parameterData.Count == values.Count, "The number of values must match the number of parameters." );
                Contract.Requires<ArgumentException>( Contract.ForAll( parameterData, item => item != null ), "All entries in parameterData must be non-NULL." );
                Contract.Requires<ArgumentException>( Contract.ForAll( values, item => item != null ), "All entries in values must be non-NULL." );

                this.ParameterData = parameterData;
                this.Values = values;
            }
        }

        /// <summary>
        /// Helper type for event data used when converting a byte sequence to values.
        /// </summary>
        /// <seealso cref="MessageChannel.BytesToValuesRequested"/>
        private class BytesToValuesEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the parameter data associated with the values.
            /// </summary>
            public IList<TypeAndCount> ParameterData { get; private set; }

            /// <summary>
            /// Gets or sets the values.
            /// </summary>
            public IList<object> Values { get; set; }

            /// <summary>
            /// Gets the sequence of bytes.
            /// </summary>
            public IList<byte> Bytes { get; private set; }

            /// <summary>
            /// Gets or sets a value indicating whether the event was handled by any subscriber.
            /// </summary>
            /// <remarks>
            /// Used by event subscribers to indicate that they have handled the event. Subscribers should not change the value back to false.
            /// </remarks>
            public bool Handled { get; set; }

            /// <summary>
            /// Initializes a new instance of the BytesToValuesEventArgs class.
            /// </summary>
            /// <param name="parameterData">
            /// The parameter data.
            /// </param>
            /// <param name="bytes">
            /// The bytes.
            /// </param>
            public BytesToValuesEventArgs( IList<TypeAndCount> parameterData, IList<byte> bytes )
            {
                this.ParameterData = parameterData;
                this.Bytes = bytes;
            }
        }

        /// <summary>
        /// Helper type for a group of ADIs for communicating in one direction.
        /// </summary>
        private class OneDirectionAdis
        {
            /// <summary>
            /// ADI for the current message communication status.
            /// </summary>
            public readonly ApplicationDataInstance<byte> StatusItToPlc;

            /// <summary>
            /// ADI for the current message communication status.
            /// </summary>
            public readonly ApplicationDataInstance<byte> StatusPlcToIt;

            /// <summary>
            /// ADI for the current message type identifier; sometimes null.
            /// </summary>
            public readonly ApplicationDataInstance<ushort> MessageTypeId;

            /// <summary>
            /// ADI for the current message data.
            /// </summary>
            public readonly ApplicationDataInstance<byte> MessageData;

            /// <summary>
            /// Initializes a new instance of the OneDirectionAdis class.
            /// </summary>
            /// <param name="nextAdiIdNumber">
            /// The next ADI identifier number. This field will be incremented by the number of IDs created.
            /// </param>
            /// <param name="addContentId">
            /// A value indicating whether to add an ADI for the content ID.
            /// </param>
            /// <param name="maxMessageLength">
            /// The max message length.
            /// </param>
            public OneDirectionAdis( ref ushort nextAdiIdNumber, bool addContentId, byte maxMessageLength )
            {
                // The ItToPlc group is mapped to the write area and the PlcToIt group to the read
                // area (see Start). In each group StatusItToPlc belongs to the IT to PLC handshake
                // and StatusPlcToIt to the PLC to IT handshake. So ItToPlc.StatusItToPlc is our
                // request flag and PlcToIt.StatusItToPlc the PLC's reply to it.
                // PlcToIt.StatusPlcToIt is the PLC's request and ItToPlc.StatusPlcToIt our
                // acknowledgment of it. IDs are taken in this order: starting at 3 with a type ID
                // ADI gives flags 3 and 4, type ID 5, data 6, and leaves 7 for the next group.
                this.StatusItToPlc = ApplicationDataFactory.NewUnsignedByteInstance( nextAdiIdNumber++, 1 );
                this.StatusPlcToIt = ApplicationDataFactory.NewUnsignedByteInstance( nextAdiIdNumber++, 1 );
                // Only when this direction has more than one message type; with one type no ID is
                // transferred.
                this.MessageTypeId = addContentId ? ApplicationDataFactory.NewUnsignedShortInstance( nextAdiIdNumber++, 1 ) : null;
                this.MessageData = ApplicationDataFactory.NewUnsignedByteInstance( nextAdiIdNumber++, maxMessageLength );
            }
        }
        
        /// <summary>
        /// Type describing a message channel.
        /// </summary>
        private class MessageChannel : IMessageChannel, IDisposable
        {
            /// <summary>
            /// ADI value corresponding to no action at all on one message communication direction.
            /// </summary>
            private const byte StatusFlagNoAction = 0;
            
            /// <summary>
            /// ADI value corresponding to making a message request on one message communication direction.
            /// </summary>
            private const byte StatusFlagRequest = 1;
            
            /// <summary>
            /// ADI value corresponding to acknowledging a message on one message communication direction.
            /// </summary>
            private const byte StatusFlagAcknowledge = 2;

            /// <summary>
            /// Thread synchronization lock that ensures that only one message request is made at any one time.
            /// </summary>
            /// <remarks>
            /// When this lock is set it means no one else is sending a message, and other message sends must wait until the lock is released.
            /// Not very elegant but simple and effective and works in a multithreaded environment.
            /// </remarks>
            private readonly AutoResetEvent singleMessagePostLock;

            /// <summary>
            /// Gateway to which this message channel belongs.
            /// </summary>
            private readonly Gateway containingGateway;

            /// <summary>
            /// Dictionary from message content ID to parameter data for sending messages.
            /// </summary>
            private readonly IDictionary<ushort, IList<TypeAndCount>> sendMessageIdAndTypeCount;

            /// <summary>
            /// Dictionary from message content ID to parameter data and event handler for receiving messages.
            /// </summary>
            private readonly IDictionary<ushort, Tuple<IList<TypeAndCount>, EventHandler<MessageReceivedEventArgs>>> receiveMessageIdTypeCountAndHandler;
            
            /// <summary>
            /// Timer for checking the time it takes for the PLC to acknowledge something by setting the ADI value to zero.
            /// </summary>
            private TimedOperation statusItToPlcAcknowledgeTimer;

            /// <summary>
            /// The ADIs for messages from the PLC to IT.
            /// </summary>
            public readonly OneDirectionAdis PlcToIt;

            /// <summary>
            /// The ADIs for messages from IT to the PLC.
            /// </summary>
            public readonly OneDirectionAdis ItToPlc;

            /// <summary>
            /// Gets a value indicating whether the message channel is active.
            /// </summary>
            public bool IsBusy
            {
                // True from the moment our request flag is raised until a PLC Acknowledge or
                // NoAction, or Flush, clears it.
                get { return this.ItToPlc.StatusItToPlc[ 0 ] != StatusFlagNoAction; }
            }

            /// <summary>
            /// Gets or sets the maximum number of milliseconds to await a response of any kind.
            /// </summary>
            public int MessageAcknowledgmentTimeoutMS { get; set; }

            /// <summary>
            /// Gets the required message length (in bytes) for messages to send.
            /// </summary>
            public int RequiredSendMessageLength { get; private set; }

            /// <summary>
            /// Gets the required message length (in bytes) for messages to receive.
            /// </summary>
            public int RequiredReceiveMessageLength { get; private set; }
            
            /// <summary>
            /// Gets or sets the verbose message for the message channel.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Occurs when a message has been received with a known message type ID.
            /// </summary>
            public event EventHandler<MessageReceivedEventArgs> MessageReceived;

            /// <summary>
            /// Raises the <see cref="MessageReceived"/> event.
            /// </summary>
            /// <param name="e">
            /// The <see cref="MessageReceivedEventArgs"/> instance containing the event data.
            /// </param>
            protected virtual void OnMessageReceived( MessageReceivedEventArgs e )
            {
                // The delegate is copied before the null test, so a handler removed on another
                // thread in between cannot cause a NullReferenceException. Every event raiser here
                // follows the same pattern.
                EventHandler<MessageReceivedEventArgs> handler = Volatile.Read( ref this.MessageReceived );
                if ( handler != null )
                {
                    handler( this, e );
                }
            }

            /// <summary>
            /// Occurs when a message has been received with a non-recognized message type ID.
            /// </summary>
            public event EventHandler<UnexpectedMessageReceivedEventArgs> UnexpectedMessageReceived;

            /// <summary>
            /// Raises the <see cref="UnexpectedMessageReceived"/> event.
            /// </summary>
            /// <param name="e">
            /// The <see cref="UnexpectedMessageReceivedEventArgs"/> instance containing the event data.
            /// </param>
            protected virtual void OnUnexpectedMessageReceived( UnexpectedMessageReceivedEventArgs e )
            {
                EventHandler<UnexpectedMessageReceivedEventArgs> handler = Volatile.Read( ref this.UnexpectedMessageReceived );
                if ( handler != null )
                {
                    handler( this, e );
                }
            }

            /// <summary>
            /// Occurs when values must be converted to a byte sequence before sending a message.
            /// </summary>
            public event EventHandler<ValuesToBytesEventArgs> ValuesToBytesRequested;

            /// <summary>
            /// Raises the <see cref="ValuesToBytesRequested"/> event.
            /// </summary>
            /// <param name="e">
            /// The <see cref="ValuesToBytesEventArgs"/> instance containing the event data.
            /// </param>
            protected virtual void OnValuesToBytesRequested( ValuesToBytesEventArgs e )
            {
                EventHandler<ValuesToBytesEventArgs> handler = Volatile.Read( ref this.ValuesToBytesRequested );
                if ( handler != null )
                {
                    handler( this, e );
                }
            }

            /// <summary>
            /// Occurs when a received byte sequence must be converted to values.
            /// </summary>
            public event EventHandler<BytesToValuesEventArgs> BytesToValuesRequested;

            /// <summary>
            /// Raises the <see cref="BytesToValuesRequested"/> event.
            /// </summary>
            /// <param name="e">
            /// The <see cref="BytesToValuesEventArgs"/> instance containing the event data.
            /// </param>
            protected virtual void OnBytesToValuesRequested( BytesToValuesEventArgs e )
            {
                EventHandler<BytesToValuesEventArgs> handler = Volatile.Read( ref this.BytesToValuesRequested );
                if ( handler != null )
                {
                    handler( this, e );
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MessageChannel"/> class.
            /// </summary>
            /// <param name="containingGateway">
            /// The containing Gateway.
            /// </param>
            /// <param name="sendMessages">
            /// The send messages.
            /// </param>
            /// <param name="receiveMessages">
            /// The receive messages.
            /// </param>
            /// <param name="nextAdiIdNumber">
            /// The next ADI identifier number. This field will be incremented by the number of IDs created.
            /// </param>
            internal MessageChannel( Gateway containingGateway, SendMessageCollection sendMessages, ReceiveMessageCollection receiveMessages, ref ushort nextAdiIdNumber )
                : base()
            {
                Contract.Requires<ArgumentNullException>( containingGateway != null, "containingGateway" );
                Contract.Requires<ArgumentNullException>( sendMessages != null, "sendMessages" );
                Contract.Requires<ArgumentNullException>( receiveMessages != null, "receiveMessages" );

                // Created signalled so the first PostMessage can claim it.
                this.singleMessagePostLock = new AutoResetEvent( true );

                this.containingGateway = containingGateway;
                this.sendMessageIdAndTypeCount = new Dictionary<ushort, IList<TypeAndCount>>();
                this.receiveMessageIdTypeCountAndHandler = new Dictionary<ushort, Tuple<IList<TypeAndCount>, EventHandler<MessageReceivedEventArgs>>>();

                foreach ( Tuple<ushort, ParameterCollection> tuple in sendMessages.GetMessages() )
                {
                    ushort messageTypeId = tuple.Item1;
                    IList<TypeAndCount> parameterData = tuple.Item2.GetTypesAndCounts().ToArray();
                    // Bytes for one message: fieldbus size times count, summed over parameters. A
                    // type of size 2 with count 3 plus one of size 1 with count 4 gives 2*3 + 1*4
                    // = 10. The channel keeps the largest over all send types, so messages of 10
                    // and 6 bytes need a 10-byte data ADI.
                    int messageDataLength = parameterData.Sum( item => AbccTypes.GetFieldbusSizeOfType( item.ParameterType ) * item.ParameterCount );
                    if ( messageDataLength > this.RequiredSendMessageLength )
                    {
                        this.RequiredSendMessageLength = messageDataLength;
                    }

                    // A repeated type ID replaces the earlier entry, but the earlier entry still
                    // counted toward the required length.
                    this.sendMessageIdAndTypeCount[ messageTypeId ] = parameterData;
                }

                foreach ( Tuple<ushort, ParameterCollection, EventHandler<MessageReceivedEventArgs>> tuple in receiveMessages.GetMessages() )
                {
                    ushort messageTypeId = tuple.Item1;
                    IList<TypeAndCount> parameterData = tuple.Item2.GetTypesAndCounts().ToArray();
                    // Same sizing rule as for sending, kept separately because the two directions
                    // can differ in length.
                    int messageDataLength = parameterData.Sum( item => AbccTypes.GetFieldbusSizeOfType( item.ParameterType ) * item.ParameterCount );
                    EventHandler<MessageReceivedEventArgs> handler = tuple.Item3;

                    if ( messageDataLength > this.RequiredReceiveMessageLength )
                    {
                        this.RequiredReceiveMessageLength = messageDataLength;
                    }

                    this.receiveMessageIdTypeCountAndHandler[ messageTypeId ] = Tuple.Create( parameterData, handler );
                }

                // Both directions draw IDs from the same counter, send side first.
                this.ItToPlc = new OneDirectionAdis( ref nextAdiIdNumber, this.sendMessageIdAndTypeCount.Count > 1, ( byte )this.RequiredSendMessageLength );
                this.PlcToIt = new OneDirectionAdis( ref nextAdiIdNumber, this.receiveMessageIdTypeCountAndHandler.Count > 1, ( byte )this.RequiredReceiveMessageLength );

                this.PlcToIt.StatusItToPlc.ValueChanged += this.PlcToIt_StatusItToPlc_ValueChanged;
                this.PlcToIt.StatusPlcToIt.ValueChanged += this.PlcToIt_StatusPlcToIt_ValueChanged;

                this.ItToPlc.StatusItToPlc.ValueChanged += this.ItToPlc_StatusItToPlc_ValueChanged;
                this.ItToPlc.StatusPlcToIt.ValueChanged += this.ItToPlc_StatusPlcToIt_ValueChanged;

                // Used here as a stopwatch; no timeout handler is attached to it.
                this.statusItToPlcAcknowledgeTimer = new TimedOperation( 0 );
            }

            /// <summary>
            /// Finalizes an instance of the <see cref="Gateway.MessageChannel"/> class.
            /// Cleans up unmanaged resources.
            /// </summary>
            ~MessageChannel()
            {
                this.Dispose( false );
            }

            /// <summary>
            /// Releases unmanaged and - optionally - managed resources.
            /// </summary>
            public void Dispose()
            {
                this.Dispose( true );
            }

            /// <summary>
            /// Releases unmanaged and - optionally - managed resources.
            /// </summary>
            /// <param name="disposing">
            /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
            /// </param>
            protected virtual void Dispose( bool disposing )
            {
                if ( disposing )
                {
                    this.singleMessagePostLock.Dispose();
                }
            }

            private void PlcToIt_StatusItToPlc_ValueChanged( object sender, ApplicationDataChangedEventArgs<byte> e )
            {
                // Stops the timer started by our last flag change, so ElapsedMilliseconds covers
                // the time from that change to this PLC reply.
                this.statusItToPlcAcknowledgeTimer.Stop();

                this.containingGateway.GatewayEventLogger.LogEvent(
                    GatewayEventId.AbccIOData_PlcToIt_StatusItToPlcChanged,
                    string.Format( "{0}: The PLC reports that the status flag for messages from IT to PLC changed value to {1}.", this.Name, e.Value ),
                    new byte[] { e.Value } );
                
                List<byte> value = new List<byte>( BitConverter.GetBytes( this.statusItToPlcAcknowledgeTimer.ElapsedMilliseconds ) );
                value.Insert( 0, e.Value );

                this.containingGateway.GatewayEventLogger.LogEvent(
                    GatewayEventId.AbccIOData_ItToPlc_MessageAck,
                    string.Format( "{0}: The PLC acknowledged the messages from IT to PLC by changing the status flag value to {1} after {2}ms.", this.Name, e.Value, this.statusItToPlcAcknowledgeTimer.ElapsedMilliseconds ),
                    value.ToArray() );

                // Reset after both log entries so the next measurement starts from zero.
                this.statusItToPlcAcknowledgeTimer.Reset();
                
                // Both Acknowledge and NoAction from the PLC clear our request flag. A Request
                // value, or anything outside 0 to 2, throws InvalidDataException out of the
                // ValueChanged handler.
                switch ( e.Value )
                {
                    case StatusFlagNoAction:
                    case StatusFlagAcknowledge:
                        this.ItToPlc.StatusItToPlc[ 0 ] = StatusFlagNoAction;
                        break;

                    case StatusFlagRequest:
                    default:
                        throw new InvalidDataException( Common.ExtensionMethods.Format( "Received unexpected IT to PLC status flag value '{0}'.", e.Value ) );
                }

                // We can't release the singleMessagePostLock until the .NET application has seen the status signal go back to LOW.
                // This is done in PostMessage after the lock has been released.
            }

            private void PlcToIt_StatusPlcToIt_ValueChanged( object sender, ApplicationDataChangedEventArgs<byte> e )
            {
                this.containingGateway.GatewayEventLogger.LogEvent(
                    GatewayEventId.AbccIOData_PlcToIt_StatusPlcToItChanged,
                    string.Format( "{0}: The PLC reports that the status flag for messages from IT to PLC changed value to {1}.", this.Name, e.Value ),
                    new byte[] { e.Value } );

                switch ( e.Value )
                {
                    case StatusFlagNoAction:
                        // The PLC dropped its request; clearing our acknowledgment completes the
                        // PLC to IT handshake and lets the PLC raise its next request.
                        this.ItToPlc.StatusPlcToIt[ 0 ] = StatusFlagNoAction;
                        break;

                    case StatusFlagRequest:
                        // The type ID ADI exists only with more than one receive type; otherwise
                        // the single registered type is assumed. With no receive types at all,
                        // First() throws InvalidOperationException.
                        ushort messageTypeId = this.PlcToIt.MessageTypeId != null ? this.PlcToIt.MessageTypeId[ 0 ] : this.receiveMessageIdTypeCountAndHandler.First().Key;
                        Tuple<IList<TypeAndCount>, EventHandler<MessageReceivedEventArgs>> tuple;
                        if ( !this.receiveMessageIdTypeCountAndHandler.TryGetValue( messageTypeId, out tuple ) )
                        {
                            // A handler that takes the unknown message gets it acknowledged like
                            // any other; without one the message is refused.
                            UnexpectedMessageReceivedEventArgs unexpectedMessageReceivedEventArgs = new UnexpectedMessageReceivedEventArgs( messageTypeId, Enumerable.Range( 0, ( int )this.PlcToIt.MessageData.NumberOfElements ).Select( i => this.PlcToIt.MessageData[ i ] ).ToList() );
                            this.OnUnexpectedMessageReceived( unexpectedMessageReceivedEventArgs );
                            if ( !unexpectedMessageReceivedEventArgs.Handled )
                            {
                                throw new InvalidDataException( string.Format( "Unknown message type ID '{0}' received.", messageTypeId ) );
                            }

                            this.ItToPlc.StatusPlcToIt[ 0 ] = StatusFlagAcknowledge;
                            break;
                        }

                        IList<TypeAndCount> parameterData = tuple.Item1;
                        EventHandler<MessageReceivedEventArgs> specificMessageReceivedEventHandler = tuple.Item2;

                        // The whole MessageData ADI is handed over, sized to the longest receive
                        // message. The converter reads only as many bytes as this type's
                        // parameters need.
                        BytesToValuesEventArgs bytesToValuesEventArgs = new BytesToValuesEventArgs( parameterData, Enumerable.Range( 0, ( int )this.PlcToIt.MessageData.NumberOfElements ).Select( i => this.PlcToIt.MessageData[ i ] ).ToList() );
                        this.OnBytesToValuesRequested( bytesToValuesEventArgs );
                        if ( !bytesToValuesEventArgs.Handled )
                        {
                            throw new NotImplementedException( "No converter available for converting a byte sequence to values." );
                        }

                        // The general event is raised before the handler registered for this
                        // specific type ID.
                        MessageReceivedEventArgs messageReceivedEventArgs = new MessageReceivedEventArgs( messageTypeId, bytesToValuesEventArgs.Values );
                        this.OnMessageReceived( messageReceivedEventArgs );

                        if ( specificMessageReceivedEventHandler != null )
                        {
                            specificMessageReceivedEventHandler( this, messageReceivedEventArgs );
                        }

                        // The acknowledgment is set only after both handlers return. An exception
                        // from conversion or from either handler leaves it unset, so the PLC never
                        // sees that message acknowledged.
                        this.ItToPlc.StatusPlcToIt[ 0 ] = StatusFlagAcknowledge;
                        break;

                    case StatusFlagAcknowledge:
                    default:
                        throw new InvalidDataException( string.Format( "Received unexpected PLC to IT status flag value '{0}'.", e.Value ) );
                }
            }

            private void ItToPlc_StatusItToPlc_ValueChanged( object sender, ApplicationDataChangedEventArgs<byte> e )
            {
                // Fires on every change of our request flag, including the clear back to NoAction,
                // so the timer measures from whichever change came last.
                this.statusItToPlcAcknowledgeTimer.Start();

                this.containingGateway.GatewayEventLogger.LogEvent(
                    GatewayEventId.AbccIOData_ItToPlc_StatusItToPlcChanged,
                    string.Format( "{0}: The IT reports that the status flag for messages from IT to PLC changed value to {1}.", this.Name, e.Value ),
                    new byte[] { e.Value } );
            }

            private void ItToPlc_StatusPlcToIt_ValueChanged( object sender, ApplicationDataChangedEventArgs<byte> e )
            {
                this.containingGateway.GatewayEventLogger.LogEvent(
                    GatewayEventId.AbccIOData_ItToPlc_StatusPlcToItChanged,
                    string.Format( "{0}: The IT reports that the status flag for messages from PLC to IT changed value to {1}.", this.Name, e.Value ),
                    new byte[] { e.Value } );
            }

            /// <summary>
            /// Post a message to the PLC from IT.
            /// </summary>
            /// <param name="messageTypeId">
            /// The ID of the parameter data format for the message.
            /// </param>
            /// <param name="values">
            /// The value to send.
            /// </param>
            public void PostMessage( ushort messageTypeId, params object[] values )
            {
                // Operational is reached only after the PLC has echoed the alive counter.
                if ( this.containingGateway.GatewayStatus != GatewayStatus.Operational )
                {
                    throw new InvalidOperationException( "Cannot post a message when the gateway isn't in the Operational state." );
                }

                // The event starts signalled, so WaitOne(0) claims it without blocking. A second
                // caller during a post finds it unsignalled and gets the exception below instead
                // of queueing. The acknowledgment has its own event, so an early acknowledgment
                // cannot release this claim to a second caller.
                if ( this.singleMessagePostLock.WaitOne( 0 ) )
                {
                    ManualResetEvent noActionLock = new ManualResetEvent( false );
                    ManualResetEvent acknowledgeLock = new ManualResetEvent( false );

                    EventHandler<ApplicationDataChangedEventArgs<byte>> waitForNoAction =
                        ( object sender, ApplicationDataChangedEventArgs<byte> e ) =>
                        {
                            // Signals only when the PLC's reply flag (e.Value) and our own request
                            // flag are both at NoAction, the precondition for raising a new
                            // request.
                            if ( e.Value == StatusFlagNoAction && this.ItToPlc.StatusItToPlc[ 0 ] == StatusFlagNoAction )
                            {
                                noActionLock.Set();
                            }
                        };
                    
                    // Fires on the same ValueChanged that PlcToIt_StatusItToPlc_ValueChanged
                    // handles. That handler clears our request flag, while this one sets the
                    // acknowledgment event so the wait below returns. It is attached before the
                    // request flag is raised, so an early acknowledgment cannot be missed.
                    EventHandler<ApplicationDataChangedEventArgs<byte>> waitForAcknowledge =
                        ( object sender, ApplicationDataChangedEventArgs<byte> e ) =>
                        {
                            if ( e.Value == StatusFlagAcknowledge )
                            {
                                acknowledgeLock.Set();
                            }
                        };
                    
                    try
                    {
                        // Try to set the status flags to NO ACTION.
                        if ( this.ItToPlc.StatusItToPlc[ 0 ] == StatusFlagNoAction && this.PlcToIt.StatusItToPlc[ 0 ] == StatusFlagNoAction )
                        {
                            // We are already in NO ACTION from both sides, so no need to set it.
                            noActionLock.Set();
                        }
                        else
                        {
                            // Set our status flag to NO ACTION and wait for the PLC to acknowledge.
                            this.ItToPlc.StatusItToPlc[ 0 ] = StatusFlagNoAction;

                            // Subscribing before the re-check below closes the gap in which the
                            // PLC could reach NoAction between the first test and the
                            // subscription. Whichever path sees both flags at NoAction sets the
                            // manual event, and setting it twice is harmless.
                            this.PlcToIt.StatusItToPlc.ValueChanged += waitForNoAction;

                            // Perhaps the PLC updated the status in the time between the test and adding the lock listener?
                            if ( this.ItToPlc.StatusItToPlc[ 0 ] == StatusFlagNoAction && this.PlcToIt.StatusItToPlc[ 0 ] == StatusFlagNoAction )
                            {
                                noActionLock.Set();
                            }
                        }

                        try
                        {
                            // Read once so the wait and the exception text use the same value even
                            // if the timeout is changed meanwhile. Zero waits without limit.
                            int messageAcknowledgmentTimeoutMS = this.MessageAcknowledgmentTimeoutMS;
                            // A timeout throws before the type ID or data are written, so the PLC
                            // never sees a partly written message.
                            if ( !noActionLock.WaitOne( messageAcknowledgmentTimeoutMS == 0 ? Timeout.Infinite : messageAcknowledgmentTimeoutMS ) )
                            {
                                throw new FieldbusTimeoutException( Common.ExtensionMethods.Format( "The PLC and .NET did not both set the 'No Action' signal for messages to the PLC in {0} milliseconds.", messageAcknowledgmentTimeoutMS ) );
                            }
                        }
                        finally
                        {
                            this.PlcToIt.StatusItToPlc.ValueChanged -= waitForNoAction;
                        }

                        // Ok, we know we are in NO ACTION from both sides. Set up for receiving an acknowledge response message.
                        this.PlcToIt.StatusItToPlc.ValueChanged += waitForAcknowledge;

                        IList<TypeAndCount> parameterData;
                        // An unknown type ID also throws only after the NoAction handshake; the
                        // finally block still releases the lock.
                        if ( !this.sendMessageIdAndTypeCount.TryGetValue( messageTypeId, out parameterData ) )
                        {
                            throw new ArgumentException( string.Format( "Unknown message content ID '{0}'.", messageTypeId ) );
                        }

                        // Fill in the ID in question if applicable. (If no IDs exist on this channel, we don't have an ADI for ID.)
                        if ( this.ItToPlc.MessageTypeId != null )
                        {
                            // The type ID ADI exists only when the channel has more than one send
                            // type; with a single type no ID is transferred.
                            this.ItToPlc.MessageTypeId[ 0 ] = messageTypeId;
                        }

                        // Fill in the data.
                        ValuesToBytesEventArgs eventArgs = new ValuesToBytesEventArgs( parameterData, values );
                        // The gateway's own converter is subscribed at construction. The
                        // ValuesToBytesEventArgs contracts need one non-null value per parameter.
                        // A mismatch throws here, after the NoAction handshake, and the finally
                        // block still unsubscribes and releases the lock.
                        this.OnValuesToBytesRequested( eventArgs );
                        if ( !eventArgs.Handled )
                        {
                            throw new NotImplementedException( "No converter available for converting values to a byte sequence." );
                        }
                        
                        for ( int i = 0; i < eventArgs.Bytes.Count; i++ )
                        {
                            this.ItToPlc.MessageData[ i ] = eventArgs.Bytes[ i ];
                        }

                        // Set the status flag to REQUEST.
                        this.ItToPlc.StatusItToPlc[ 0 ] = StatusFlagRequest;

                        // Await PLC response.
                        // Because we locked both the sending of messages and the singleMessagePostLock no race conditions can occur with the handling of message acknowledge status.
                        int acknowledgmentTimeoutMS = this.MessageAcknowledgmentTimeoutMS;
                        // Returns true once waitForAcknowledge sets the event, which nothing else
                        // sets. Zero waits without limit.
                        if ( !acknowledgeLock.WaitOne( acknowledgmentTimeoutMS == 0 ? Timeout.Infinite : acknowledgmentTimeoutMS ) )
                        {
                            this.containingGateway.GatewayEventLogger.LogEvent(
                                GatewayEventId.AbccIOData_ItToPlc_MessageTimeout,
                                string.Format( "{0}: The PLC did not acknowledge the message in {1}ms.", this.Name, acknowledgmentTimeoutMS ),
                                BitConverter.GetBytes( acknowledgmentTimeoutMS ) );

                            throw new FieldbusTimeoutException( Common.ExtensionMethods.Format( "The PLC did not acknowledge the message in {0} milliseconds.", acknowledgmentTimeoutMS ) );
                        }

                        // Done.
                    }
                    finally
                    {
                        // Removing a handler that was never added does nothing, so this also
                        // covers exits that happen before the acknowledge listener was attached.
                        // Those exits are a NoAction timeout or an unknown type ID.
                        this.PlcToIt.StatusItToPlc.ValueChanged -= waitForAcknowledge;

                        // Release the lock claimed at the top.
                        this.singleMessagePostLock.Set();
                    }
                }
                else
                {
                    throw new InvalidOperationException( "Cannot post a new message when a message already is being sent." );
                }
            }

            /// <summary>
            /// Flush all messages and bail out of waiting for receipt on them.
            /// </summary>
            /// <remarks>
            /// The start signal is removed, but the message is not cancelled, allowing the PLC to still mark it as bad at its leisure.
            /// </remarks>
            public void Flush()
            {
                // Only our request flag is cleared. A PostMessage waiting for acknowledgment keeps
                // waiting until its timeout, since its acknowledgment event is not set here.
                this.ItToPlc.StatusItToPlc[ 0 ] = StatusFlagNoAction;
            }
        }

        #endregion Subtypes

        #region Member Variables

        /// <summary>
        /// Range of the alive counter values.
        /// </summary>
        private const byte AliveCounterMinValue = 1;
        /// <summary>
        /// The alive counter cycles 1 to 99 and never takes 0, e.g. 98, 99, 1, 2.
        /// </summary>
        private const byte AliveCounterMaxValue = 99;

        /// <summary>
        /// Class for building Anybus Communicator gateway connections.
        /// </summary>
        private readonly AbccGatewayBuilder abccGatewayBuilder;

        /// <summary>
        /// The gateway actually being used.
        /// </summary>
        /// <remarks>
        /// Always null after construction until Start is called.
        /// </remarks>
        private AbccGateway abccGateway;

        /// <summary>
        /// Maximum time the gateway should wait for acknowledgment for a given message. Default is '0', meaning infinite time.
        /// </summary>
        private int messageAcknowledgmentTimeoutMS;

        /// <summary>
        /// This field specifies the interval between triggering the <see cref="postit.abcc.AbccIOData"/>.<see cref="postit.gateway.AbccIOData.DoActionForAbccReceivedData">DoActionForAbccReceivedData</see> event.
        /// </summary>
        private byte dataReceiveIntervalCycles;

        /// <summary>
        /// Current status of the gateway.
        /// </summary>
        private GatewayStatus gatewayStatus;

        /// <summary>
        /// The message channels.
        /// </summary>
        private readonly IReadOnlyList<MessageChannel> actualTypeChannels;

        /// <summary>
        /// IT to PLC alive counter.
        /// </summary>
        private readonly ApplicationDataInstance<byte> itToPlcAlive;
        
        /// <summary>
        /// PLC to IT alive counter.
        /// </summary>
        private readonly ApplicationDataInstance<byte> plcToItAlive;

        /// <summary>
        /// Timer for checking the time it takes for the PLC to acknowledge the updated alive counter value.
        /// </summary>
        private TimedOperation aliveAcknowledgeTimer;
        
        /// <summary>
        /// Flag indicating the endian-ness of the connected fieldbus.
        /// </summary>
        private bool FieldbusIsLittleEndian { get; set; }

        /// <summary>
        /// Encoding used for strings used for sending and receiving in messages.
        /// </summary>
        private Encoding stringEncoding;

        #endregion Member Variables

        #region Properties

        /// <summary>
        /// Gets the command TCP port number on the Anybus module.
        /// </summary>
        public int ConnectionPort { get; private set; }
        
        /// <summary>
        /// Gets the message data TCP port number on the Anybus module.
        /// </summary>
        public int MessagePort { get; private set; }

        /// <summary>
        /// Gets the lowest communication object UDP port number on the Anybus module.
        /// </summary>
        public int RemoteDataPort { get; private set; }

        /// <summary>
        /// Gets the lowest communication object UDP port number corresponding to the .NET application.
        /// </summary>
        public int LocalDataPort { get; private set; }

        /// <summary>
        /// Gets or sets the maximum number of milliseconds to await a response of any kind.
        /// </summary>
        public int MessageAcknowledgmentTimeout
        {
            get
            {
                return this.messageAcknowledgmentTimeoutMS;
            }

            set
            {
                // Zero is accepted and negative values fail the contract. A post already waiting
                // keeps the value it read; the next one sees the new value. Zero waits without
                // limit.
                Contract.Requires<ArgumentException>( value >= 0, "The acknowledge timeout may not be negative." );
                this.messageAcknowledgmentTimeoutMS = value;

                // Propagate the information to the channels.
                foreach ( MessageChannel channel in this.actualTypeChannels )
                {
                    channel.MessageAcknowledgmentTimeoutMS = value;
                }
            }
        }
        
        /// <summary>
        /// Gets the current gateway status.
        /// </summary>
        public GatewayStatus GatewayStatus
        {
            get
            {
                return this.gatewayStatus;
            }

            private set
            {
                // Only a real change raises the event. The event data is built before the field is
                // overwritten so it carries the previous status.
                if ( this.gatewayStatus != value )
                {
                    GatewayStatusChangedEventArgs eventArgs = new GatewayStatusChangedEventArgs( value, this.gatewayStatus );
                    this.gatewayStatus = value;
                    this.OnGatewayStatusChanged( eventArgs );
                }
            }
        }

        /// <summary>
        /// Gets or sets the gateway event logger.
        /// </summary>
        public GatewayEventLogger GatewayEventLogger { get; set; }

        /// <summary>
        /// Gets the collection of the current Gateway's MessageChannels.
        /// </summary>
        /// <seealso cref="IMessageChannel"/>
        public IReadOnlyList<IMessageChannel> Channels
        {
            get { return actualTypeChannels; }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Occurs when the <see cref="Gateway"/>'s <see cref="GatewayStatus"/> has been changed.
        /// </summary>
        public event EventHandler<GatewayStatusChangedEventArgs> GatewayStatusChanged;
        
        /// <summary>
        /// Raises the <see cref="GatewayStatusChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="GatewayStatusChangedEventArgs"/> instance containing the event data.
        /// </param>
        protected virtual void OnGatewayStatusChanged( GatewayStatusChangedEventArgs e )
        {
            EventHandler<GatewayStatusChangedEventArgs> handler = Volatile.Read( ref this.GatewayStatusChanged );
            if ( handler != null )
            {
                handler( this, e );
            }

            // Values outside the five known states appear as "Unknown" in the text; the raw bytes
            // still carry the numeric values.
            string oldText = "Unknown";
            switch ( e.OldStatus )
            {
                case GatewayStatus.Disconnected:
                case GatewayStatus.Connected:
                case GatewayStatus.PreOperational:
                case GatewayStatus.Operational:
                case GatewayStatus.Error:
                    oldText = e.OldStatus.ToString();
                    break;
            }

            string newText = "Unknown";
            switch ( e.NewStatus )
            {
                case GatewayStatus.Disconnected:
                case GatewayStatus.Connected:
                case GatewayStatus.PreOperational:
                case GatewayStatus.Operational:
                case GatewayStatus.Error:
                    newText = e.NewStatus.ToString();
                    break;
            }

            this.GatewayEventLogger.LogEvent(
                e.NewStatus == GatewayStatus.Error ? GatewayEventId.Gateway_StateError : GatewayEventId.Gateway_StateChanged,
                string.Format( "The gateway has changed state from {0} to {1}.", oldText, newText ),
                new byte[] { ( byte )e.OldStatus, ( byte )e.NewStatus } );
        }
        
        /// <summary>
        /// Occurs when the <see cref="Gateway"/> has received an acknowledgment that its latest sent heartbeat has been received.
        /// </summary>
        public event EventHandler<HeartbeatAcknowledgedEventArgs> HeartbeatAcknowledged;

        /// <summary>
        /// Raises the <see cref="HeartbeatAcknowledged"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="HeartbeatAcknowledgedEventArgs"/> instance containing the event data.
        /// </param>
        protected virtual void OnHeartbeatAcknowledged( HeartbeatAcknowledgedEventArgs e )
        {
            EventHandler<HeartbeatAcknowledgedEventArgs> handler = Volatile.Read( ref this.HeartbeatAcknowledged );
            if ( handler != null )
            {
                handler( this, e );
            }
        }

        /// <summary>
        /// Occurs when the PLC failed to acknowledge an alive counter increase within a certain time span.
        /// </summary>
        public event EventHandler<TimedOperation.OperationTimedOutEventArgs> AliveAcknowledgeTimeout;

        /// <summary>
        /// Raises the <see cref="AliveAcknowledgeTimeout"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="TimedOperation.OperationTimedOutEventArgs"/> instance containing the event data.
        /// </param>
        protected virtual void OnAliveAcknowledgeTimeout( TimedOperation.OperationTimedOutEventArgs e )
        {
            EventHandler<TimedOperation.OperationTimedOutEventArgs> handler = Volatile.Read( ref this.AliveAcknowledgeTimeout );
            if ( handler != null )
            {
                handler( this, e );
            }
        }

        /// <summary>
        /// Occurs when a <see cref="System.Exception"/> is thrown at the requested of the gateway because of a communication error.
        /// </summary>
        public event EventHandler<ExceptionEventArgs<Exception>> CommunicationException;

        /// <summary>
        /// Raises the <see cref="CommunicationException"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="ExceptionEventArgs&lt;Exception&gt;"/> instance containing the event data.
        /// </param>
        protected virtual void OnCommunicationException( ExceptionEventArgs<Exception> e )
        {
            EventHandler<ExceptionEventArgs<Exception>> handler = Volatile.Read( ref this.CommunicationException );
            if ( handler != null )
            {
                handler( this, e );
            }
        }

        #endregion Events

        #region Construction / Cleanup

        /// <summary>
        /// Initializes a new instance of the <see cref="Gateway"/> class.
        /// </summary>
        /// <param name="gatewayBuilder">
        /// Parameters used for building the gateway.
        /// </param>
        internal Gateway( GatewayBuilder gatewayBuilder )
            : base()
        {
            Contract.Requires<ArgumentNullException>( gatewayBuilder != null, "gatewayBuilder" );
            Contract.Requires<ArgumentException>( gatewayBuilder.MessageAcknowledgmentTimeout >= 0, "Invalid message acknowledgment timeout." );

            this.stringEncoding = Encoding.UTF8;

            // Remember all the variable settings.
            this.messageAcknowledgmentTimeoutMS = gatewayBuilder.MessageAcknowledgmentTimeout;
            this.dataReceiveIntervalCycles = gatewayBuilder.DataReceiveInterval;
            this.ConnectionPort = gatewayBuilder.ConnectionPort;
            this.MessagePort = gatewayBuilder.MessagePort;
            this.RemoteDataPort = gatewayBuilder.RemoteDataPort;
            this.LocalDataPort = gatewayBuilder.LocalDataPort;

            this.gatewayStatus = GatewayStatus.Disconnected;

            // ADI numbers start at 1; the two alive counters take 1 and 2 and the channels
            // continue from 3.
            ushort nextAdiIdNumber = 1;

            this.itToPlcAlive = ApplicationDataFactory.NewUnsignedByteInstance( nextAdiIdNumber++, 1 );
            this.plcToItAlive = ApplicationDataFactory.NewUnsignedByteInstance( nextAdiIdNumber++, 1 );
            // The counter starts at the low end of its range, never at 0.
            this.itToPlcAlive[ 0 ] = AliveCounterMinValue;
            // ValueRead starts the acknowledge timer when the value is taken for sending;
            // ValueChanged on the PLC copy detects the echo.
            this.itToPlcAlive.ValueRead += this.itToPlcAlive_ValueRead;
            this.plcToItAlive.ValueChanged += this.plcToItAlive_ValueChanged;

            this.actualTypeChannels = new ReadOnlyCollection<MessageChannel>(
                gatewayBuilder.ChannelMessages.Select(
                    ( tuple, index ) =>
                    {
                        // ToList forces the lazy Select to run once, in order, so channels get
                        // consecutive ADI numbers from the captured nextAdiIdNumber. Enumerating
                        // the Select again would build new channels with new numbers.
                        MessageChannel channel = new MessageChannel( this, tuple.Item1, tuple.Item2, ref nextAdiIdNumber );
                        channel.ValuesToBytesRequested += this.channel_ValuesToBytesRequested;
                        channel.BytesToValuesRequested += this.channel_BytesToValuesRequested;
                        // Copied from the builder here; later changes go through the
                        // MessageAcknowledgmentTimeout setter.
                        channel.MessageAcknowledgmentTimeoutMS = gatewayBuilder.MessageAcknowledgmentTimeout;
                        channel.Name = string.Format( "Channel #{0}", index );

                        return channel;
                    } )
                .ToList() );

            this.abccGatewayBuilder = new AbccGatewayBuilder();

            this.abccGatewayBuilder.RemoteAddress = gatewayBuilder.GatewayAddress;
            this.abccGatewayBuilder.GatewayCommandChannelRemotePort = gatewayBuilder.ConnectionPort;
            this.abccGatewayBuilder.AbccMessageChannelRemotePort = gatewayBuilder.MessagePort;
            this.abccGatewayBuilder.AbccProcessDataChannelLocalPort = gatewayBuilder.LocalDataPort;
            this.abccGatewayBuilder.AbccProcessDataChannelRemotePort = gatewayBuilder.RemoteDataPort;

            this.abccGatewayBuilder.GatewayHeartbeatTimeout = gatewayBuilder.GatewayHeartbeatTimeout;
            this.abccGatewayBuilder.HeartbeatInterval = gatewayBuilder.HeartbeatInterval;
            this.abccGatewayBuilder.AbccSendProcessDataInterval = gatewayBuilder.DataSendInterval;
            // Needs RemoteAddress assigned above. It must exist before Start, because every status
            // change is logged through it.
            this.GatewayEventLogger = new GatewayEventLogger( this.abccGatewayBuilder.RemoteAddress );
            this.abccGatewayBuilder.MessageResponseTimeout = gatewayBuilder.MessageAcknowledgmentTimeout;
            this.abccGatewayBuilder.AliveAcknowledgmentTimeout = gatewayBuilder.AliveAcknowledgmentTimeout;
            // Its timeout handler is attached only while the gateway is Operational; see
            // plcToItAlive_ValueChanged.
            this.aliveAcknowledgeTimer = new TimedOperation( gatewayBuilder.AliveAcknowledgmentTimeout );
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="Gateway"/> class.
        /// Cleans up unmanaged resources.
        /// </summary>
        ~Gateway()
        {
            this.Dispose( false );
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // The connection is stopped before each channel's post lock is disposed.
                this.Stop();

                foreach ( MessageChannel channel in this.actualTypeChannels )
                {
                    channel.Dispose();
                }
            }
        }

        #endregion Construction / Cleanup

        #region Functions

        /// <summary>
        /// Start the gateway application.
        /// Implicitly connects to the Anybus Communicator on the address that was specified when constructing this object.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the Gateway has already been started and not stopped again properly.
        /// </exception>
        /// <exception cref="GatewayCommunicationException">
        /// There was a problem connecting to the gateway.
        /// </exception>
        /// <exception cref="FieldbusCommunicationException">
        /// There was a problem communicating with the gateway.
        /// </exception>
        public void Start()
        {
            // A non-null abccGateway means started. Stop sets it back to null, so Start can run
            // again after Stop or after a failed Start.
            if ( this.abccGateway != null )
            {
                throw new InvalidOperationException( "The gateway is already started." );
            }

            try
            {
                this.abccGateway = this.abccGatewayBuilder.Build();

                this.abccGateway.HeartbeatAcknowledged += this.abccGateway_HeartbeatAcknowledged;
                this.abccGateway.CommunicationError += this.abccGateway_CommunicationError;
                this.abccGateway.Abcc.StateChanged += this.abccGateway_Abcc_StateChanged;

                this.abccGateway.AbccIODataInstance.SetTriggerCondition( this.dataReceiveIntervalCycles );

                // Read before any message is converted; both converters use it to order multi-byte
                // values.
                this.FieldbusIsLittleEndian = NetworkInstance.LittleEndianDataFormat == this.abccGateway.Abcc.NetworkInstance.GetDataFormat();

                NetworkType networkType = this.abccGateway.Abcc.NetworkInstance.GetNetworkType();

                // Where mapping is not supported, message data ADIs are still registered but left
                // out of the process data image and out of the size totals below.
                bool mapMessageData = this.NetworkSupportsMappingMessageData( networkType );

                // Registration and mapping follow the ADI numbering: alive counters first, then
                // per channel the IT to PLC group and the PLC to IT group. What is mapped here
                // must match what the totals below count.
                this.abccGateway.Abcc.ApplicationData.Register( this.itToPlcAlive );
                this.abccGateway.Abcc.NetworkInstance.MapAdiWriteArea( this.itToPlcAlive );

                this.abccGateway.Abcc.ApplicationData.Register( this.plcToItAlive );
                this.abccGateway.Abcc.NetworkInstance.MapAdiReadArea( this.plcToItAlive );

                foreach ( MessageChannel channel in this.actualTypeChannels )
                {
                    this.abccGateway.Abcc.ApplicationData.Register( channel.ItToPlc.StatusItToPlc );
                    this.abccGateway.Abcc.NetworkInstance.MapAdiWriteArea( channel.ItToPlc.StatusItToPlc );

                    this.abccGateway.Abcc.ApplicationData.Register( channel.ItToPlc.StatusPlcToIt );
                    this.abccGateway.Abcc.NetworkInstance.MapAdiWriteArea( channel.ItToPlc.StatusPlcToIt );

                    if ( channel.ItToPlc.MessageTypeId != null )
                    {
                        this.abccGateway.Abcc.ApplicationData.Register( channel.ItToPlc.MessageTypeId );
                        this.abccGateway.Abcc.NetworkInstance.MapAdiWriteArea( channel.ItToPlc.MessageTypeId );
                    }

                    this.abccGateway.Abcc.ApplicationData.Register( channel.ItToPlc.MessageData );
                    if ( mapMessageData )
                    {
                        this.abccGateway.Abcc.NetworkInstance.MapAdiWriteArea( channel.ItToPlc.MessageData );
                    }

                    this.abccGateway.Abcc.ApplicationData.Register( channel.PlcToIt.StatusItToPlc );
                    this.abccGateway.Abcc.NetworkInstance.MapAdiReadArea( channel.PlcToIt.StatusItToPlc );

                    this.abccGateway.Abcc.ApplicationData.Register( channel.PlcToIt.StatusPlcToIt );
                    this.abccGateway.Abcc.NetworkInstance.MapAdiReadArea( channel.PlcToIt.StatusPlcToIt );

                    if ( channel.PlcToIt.MessageTypeId != null )
                    {
                        this.abccGateway.Abcc.ApplicationData.Register( channel.PlcToIt.MessageTypeId );
                        this.abccGateway.Abcc.NetworkInstance.MapAdiReadArea( channel.PlcToIt.MessageTypeId );
                    }

                    this.abccGateway.Abcc.ApplicationData.Register( channel.PlcToIt.MessageData );
                    if ( mapMessageData )
                    {
                        this.abccGateway.Abcc.NetworkInstance.MapAdiReadArea( channel.PlcToIt.MessageData );
                    }
                }

                // Bytes written to the PLC: alive counter plus, per channel, two flags, the type
                // ID when present and the data when mapped. With byte-sized flags, one channel, no
                // type ID and 10 data bytes: 1 + 1 + 1 + 10 = 13.
                int totalSize = this.itToPlcAlive.DataType.Size * this.itToPlcAlive.NumberOfElements + this.actualTypeChannels.Sum(
                    item =>
                    item.ItToPlc.StatusItToPlc.DataType.Size * item.ItToPlc.StatusItToPlc.NumberOfElements
                    + item.ItToPlc.StatusPlcToIt.DataType.Size * item.ItToPlc.StatusPlcToIt.NumberOfElements
                    + ( item.ItToPlc.MessageTypeId != null ? item.ItToPlc.MessageTypeId.DataType.Size * item.ItToPlc.MessageTypeId.NumberOfElements : 0 )
                    + ( mapMessageData ? item.ItToPlc.MessageData.DataType.Size * item.ItToPlc.MessageData.NumberOfElements : 0 ) );
                // Same sum for the read direction. Type ID presence and data length depend on the
                // receive types, so the two totals can differ.
                int totalSizeToIt = this.plcToItAlive.DataType.Size * this.plcToItAlive.NumberOfElements + this.actualTypeChannels.Sum(
                    item =>
                    item.PlcToIt.StatusItToPlc.DataType.Size * item.PlcToIt.StatusItToPlc.NumberOfElements
                    + item.PlcToIt.StatusPlcToIt.DataType.Size * item.PlcToIt.StatusPlcToIt.NumberOfElements
                    + ( item.PlcToIt.MessageTypeId != null ? item.PlcToIt.MessageTypeId.DataType.Size * item.PlcToIt.MessageTypeId.NumberOfElements : 0 )
                    + ( mapMessageData ? item.PlcToIt.MessageData.DataType.Size * item.PlcToIt.MessageData.NumberOfElements : 0 ) );

                this.abccGateway.AbccIODataInstance.SetReadProcessDataSize( ( ushort )totalSizeToIt );
                this.abccGateway.AbccIODataInstance.SetWriteProcessDataSize( ( ushort )totalSize );
                
                // Connected here, before setup completes; later states come from ABCC state
                // changes, and Operational only from the alive counter echo.
                this.GatewayStatus = GatewayStatus.Connected;

                // Marked complete only after every ADI is registered and mapped and both process
                // data sizes are set.
                this.abccGateway.Abcc.AnybusInstance.SetSetupComplete( true );

                // Same fields as the text below, in the same order, each as BitConverter bytes in
                // the machine's byte order.
                IEnumerable<byte> value =
                    new byte[ 0 ].Concat( BitConverter.GetBytes( this.abccGatewayBuilder.AbccMessageChannelRemotePort ) )
                    .Concat( BitConverter.GetBytes( this.abccGatewayBuilder.AbccProcessDataChannelLocalPort ) )
                    .Concat( BitConverter.GetBytes( this.abccGatewayBuilder.AbccProcessDataChannelRemotePort ) )
                    .Concat( BitConverter.GetBytes( this.abccGatewayBuilder.AbccSendProcessDataInterval ) )
                    .Concat( BitConverter.GetBytes( this.abccGatewayBuilder.AliveAcknowledgmentTimeout ) )
                    .Concat( BitConverter.GetBytes( this.abccGatewayBuilder.GatewayCommandChannelRemotePort ) )
                    .Concat( BitConverter.GetBytes( this.abccGatewayBuilder.GatewayHeartbeatTimeout ) )
                    .Concat( BitConverter.GetBytes( this.abccGatewayBuilder.HeartbeatInterval ) )
                    .Concat( BitConverter.GetBytes( this.abccGatewayBuilder.MessageResponseTimeout ) );

                this.GatewayEventLogger.LogEvent(
                    GatewayEventId.Gateway_Configuration,
                    string.Format( "Configuration:\r\n\r\n" ) +
                    string.Format("AbccMessageChannelRemotePort: {0}\r\n", this.abccGatewayBuilder.AbccMessageChannelRemotePort) +
                    string.Format("AbccProcessDataChannelLocalPort: {0}\r\n", this.abccGatewayBuilder.AbccProcessDataChannelLocalPort) +
                    string.Format("AbccProcessDataChannelRemotePort: {0}\r\n", this.abccGatewayBuilder.AbccProcessDataChannelRemotePort) +
                    string.Format("AbccSendProcessDataInterval: {0}\r\n", this.abccGatewayBuilder.AbccSendProcessDataInterval) +
                    string.Format("AliveAcknowledgmentTimeout: {0}\r\n", this.abccGatewayBuilder.AliveAcknowledgmentTimeout) +
                    string.Format("GatewayCommandChannelRemotePort: {0}\r\n", this.abccGatewayBuilder.GatewayCommandChannelRemotePort) +
                    string.Format("GatewayHeartbeatTimeout: {0}\r\n", this.abccGatewayBuilder.GatewayHeartbeatTimeout) +
                    string.Format("HeartbeatInterval: {0}\r\n", this.abccGatewayBuilder.HeartbeatInterval) +
                    string.Format("MessageResponseTimeout: {0}", this.abccGatewayBuilder.MessageResponseTimeout),
                    value.ToArray() );
            }
            catch ( Exception exception )
            {
                // Tears down a partly built gateway and sets Disconnected, so a later Start is not
                // rejected. SocketException and ErrorResponseException are wrapped; anything else
                // is rethrown with its original stack.
                this.Stop();

                if ( exception is SocketException )
                {
                    throw new GatewayCommunicationException( "There was a problem connecting to the gateway.", exception );
                }
                else if ( exception is ErrorResponseException )
                {
                    throw new FieldbusCommunicationException( "There was a problem communicating with the gateway.", exception );
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Stop the gateway application.
        /// Implicitly disconnects from the Anybus Communicator on the address that was specified when constructing this object.
        /// </summary>
        public void Stop()
        {
            // Status goes to Disconnected first, raising GatewayStatusChanged only if it changed.
            // Before Start or on a second call, only the status is touched.
            this.GatewayStatus = GatewayStatus.Disconnected;

            if ( this.abccGateway != null )
            {
                this.abccGateway.Dispose();

                // Unwire events.
                this.aliveAcknowledgeTimer.OperationTimedOut -= this.plcToItAlive_AliveAcknowledgeTimeout;
                this.abccGateway.Abcc.StateChanged -= this.abccGateway_Abcc_StateChanged;
                this.abccGateway.CommunicationError -= this.abccGateway_CommunicationError;

                // Null marks the gateway as stopped for Start and Reset.
                this.abccGateway = null;
            }
        }

        /// <summary>
        /// Resets the Anybus Communicator module.
        /// </summary>
        /// <remarks>
        /// This method must only be called when the Gateway is connected.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the gateway is not in the proper state to perform the operation, i.e. the gateway must be connected prior to calling this method.
        /// </exception>
        /// <exception cref="FieldbusCommunicationException">
        /// There was an error sending or receiving data to/from the Anybus Communicator.
        /// </exception>
        public void Reset()
        {
            // Only requires that Start succeeded; the status value is not checked.
            if ( this.abccGateway == null )
            {
                throw new InvalidOperationException( "The gateway must be started." );
            }

            try
            {
                this.abccGateway.BridgeObject.ResetMountedModule();
            }
            catch ( SocketException exception )
            {
                throw new GatewayCommunicationException( "There was a problem connecting to the gateway.", exception );
            }
            catch ( ErrorResponseException exception )
            {
                throw new FieldbusCommunicationException( "There was a problem communicating with the gateway.", exception );
            }
        }

        /// <summary>
        /// Handler for a the postit.gateway <code>HeartbeatAcknowledged</code> event. This event is fired in response to a heartbeat received from the Anybus Communicator.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data</param>
        private void abccGateway_HeartbeatAcknowledged( object sender, postit.gateway.HeartbeatAcknowledgedEventArgs e )
        {
            // Late acknowledgments are logged; the event below is raised for every acknowledgment.
            if ( e.ElapsedTime.TotalMilliseconds > Settings.Default.LateResponseWarningThresholdMilliseconds )
            {
                List<byte> value = new List<byte>( BitConverter.GetBytes( e.ElapsedTime.TotalMilliseconds ) );

                this.GatewayEventLogger.LogEvent(
                    GatewayEventId.AbccCommand_HeartbeatLateAck,
                    string.Format("The gateway acknowledged the heartbeat after {0} ms.", e.ElapsedTime.TotalMilliseconds),
                    value.ToArray() );
            }

            // Receive time is send time plus elapsed; a heartbeat sent at t and acknowledged 40 ms
            // later gives t + 40 ms.
            this.OnHeartbeatAcknowledged( new HeartbeatAcknowledgedEventArgs( e.SendTime, e.SendTime.Add( e.ElapsedTime ) ) );
        }

        /// <summary>
        /// Handler for a the postit.gateway <code>CommunicationError</code> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data</param>
        /// <exception cref="ArgumentNullException">
        /// Invalid <paramref name="sender"/> and/or <paramref name="e"/>.
        /// </exception>
        private void abccGateway_CommunicationError( object sender, ExceptionEventArgs e )
        {
            Contract.Requires<ArgumentNullException>( sender != null, "sender" );
            Contract.Requires<ArgumentNullException>( e != null, "e" );

            // Subscribers see the exception before the status turns Disconnected. The underlying
            // gateway is not stopped here, so abccGateway stays non-null and Start still refuses
            // until Stop is called.
            this.OnCommunicationException( new ExceptionEventArgs<Exception>( e.Exception ) );

            this.GatewayStatus = GatewayStatus.Disconnected;
        }

        private void abccGateway_Abcc_StateChanged( object sender, AbccStateChangedEventArgs e )
        {
            GatewayEventId gatewayEventId = GatewayEventId.AbccMessage_StateChanged;
            // ERROR and EXCEPTION both map to Error and differ only in the logged event ID. Every
            // state other than PROCESS_ACTIVE maps to Connected.
            if ( e.CurrentState == State.ERROR )
            {
                this.GatewayStatus = GatewayStatus.Error;
                gatewayEventId = GatewayEventId.AbccMessage_StateError;
            }
            else if ( e.CurrentState == State.EXCEPTION )
            {
                this.GatewayStatus = GatewayStatus.Error;
                gatewayEventId = GatewayEventId.AbccMessage_StateException;
            }
            else if ( e.CurrentState == State.PROCESS_ACTIVE )
            {
                // PROCESS_ACTIVE reaches only PreOperational; Operational additionally needs the
                // PLC to echo the alive counter.
                this.GatewayStatus = GatewayStatus.PreOperational;
            }
            else
            {
                this.GatewayStatus = GatewayStatus.Connected;
            }

            this.GatewayEventLogger.LogEvent(
                gatewayEventId,
                string.Format( "ABCC state changed from {0} to {1}.", e.PreviousState, e.CurrentState ),
                new byte[] { ( byte )e.PreviousState, ( byte )e.CurrentState } );
        }

        private void plcToItAlive_ValueChanged( object sender, ApplicationDataChangedEventArgs<byte> e )
        {
            // The PLC acknowledges by echoing our counter; any other value is ignored.
            if ( this.plcToItAlive[ 0 ] == this.itToPlcAlive[ 0 ] )
            {
                // The first echo while PreOperational enters Operational and attaches the timeout
                // handler. The status test keeps the handler from being attached twice.
                if ( this.GatewayStatus == GatewayStatus.PreOperational )
                {
                    this.GatewayStatus = GatewayStatus.Operational;
                    // Removed first: leaving Operational through a state change, not a timeout,
                    // leaves it attached.
                    this.aliveAcknowledgeTimer.OperationTimedOut -= this.plcToItAlive_AliveAcknowledgeTimeout;
                    this.aliveAcknowledgeTimer.OperationTimedOut += this.plcToItAlive_AliveAcknowledgeTimeout;
                }

                if ( this.aliveAcknowledgeTimer.ElapsedMilliseconds > Settings.Default.LateResponseWarningThresholdMilliseconds )
                {
                    List<byte> value = new List<byte>( BitConverter.GetBytes( this.aliveAcknowledgeTimer.ElapsedMilliseconds ) );
                    value.Insert( 0, this.itToPlcAlive[ 0 ] );

                    this.GatewayEventLogger.LogEvent(
                        GatewayEventId.AbccIOData_AliveLateAck,
                        string.Format( "The PLC acknowledged the alive counter value {0} after {1} ms.", this.itToPlcAlive[ 0 ], this.aliveAcknowledgeTimer.ElapsedMilliseconds ),
                        value.ToArray() );
                }

                // Roll over from 99 to 1.
                if ( this.itToPlcAlive[ 0 ] >= AliveCounterMaxValue )
                {
                    this.itToPlcAlive[ 0 ] = AliveCounterMinValue;
                }
                else
                {
                    this.itToPlcAlive[ 0 ]++;
                }

                // Reset after the echo so timing for the new value starts fresh on its next read.
                this.aliveAcknowledgeTimer.Reset();
            }
        }

        private void itToPlcAlive_ValueRead( object sender, ApplicationDataReadEventArgs<byte> e )
        {
            // Runs on every read of the counter for sending.
            this.aliveAcknowledgeTimer.Start();
        }

        private void plcToItAlive_AliveAcknowledgeTimeout( object sender, TimedOperation.OperationTimedOutEventArgs e )
        {
            // PLC hasn't changed their alive counter for a certain period of time. Indicate process data communication timeout.
            List<byte> value = new List<byte>( BitConverter.GetBytes( this.aliveAcknowledgeTimer.ElapsedMilliseconds ) );
            value.Insert( 0, this.itToPlcAlive[ 0 ] );

            this.GatewayEventLogger.LogEvent(
                GatewayEventId.AbccIOData_AliveTimeout,
                string.Format( "The PLC failed to acknowledge the alive counter value {0} after {1} ms.", this.itToPlcAlive[ 0 ], this.aliveAcknowledgeTimer.ElapsedMilliseconds ),
                value.ToArray() );

            // Change gateway status off Operational.
            if ( this.GatewayStatus == GatewayStatus.Operational )
            {
                // Dropping to PreOperational detaches this handler, so one timeout is reported per
                // Operational period. The next echo re-enters Operational and attaches it again.
                this.GatewayStatus = GatewayStatus.PreOperational;
                this.aliveAcknowledgeTimer.OperationTimedOut -= this.plcToItAlive_AliveAcknowledgeTimeout;
            }

            this.OnAliveAcknowledgeTimeout( new TimedOperation.OperationTimedOutEventArgs( e.Timeout ) );
        }

        private void channel_ValuesToBytesRequested( object sender, ValuesToBytesEventArgs e )
        {
            List<byte> bytes = new List<byte>();
            for ( int pi = 0; pi < e.Values.Count; pi++ )
            {
                TypeAndCount tc = e.ParameterData[ pi ];
                object value = e.Values[ pi ];

                // For char and string, ParameterCount is a byte length, not a character count. The
                // value is UTF-8 encoded and zero-padded to exactly ParameterCount bytes. "AB"
                // with count 5 gives 0x41 0x42 0 0 0, while "é" needs two bytes, so a count of 1
                // rejects it.
                if ( tc.ParameterType == typeof( char ) ||tc.ParameterType == typeof( string ) )
                {
                    // Encode char/string (aka. in-ADI strings).
                    List<byte> bytesPerString = new List<byte>( tc.ParameterCount );
                    if ( value.GetType() == typeof( string ) )
                    {
                        bytesPerString.AddRange( this.stringEncoding.GetBytes( ( string )value ) );
                    }
                    else if ( value.GetType() == typeof( char ) )
                    {
                        bytesPerString.AddRange( this.stringEncoding.GetBytes( new[] { ( char )value } ) );
                    }
                    else
                    {
                        IEnumerable<char> charEnumerable = value as IEnumerable<char>;

                        if ( charEnumerable != null )
                        {
                            bytesPerString.AddRange( this.stringEncoding.GetBytes( charEnumerable.ToArray() ) );
                        }
                        else
                        {
                            throw new InvalidDataException( string.Format( "Expected a string, char or char enumeration; found type {0}.", value.GetType() ) );
                        }
                    }

                    // An encoding longer than the space is rejected, not truncated.
                    if ( bytesPerString.Count > tc.ParameterCount )
                    {
                        throw new InvalidOperationException( Common.ExtensionMethods.Format( "Cannot add a string of {0} bytes into an ADI with space for {1} bytes.", bytesPerString.Count, tc.ParameterCount ) );
                    }

                    while ( bytesPerString.Count < tc.ParameterCount )
                    {
                        bytesPerString.Add( 0 );
                    }

                    bytes.AddRange( bytesPerString );
                }
                else
                {
                    // Other types use the fieldbus byte order read in Start.
                    bytes.AddRange( AbccTypes.ConvertToBytes( value, this.FieldbusIsLittleEndian ) );
                }
            }

            // Handled tells PostMessage a converter ran; without it PostMessage throws
            // NotImplementedException.
            e.Bytes = bytes;
            e.Handled = true;
        }

        private void channel_BytesToValuesRequested( object sender, BytesToValuesEventArgs e )
        {
            e.Values = new List<object>( e.ParameterData.Count );
            int byteIndex = 0;

            foreach ( TypeAndCount tc in e.ParameterData )
            {
                Type parameterType = tc.ParameterType;
                IList<object> valuesPerParameter = new object[ tc.ParameterCount ];
                bool specialEncodingHandling = parameterType == typeof( string ) || parameterType == typeof( char );

                for ( int fi = 0; fi < tc.ParameterCount; fi++ )
                {
                    // Each element takes GetFieldbusSizeOfType bytes starting at byteIndex.
                    // byteIndex runs across all parameters in declaration order, so the layout
                    // must match the sender's.
                    IList<byte> listSegment = new ListSegment<byte>( e.Bytes, byteIndex, AbccTypes.GetFieldbusSizeOfType( parameterType ) );
                    // Char and string elements are read as raw bytes and decoded together below.
                    valuesPerParameter[ fi ] = AbccTypes.ConvertFromBytes( listSegment, specialEncodingHandling ? typeof( byte ) : parameterType, this.FieldbusIsLittleEndian );

                    byteIndex += AbccTypes.GetFieldbusSizeOfType( parameterType );
                }

                if ( specialEncodingHandling )
                {
                    // Zero padding decodes to '\0' characters, so string values keep their padding
                    // up to the full byte length.
                    string s = this.stringEncoding.GetString( valuesPerParameter.Cast<byte>().ToArray() );

                    if ( parameterType == typeof( string ) )
                    {
                        e.Values.Add( s );
                    }
                    else
                    {
                        if ( tc.ParameterCount == 1 )
                        {
                            e.Values.Add( s.First() );
                        }
                        else
                        {
                            // We must pad the string if it is too short...
                            char[] arrayWithCorrectLength = new char[ tc.ParameterCount ];
                            for ( int i = 0; i < arrayWithCorrectLength.Count(); i++ )
                            {
                                // Multi-byte sequences decode to fewer chars than bytes, so the
                                // array is padded with '\0' up to ParameterCount. The bytes of "é"
                                // plus one zero byte (3 bytes) decode to two chars and get one
                                // more '\0'.
                                arrayWithCorrectLength[ i ] = i < s.Count() ? s[ i ] : '\0';
                            }

                            e.Values.Add( arrayWithCorrectLength );
                        }
                    }
                }
                else
                {
                    // Single-element parameters are returned unwrapped; larger counts come back as
                    // an object array.
                    if ( tc.ParameterCount == 1 )
                    {
                        e.Values.Add( valuesPerParameter.First() );
                    }
                    else
                    {
                        e.Values.Add( valuesPerParameter );
                    }
                }
            }

            e.Handled = true;
        }

        private bool NetworkSupportsMappingMessageData( NetworkType networkType )
        {
            // This check is necessary because certain network types do not allow mapping objects of length zero.
            if ( networkType == NetworkType.CANopen )
            {
                return false;
            }

            return true;
        }

        #endregion Functions
    }
}
