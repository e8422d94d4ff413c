using System;
using System.Diagnostics;
using System.Threading;


namespace TORRELIO.Common
{
   /// <summary>
   ///    Event arguments that carry a single trace message.
   /// </summary>
   public class TraceMessageEventArgs : EventArgs
   {
      /// <summary>
      ///    Gets the traced text.
      /// </summary>
      public string Message { get; private set; }

      /// <summary>
      ///    Gets whether the message ends a line.
      /// </summary>
      public bool TerminatesLine { get; private set; }

      /// <summary>
      ///    Creates new trace message arguments.
      /// </summary>
      /// <param name="message">
      ///    The traced text.
      /// </param>
      /// <param name="terminatesLine">
      ///    Whether the message ends a line.
      /// </param>
      public TraceMessageEventArgs( string message, bool terminatesLine )
      {
         Message        = message;
         TerminatesLine = terminatesLine;
      }
   }


   /// <summary>
   ///    Trace listener that raises an event for every message it receives.
   /// </summary>
   public class EventRaisingTraceListener : TraceListener
   {
      /// <summary>
      ///    Raised when a trace message has been written.
      /// </summary>
      public event EventHandler<TraceMessageEventArgs> TraceMessageReceived;

      /// <summary>
      ///    Raises the <see cref="TraceMessageReceived"/> event.
      /// </summary>
      /// <param name="e">
      ///    The trace message arguments.
      /// </param>
      public void OnTraceMessageReceived( TraceMessageEventArgs e )
      {
         // Reading the handler once keeps the null check and the call on the same delegate, even
         // if a subscriber detaches on another thread.
         EventHandler<TraceMessageEventArgs> handler = Volatile.Read( ref TraceMessageReceived );

         if (handler != null)
         {
            // Handlers run on the thread that wrote the trace message, before Write or WriteLine
            // returns.
            handler( this, e );
         }
      }

      /// <summary>
      ///    Writes a message without ending the line.
      /// </summary>
      public override void Write( string message )
      {
         OnTraceMessageReceived( new TraceMessageEventArgs( message, false ) );
      }

      /// <summary>
      ///    Writes a message that ends the line.
      /// </summary>
      public override void WriteLine( string message )
      {
         OnTraceMessageReceived( new TraceMessageEventArgs( message, true ) );
      }
   }
}
