/*
 * Turns a message channel's untyped traffic into typed events and typed sends. When a channel is
 * assigned, its MessageReceived event is routed to one handler that switches on the message type
 * id (1 to 12). The handler unboxes the 13 positional values into a new MachineNEventArgs object
 * and raises the matching MachineNReceived event. Going out, PostOutput_Parameters sends twelve
 * booleans under id 0, and Flush forwards to the channel. GetSendMessages and GetReceiveMessages
 * describe the same layouts statically, so positions and types must agree across all three places.
 * Posting or flushing before a channel is assigned throws InvalidOperationException, and no events
 * fire until then.
 */
#pragma warning disable 1591

namespace Anybus.IxvoVan
{
    using System;
    using TORRELIO.AnybusNetGateway;
    
    
    /// <summary>
    /// Represents a message channel according to the configuration in the database.
    /// </summary>
    /// <remarks>This class is auto-generated and should not be modified.</remarks>
    [GeneratedMessageChannelWrapperAttribute()]
    public class MessageChannelType
    {
        
        /// <summary>
        /// Id 0 is used only for sending: PostOutput_Parameters posts under it and GetSendMessages
        /// registers it. The receive switch has no case for 0, so an incoming message carrying id 0
        /// falls to the default branch and throws.
        /// </summary>
        private const ushort SingleMessageId = 0;
        
        /// <summary>
        /// Ids 1 to 12 each serve as a case label in messageChannel_MessageReceived and as a key in
        /// GetReceiveMessages. Because they are constants used as case labels, giving two of them
        /// the same value would be a compile error (duplicate case label).
        /// </summary>
        private const ushort Machine1MessageId = 1;
        
        private const ushort Machine2MessageId = 2;
        
        private const ushort Machine3MessageId = 3;
        
        private const ushort Machine4MessageId = 4;
        
        private const ushort Machine5MessageId = 5;
        
        private const ushort Machine6MessageId = 6;
        
        private const ushort Machine7MessageId = 7;
        
        private const ushort Machine8MessageId = 8;
        
        private const ushort Machine9MessageId = 9;
        
        private const ushort Machine10MessageId = 10;
        
        private const ushort Machine11MessageId = 11;
        
        /// <summary>
        /// The receive ids run contiguously from 1 to 12, so any incoming MessageTypeId of 13 or
        /// more reaches the default branch and throws.
        /// </summary>
        private const ushort Machine12MessageId = 12;
        
        /// <summary>
        /// Stays null until MessageChannel is assigned. The post and flush methods read this field
        /// directly and throw while it is null.
        /// </summary>
        private IMessageChannel messageChannel;
        
        /// <summary>
        /// Internal, so only code in the same assembly can attach a channel. The setter keeps
        /// exactly one subscription of messageChannel_MessageReceived on whichever channel is
        /// current.
        /// </summary>
        internal IMessageChannel MessageChannel
        {
            get
            {
                return this.messageChannel;
            }
            set
            {
                // Assigning the channel that is already set does nothing. Without this check the
                // handler would be added a second time, and every incoming message would be
                // decoded and raised twice.
                if ((this.messageChannel != value))
                {
                    if ((this.messageChannel != null))
                    {
                        // Detaches from the previous channel before replacing it. Otherwise the
                        // old channel would keep calling into this instance, and messages from
                        // both channels would raise the same events.
                        this.messageChannel.MessageReceived -= new System.EventHandler<TORRELIO.AnybusNetGateway.MessageReceivedEventArgs>(this.messageChannel_MessageReceived);
                    }
                    // The field changes between the unsubscribe and the subscribe. The post and
                    // flush methods therefore already use the new channel once this line has run.
                    this.messageChannel = value;
                    // Null is an allowed value: assigning null only detaches. Afterwards
                    // PostOutput_Parameters and Flush throw until another channel is set.
                    if ((this.messageChannel != null))
                    {
                        // From here on, every MessageReceived raised by this channel runs
                        // messageChannel_MessageReceived synchronously on the raising thread.
                        this.messageChannel.MessageReceived += new System.EventHandler<TORRELIO.AnybusNetGateway.MessageReceivedEventArgs>(this.messageChannel_MessageReceived);
                    }
                }
            }
        }
        /// <summary>
        /// Notifies that a Machine1 message has been received.
        /// </summary>
        public event System.EventHandler<Machine1EventArgs> Machine1Received;
        
