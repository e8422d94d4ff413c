using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security;


namespace TORRELIO.Common
{
   /// <summary>
   ///    Specialized event logger used to generate type-based event logging.
   ///    Events are represented by descriptions contained here and indexed by a
   ///    specialized <typeparamref name="TEventID"/> type.
   /// </summary>
   /// <typeparam name="TEventID">
   ///    Enum type that contains the EventLogDescription descriptions.
   /// </typeparam>
   public class EventLogger<TEventID> : EventLogger where TEventID : struct, IConvertible
   {
      /// <summary>
      ///    Gets the event log descriptions.
      /// </summary>
      public IReadOnlyDictionary<TEventID, EventLogDescription> Events { get; private set; }

      /// <summary>
      ///    Gets whether the event source and log name were properly initialized in
      ///    the constructor.
      /// </summary>
      /// <remarks>
      ///    This will usually fail because Win7 and earlier require SYSTEM priviledges to create
      ///    the event source.
      /// </remarks>
      public bool Initialized { get; private set; }

      /// <summary>
      ///    Gets the Windows group name assigned to the log.
      /// </summary>
      public string LogName { get; private set; }

      /// <summary>
      ///    Gets the event viewer category assigned to this source.
      /// </summary>
      public ushort EventCategory { get; private set; }

      /// <summary>
      ///    Instanciates a ( somewhat ) unique log for your Windows event viewer for
      ///    the specified source.
      /// </summary>
      /// <param name="logSource">
      ///    A unique example that should also have the relevant assembly:
      ///    Examples     WinMgmt, WinLogon, Advanced Networking Failover, Uddfi.
      /// </param>
      /// <param name="logName">
      ///    The name of the log to write to ( e.g. "Application", "System", or a custom log name
      ///    ).<para/> If a specified log name doesn't exist, Windows automatically creates it.
      /// </param>
      /// <param name="eventCategory">
      ///    Key value assigned by the user to set the viewing range in Windows Event Viewer.
      ///    For example, Windows Services are assigned a category range between 5xx and 9xx.
      /// </param>
      /// <param name="events">
      ///    Describes events that this logger produces.
      /// </param>
      /// <param name="memberName">
      ///    Name of the member that's calling this function.
      /// </param>
      /// <param name="sourceFilePath">
      ///    Absolute file path of the calling member.
      /// </param>
      /// <param name="sourceLineNumber">
      ///    Line number that is calling this function.
      /// </param>
      public EventLogger( string logSource, string logName, ushort eventCategory,
         IReadOnlyDictionary<TEventID, EventLogDescription> events, [CallerMemberName] string memberName = "",
         [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0 )
         : base( logSource )
      {
         LogName       = logName;
         EventCategory = eventCategory;
         Events        = events;

         try
         {
            // Checking for the source and creating it can need elevated rights. The catch blocks
            // below swallow that failure and leave Initialized false.
            if (!EventLog.SourceExists( logSource ))
            {
               EventLog.CreateEventSource( this.Source, this.LogName );
            }

            // This is set only when the source check or creation did not throw. A logger that
            // fails here stays in the static source list, so StartLogging and StopLogging still
            // try to log its source.
            Initialized = true;

            // A logger made after StartLogging writes its own start entry here, because
            // StartLogging only covered the sources that existed then.
            if (Enabled)
            {
               LogStarted( logSource, memberName, sourceFilePath, sourceLineNumber );
            }
         }
         catch (SecurityException) { }
         catch (Exception) { }
      }

      /// <summary>
      ///    Logs an event to Event Viewer.
      /// </summary>
      /// <param name="eventId">
      ///    An associated event id from the <see cref="EventLogDescription"/> type.
      /// </param>
      /// <param name="message">
      ///    Event description.<para/>If it is not specified, the logger will automatically
      ///    retrieve the text from provided enum description.
      /// </param>
      /// <param name="rawData">
      ///    An associated raw data buffer to attach to the logged event.
      /// </param>
      /// <param name="memberName">
      ///    Name of the member that's calling this function.
      /// </param>
      /// <param name="sourceFilePath">
      ///    Absolute file path of the calling member.
      /// </param>
      /// <param name="sourceLineNumber">
      ///    Line number that is calling this function.
      /// </param>
      public void LogEvent( TEventID eventId, string message = "", byte[] rawData = null,
         [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "",
         [CallerLineNumber] int sourceLineNumber = 0 )
      {
         // Events are dropped silently when the source could not be registered.
         if ( !Initialized )
         {
            return;
         }

         // An eventId missing from Events throws KeyNotFoundException. This covers enum values
         // that have no description attribute.
         EventLogDescription description = Events[eventId];

         if (!description.Enabled)
         {
            return;
         }

         // Both an empty and a null message fall back to the configured description.
         if (string.IsNullOrEmpty( message ))
         {
            message = description.Description;
         }

         // The numeric enum value becomes the Windows event ID.
         LogEvent( message, description.Type, eventId.ToInt32( NumberFormatInfo.InvariantInfo ), EventCategory,
            rawData, memberName, sourceFilePath, sourceLineNumber );
      }

   }
}