        /// <summary>
        /// Called when the <see cref="Machine1Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine1Received(Machine1EventArgs e)
        {
            // Reads the delegate once into a local. If another thread removes the last handler
            // between the null check and the call, ev still holds the earlier list, so the call
            // cannot hit a null reference.
            System.EventHandler<Machine1EventArgs> ev = this.Machine1Received;
            // With no subscribers the decoded args object is simply dropped; receiving a Machine1
            // message is not an error in that case.
            if ((ev != null))
            {
                // Handlers run in subscription order on the thread that raised MessageReceived. An
                // exception from a handler skips the remaining handlers and propagates back
                // through messageChannel_MessageReceived into the channel.
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine2 message has been received.
        /// </summary>
        public event System.EventHandler<Machine2EventArgs> Machine2Received;
        
        /// <summary>
        /// Called when the <see cref="Machine2Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine2Received(Machine2EventArgs e)
        {
            // The sender passed to handlers is this wrapper, not the underlying channel. Code that
            // needs the channel must reach it through MessageChannel.
            System.EventHandler<Machine2EventArgs> ev = this.Machine2Received;
            if ((ev != null))
            {
                // Being protected virtual, a subclass can override this to filter or enrich
                // Machine2 messages. If the override does not call the base method,
                // Machine2Received is never raised.
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine3 message has been received.
        /// </summary>
        public event System.EventHandler<Machine3EventArgs> Machine3Received;
        
        /// <summary>
        /// Called when the <see cref="Machine3Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine3Received(Machine3EventArgs e)
        {
            // Uses the same copy-then-check pattern as the other raisers, so removing a handler
            // concurrently is harmless here too.
            System.EventHandler<Machine3EventArgs> ev = this.Machine3Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine4 message has been received.
        /// </summary>
        public event System.EventHandler<Machine4EventArgs> Machine4Received;
        
        /// <summary>
        /// Called when the <see cref="Machine4Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine4Received(Machine4EventArgs e)
        {
            // Called only from the Machine4 case of the receive switch, after all thirteen fields
            // have been filled.
            System.EventHandler<Machine4EventArgs> ev = this.Machine4Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine5 message has been received.
        /// </summary>
        public event System.EventHandler<Machine5EventArgs> Machine5Received;
        
        /// <summary>
        /// Called when the <see cref="Machine5Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine5Received(Machine5EventArgs e)
        {
            // Raised once per incoming id-5 message; repeated messages raise repeatedly with fresh
            // args objects.
            System.EventHandler<Machine5EventArgs> ev = this.Machine5Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine6 message has been received.
        /// </summary>
        public event System.EventHandler<Machine6EventArgs> Machine6Received;
        
        /// <summary>
        /// Called when the <see cref="Machine6Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine6Received(Machine6EventArgs e)
        {
            // Each raiser is independent, so a subscriber to Machine6Received sees only id-6
            // traffic.
            System.EventHandler<Machine6EventArgs> ev = this.Machine6Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine7 message has been received.
        /// </summary>
        public event System.EventHandler<Machine7EventArgs> Machine7Received;
        
        /// <summary>
        /// Called when the <see cref="Machine7Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine7Received(Machine7EventArgs e)
        {
            // Throwing from a Machine7 handler aborts delivery to later Machine7 handlers only;
            // other events are unaffected because each message raises one event.
            System.EventHandler<Machine7EventArgs> ev = this.Machine7Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine8 message has been received.
        /// </summary>
        public event System.EventHandler<Machine8EventArgs> Machine8Received;
        
        /// <summary>
        /// Called when the <see cref="Machine8Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine8Received(Machine8EventArgs e)
        {
            // Same raising pattern; the args object reaches handlers fully populated.
            System.EventHandler<Machine8EventArgs> ev = this.Machine8Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine9 message has been received.
        /// </summary>
        public event System.EventHandler<Machine9EventArgs> Machine9Received;
        
        /// <summary>
        /// Called when the <see cref="Machine9Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine9Received(Machine9EventArgs e)
        {
            // A subclass override placed here intercepts id 9 before any subscriber sees it.
            System.EventHandler<Machine9EventArgs> ev = this.Machine9Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine10 message has been received.
        /// </summary>
        public event System.EventHandler<Machine10EventArgs> Machine10Received;
        
        /// <summary>
        /// Called when the <see cref="Machine10Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine10Received(Machine10EventArgs e)
        {
            // Raised for MessageTypeId 10 only.
            System.EventHandler<Machine10EventArgs> ev = this.Machine10Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine11 message has been received.
        /// </summary>
        public event System.EventHandler<Machine11EventArgs> Machine11Received;
        
        /// <summary>
        /// Called when the <see cref="Machine11Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine11Received(Machine11EventArgs e)
        {
            // Raised for MessageTypeId 11 only.
            System.EventHandler<Machine11EventArgs> ev = this.Machine11Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Notifies that a Machine12 message has been received.
        /// </summary>
        public event System.EventHandler<Machine12EventArgs> Machine12Received;
        
        /// <summary>
        /// Called when the <see cref="Machine12Received"/> event is raised.
        /// </summary>
        protected virtual void OnMachine12Received(Machine12EventArgs e)
        {
            // Last of the twelve raisers. A new machine id would need its own event, raiser,
            // constant, case and receive layout entry.
            System.EventHandler<Machine12EventArgs> ev = this.Machine12Received;
            if ((ev != null))
            {
                ev(this, e);
            }
        }
        /// <summary>
        /// Called when a message is received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event data.</param>
        private void messageChannel_MessageReceived(object sender, TORRELIO.AnybusNetGateway.MessageReceivedEventArgs e)
        {
            // Each id selects one of twelve decoders. They differ only in the args type they build
            // and the event they raise, and all read the same 13-position layout declared in
            // GetReceiveMessages.
            switch (e.MessageTypeId)
            {
                // Id 1. Values are read by position: 0 and 1 short, 2 a nested char list, 3 to 10
                // bool, 11 byte, 12 int.
                case Machine1MessageId:
                    // A new args object is created per message, so a handler that keeps a
                    // reference is not changed by later messages.
                    Machine1EventArgs machine1ev = new Machine1EventArgs();
                    // Both casts are strict. If Values is not an IList<object>,
                    // InvalidCastException is thrown. The (short) is an unboxing conversion, so a
                    // boxed short 42 yields 42, but a boxed int 42 throws even though it would
                    // fit.
                    machine1ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine1ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    // Position 2 must itself be a list. The as-cast turns any other object into
                    // null, which makes the Count read on the next line throw
                    // NullReferenceException.
                    System.Collections.IList machine1_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    // Copies as many chars as the nested list holds; the layout declares 7. With 7
                    // elements indices 0 to 6 are written, so PartNumber_From_cell needs at least
                    // that many slots. Slots beyond Count are not touched.
                    for (int i=0; (i < machine1_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        // Each element is unboxed as char; a boxed byte or int in the nested list
                        // throws InvalidCastException.
                        machine1ev.PartNumber_From_cell[i] = ((char)(machine1_PartNumber_From_cell[i]));
                    }
                    // Positions 3 to 10 are the eight single booleans, in the order they are added
                    // in GetReceiveMessages. Reordering them there without changing these indices
                    // would silently swap flags.
                    machine1ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine1ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine1ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine1ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    // The four SPARE flags occupy positions 7 to 10 and are copied exactly like
                    // the named flags.
                    machine1ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine1ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine1ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine1ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    // Position 11 unboxes as byte. A boxed short or int there throws, even for a
                    // small value like 3.
                    machine1ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    // Position 12 is the last value read. A Values list longer than 13 has its
                    // extras ignored, and a shorter one throws from the indexer before any event
                    // is raised.
                    machine1ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    // Raised only after all thirteen reads succeed. A failed cast anywhere above
                    // means no Machine1Received for that message, and the exception goes back to
                    // the channel.
                    this.OnMachine1Received(machine1ev);
                    // Each section ends in break because C# forbids falling through to the next
                    // case.
                    break;
                // Id 2 is decoded identically to id 1.
                case Machine2MessageId:
                    // All switch sections share one local scope, which is why every case uses its
                    // own names like machine2ev. The loop variable i can be reused because it is
                    // scoped to each for statement.
                    Machine2EventArgs machine2ev = new Machine2EventArgs();
                    machine2ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine2ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    // Same rule as in the id-1 case: a non-list at position 2 leads to
                    // NullReferenceException at the Count read below.
                    System.Collections.IList machine2_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine2_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine2ev.PartNumber_From_cell[i] = ((char)(machine2_PartNumber_From_cell[i]));
                    }
                    machine2ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine2ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine2ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine2ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine2ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine2ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine2ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine2ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine2ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine2ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine2Received(machine2ev);
                    break;
                // Id 3. Since the layouts are repeated per id, changing one machine's layout means
                // editing that id's entry in GetReceiveMessages and this case together.
                case Machine3MessageId:
                    Machine3EventArgs machine3ev = new Machine3EventArgs();
                    machine3ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine3ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine3_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine3_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine3ev.PartNumber_From_cell[i] = ((char)(machine3_PartNumber_From_cell[i]));
                    }
                    machine3ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine3ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine3ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine3ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine3ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine3ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine3ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine3ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine3ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine3ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine3Received(machine3ev);
                    break;
                // Id 4. Decoding order and types match id 1.
                case Machine4MessageId:
                    Machine4EventArgs machine4ev = new Machine4EventArgs();
                    machine4ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine4ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine4_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine4_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine4ev.PartNumber_From_cell[i] = ((char)(machine4_PartNumber_From_cell[i]));
                    }
                    machine4ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine4ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine4ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine4ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine4ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine4ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine4ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine4ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine4ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine4ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine4Received(machine4ev);
                    break;
                // Id 5.
                case Machine5MessageId:
                    Machine5EventArgs machine5ev = new Machine5EventArgs();
                    machine5ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine5ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine5_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine5_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine5ev.PartNumber_From_cell[i] = ((char)(machine5_PartNumber_From_cell[i]));
                    }
                    machine5ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine5ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine5ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine5ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine5ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine5ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine5ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine5ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine5ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine5ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine5Received(machine5ev);
                    break;
                // Id 6.
                case Machine6MessageId:
                    Machine6EventArgs machine6ev = new Machine6EventArgs();
                    machine6ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine6ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine6_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine6_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine6ev.PartNumber_From_cell[i] = ((char)(machine6_PartNumber_From_cell[i]));
                    }
                    machine6ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine6ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine6ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine6ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine6ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine6ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine6ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine6ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine6ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine6ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine6Received(machine6ev);
                    break;
                // Id 7.
                case Machine7MessageId:
                    Machine7EventArgs machine7ev = new Machine7EventArgs();
                    machine7ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine7ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine7_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine7_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine7ev.PartNumber_From_cell[i] = ((char)(machine7_PartNumber_From_cell[i]));
                    }
                    machine7ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine7ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine7ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine7ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine7ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine7ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine7ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine7ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine7ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine7ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine7Received(machine7ev);
                    break;
                // Id 8.
                case Machine8MessageId:
                    Machine8EventArgs machine8ev = new Machine8EventArgs();
                    machine8ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine8ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine8_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine8_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine8ev.PartNumber_From_cell[i] = ((char)(machine8_PartNumber_From_cell[i]));
                    }
                    machine8ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine8ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine8ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine8ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine8ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine8ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine8ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine8ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine8ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine8ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine8Received(machine8ev);
                    break;
                // Id 9.
                case Machine9MessageId:
                    Machine9EventArgs machine9ev = new Machine9EventArgs();
                    machine9ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine9ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine9_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine9_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine9ev.PartNumber_From_cell[i] = ((char)(machine9_PartNumber_From_cell[i]));
                    }
                    machine9ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine9ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine9ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine9ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine9ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine9ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine9ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine9ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine9ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine9ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine9Received(machine9ev);
                    break;
                // Id 10. Which event fires is fixed by these case labels, not by the order of
                // entries in GetReceiveMessages.
                case Machine10MessageId:
                    Machine10EventArgs machine10ev = new Machine10EventArgs();
                    machine10ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine10ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine10_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine10_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine10ev.PartNumber_From_cell[i] = ((char)(machine10_PartNumber_From_cell[i]));
                    }
                    machine10ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine10ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine10ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine10ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine10ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine10ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine10ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine10ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine10ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine10ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine10Received(machine10ev);
                    break;
                // Id 11.
                case Machine11MessageId:
                    Machine11EventArgs machine11ev = new Machine11EventArgs();
                    machine11ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine11ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine11_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine11_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        machine11ev.PartNumber_From_cell[i] = ((char)(machine11_PartNumber_From_cell[i]));
                    }
                    machine11ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine11ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine11ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine11ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine11ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine11ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine11ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine11ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine11ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine11ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    this.OnMachine11Received(machine11ev);
                    break;
                // Id 12, the highest id handled. Its decoding is identical to the other machines.
                case Machine12MessageId:
                    Machine12EventArgs machine12ev = new Machine12EventArgs();
                    machine12ev.Part_Counter_Load = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[0]));
                    machine12ev.Part_Counter_Unload = ((short)(((System.Collections.Generic.IList<object>)(e.Values))[1]));
                    System.Collections.IList machine12_PartNumber_From_cell = (((System.Collections.Generic.IList<object>)(e.Values))[2] as System.Collections.IList);
                    for (int i=0; (i < machine12_PartNumber_From_cell.Count); i = (i + 1))
                    {
                        // Same char copy as the other cases; the slot count in Machine12EventArgs
                        // must cover what arrives.
                        machine12ev.PartNumber_From_cell[i] = ((char)(machine12_PartNumber_From_cell[i]));
                    }
                    machine12ev.Robot_stopped = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[3]));
                    machine12ev.Robot_Running_In_Auto = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[4]));
                    machine12ev.Robot_waiting = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[5]));
                    machine12ev.Warning = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[6]));
                    machine12ev.SPARE_1 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[7]));
                    machine12ev.SPARE_2 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[8]));
                    machine12ev.SPARE_3 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[9]));
                    machine12ev.SPARE_4 = ((bool)(((System.Collections.Generic.IList<object>)(e.Values))[10]));
                    machine12ev.Measurement_INDEX = ((byte)(((System.Collections.Generic.IList<object>)(e.Values))[11]));
                    machine12ev.Measurement_VALUE = ((int)(((System.Collections.Generic.IList<object>)(e.Values))[12]));
                    // After this the switch exits; only one event is raised per message.
                    this.OnMachine12Received(machine12ev);
                    break;
                // Reached for id 0 (send-only) and for any id of 13 or more. The exception
                // propagates to whatever raised MessageReceived.
                default:
                    // The id is formatted into the text. For example, MessageTypeId 13 gives
                    // "Unexpected message content ID 13".
                    throw new System.InvalidOperationException(string.Format("Unexpected message content ID {0}", e.MessageTypeId));
            }
        }
        /// <summary>
        /// Sends a Output_Parameters message to the Anybus NIC.
        /// </summary>
        /// <param name="data">The message values.</param>
        public void PostOutput_Parameters(Output_ParametersContainer data)
        {
            // Checked before any member is read, so a null container fails with
            // ArgumentNullException rather than NullReferenceException.
            if ((data == null))
            {
                throw new System.ArgumentNullException("data");
            }
            // Members are passed strictly in order 1 to 12. Parameter_1 lands at position 0 of the
            // sent message and Parameter_12 at position 11, so swapping arguments changes which
            // position each flag occupies.
            this.PostOutput_Parameters(data.Parameter_1, data.Parameter_2, data.Parameter_3, data.Parameter_4, data.Parameter_5, data.Parameter_6, data.Parameter_7, data.Parameter_8, data.Parameter_9, data.Parameter_10, data.Parameter_11, data.Parameter_12);
        }
        /// <summary>
        /// Sends a Output_Parameters message to the Anybus NIC.
        /// </summary>
        /// <param name="Parameter_1">Parameter_1</param>
        /// <param name="Parameter_2">Parameter_2</param>
        /// <param name="Parameter_3">Parameter_3</param>
        /// <param name="Parameter_4">Parameter_4</param>
        /// <param name="Parameter_5">Parameter_5</param>
        /// <param name="Parameter_6">Parameter_6</param>
        /// <param name="Parameter_7">Parameter_7</param>
        /// <param name="Parameter_8">Parameter_8</param>
        /// <param name="Parameter_9">Parameter_9</param>
        /// <param name="Parameter_10">Parameter_10</param>
        /// <param name="Parameter_11">Parameter_11</param>
        /// <param name="Parameter_12">Parameter_12</param>
        public void PostOutput_Parameters(bool Parameter_1, bool Parameter_2, bool Parameter_3, bool Parameter_4, bool Parameter_5, bool Parameter_6, bool Parameter_7, bool Parameter_8, bool Parameter_9, bool Parameter_10, bool Parameter_11, bool Parameter_12)
        {
            // Without an assigned channel nothing can be posted. This check turns the null field
            // into a descriptive InvalidOperationException.
            if ((this.messageChannel == null))
            {
                throw new System.InvalidOperationException("The channel is not yet initialized.");
            }
            // Posts under id 0 with twelve values in argument order. Count and types must match
            // the single message described by GetSendMessages.
            this.messageChannel.PostMessage(SingleMessageId, Parameter_1, Parameter_2, Parameter_3, Parameter_4, Parameter_5, Parameter_6, Parameter_7, Parameter_8, Parameter_9, Parameter_10, Parameter_11, Parameter_12);
        }
        /// <summary>
        /// Enqueues a Flush() message to the Anybus module.
        /// </summary>
        public void Flush()
        {
            // Same guard as PostOutput_Parameters: Flush before a channel is assigned throws
            // instead of doing nothing.
            if ((this.messageChannel == null))
            {
                throw new System.InvalidOperationException("The channel is not yet initialized.");
            }
            // Forwards to the current channel; whatever flushing means is decided by the channel
            // implementation.
            this.messageChannel.Flush();
        }
        /// <summary>
        /// Gets a SendMessageCollection object with all single send messages and their parameters.
        /// </summary>
        /// <returns>The message collection.</returns>
        internal static SendMessageCollection GetSendMessages()
        {
            // Declares exactly one send message, id 0, with twelve boolean parameters each given 1
            // as second argument. Position k in this chain corresponds to Parameter_(k+1) in
            // PostOutput_Parameters, so adding or removing a flag means changing this chain, both
            // overloads and the container together.
            return SendMessageCollection.EmptyCollection.AddMessage(SingleMessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1));
        }
        /// <summary>
        /// Gets a ReceiveMessageCollection object with all single receive messages and their parameters.
        /// </summary>
        /// <returns>The message collection.</returns>
        internal static ReceiveMessageCollection GetReceiveMessages()
        {
            // Declares twelve receive messages, ids 1 to 12, each with the same 13 parameters:
            // short, short, char with 7, eight bool, byte, int. Index n in this chain is index n
            // that messageChannel_MessageReceived reads from Values. For example, entry 11 is the
            // byte read as Measurement_INDEX. The char entry, the only one not given 1, is
            // position 2, the one the handler reads as a nested list. Every message passes null as
            // the final argument.
            return ReceiveMessageCollection.EmptyCollection.AddMessage(Machine1MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine2MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine3MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine4MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine5MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine6MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine7MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine8MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine9MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine10MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine11MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null).AddMessage(Machine12MessageId, ParameterCollection.EmptyCollection.AddParameter(typeof(short), 1).AddParameter(typeof(short), 1).AddParameter(typeof(char), 7).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(bool), 1).AddParameter(typeof(byte), 1).AddParameter(typeof(int), 1), null);
        }
    }
}

#pragma warning restore 1591
