using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;


namespace TORRELIO.Common
{
   /// <summary>
   ///    The event logger description is used to describe events logged by the
   ///    assembly through the <see cref="EventLogger"/> class.
   /// </summary>
   public class EventLogDescription
   {
      /// <summary>
      ///    This event is actively being logged.
      /// </summary>
      public bool    Enabled { get; private set; }

      /// <summary>
      ///    Severity type of the event:
      /// </summary>
      public EventLogEntryType Type { get; private set; }

      /// <summary>
      ///    Description of the event.
      /// </summary>
      public string  Description { get; private set; }

      /// <summary>
      ///    Create a new event description.
      /// </summary>
      /// <param name="enabled">
      ///    Is this event actively being logged?
      /// </param>
      /// <param name="type">
      ///    An <see cref="EventLogEntryType"/>.
      /// </param>
      /// <param name="description">
      ///    The event description string.
      /// </param>
      public EventLogDescription(bool enabled, EventLogEntryType type, string description)
      {
         Enabled     = enabled;
         Type        = type;
         Description = description;
      }
   }


   /// <summary>
   ///    The base event logger is not automatically initialized.
   ///    It maintains an internal <see cref="EventLogger.LoggerEventIds"/>,
   ///    but minimal other functionality. If your module wants to start
   ///    the Windows Event Logger, the specialized <see cref="EventLogger{TEventID}"/>
   ///    should be used instead.
   /// </summary>
   public class EventLogger
   {
      /// <summary>
      ///    An event category of 0 (for Event Viewer).
      /// </summary>
      public const ushort EventCategoryNone = 0;

      /// <summary>
      ///    An event category of 1 (for Event Viewer).
      /// </summary>
      public const ushort EventCategoryLogger = 1;

      /// <summary>
      ///    Gets all built-in event descriptions for system events.
      /// </summary>
      protected enum LoggerEventIds : int
      {
         /// <summary>
         ///    The event logger has been started.
         /// </summary>
         [Description( "Event logger started." )]
         Start = 1,

         /// <summary>
         ///    The event logger has been stopped.
         /// </summary>
         [Description( "Event logger stopped." )]
         Stop,

         /// <summary>
         ///    An unhandled exception occurred in the event logger.
         /// </summary>
         [Description( "Event logger encountered an exception." )]
         Exception
      };

      /// <summary>
      ///    A collection of the source names.
      /// </summary>
      private static IList<string> allSourceNames = new List<string>();

      /// <summary>
      ///    This source name for this instance.
      /// </summary>
      public string Source { get; private set; }

      /// <summary>
      ///    Whether logging is enabled.
      /// </summary>
      /// <remarks>
      ///    This is
      ///    a single global value that is shared by all specialized EventLogger
      ///    instances. Logging must be enabled through :
      ///    <see cref="EventLogger.StartLogging"/> before any specialized
      ///    instances will log.
      /// </remarks>
      public static bool Enabled { get; protected set; }

      /// <summary>
      ///    Instanciates a generic event logger Use
      ///    the specialized <see cref="EventLogger{TEventID}"/> instead to start
      ///    logging.
      /// </summary>
      /// <param name="logSource">
      ///    The log source to be used by this base instance.
      /// </param>
      internal EventLogger(string logSource)
      {
         this.Source = logSource;

         // Every constructed logger adds its source to a static list. StartLogging and StopLogging
         // walk this list, so the same source name constructed twice is logged twice.
         allSourceNames.Add( logSource );
      }

      /// <summary>
      ///    Starts the logging services for this instance based on a
      ///    specialized instance.
      /// </summary>
      /// <param name="memberName">
      ///    Name of the member that's calling this function.
      /// </param>
      /// <param name="sourceFilePath">
      ///    Absolute file path of the calling member.
      /// </param>
      /// <param name="sourceLineNumber">
      ///    Line number that is calling this function.
      /// </param>
      public static void StartLogging( [CallerMemberName] string memberName = "",
         [CallerFilePath] string sourceFilePath="", [CallerLineNumber] int sourceLineNumber = 0 )
      {
         // A repeated start is ignored, so the start entries are written only once per enable.
         if (Enabled)
         {
            return;
         }

         // Globally set flag to allow specialized instances to log.
         Enabled = true;

         // Log all sources.
         foreach (string source in allSourceNames)
         {
            LogStarted( source, memberName, sourceFilePath, sourceLineNumber );
         }
      }

      /// <summary>
      ///    Stops the logging services for this instance based on a
      ///    specialized instance.
      /// </summary>
      /// <param name="memberName">
      ///    Name of the member that's calling this function.
      /// </param>
      /// <param name="sourceFilePath">
      ///    Absolute file path of the calling member.
      /// </param>
      /// <param name="sourceLineNumber">
      ///    Line number that is calling this function.
      /// </param>
      public static void StopLogging( [CallerMemberName] string memberName = "",
         [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0 )
      {
         if ( !Enabled )
         {
            return;
         }

         // Log all sources that are being disabled.
         foreach (string source in allSourceNames)
         {
            // Stop entries are written while Enabled is still true. Clearing the flag first would
            // make LogEvent drop them.
            LogStopped( source, memberName, sourceFilePath, sourceLineNumber );
         }

         // Globally reset flag to prevent specialized instances from logging.
         Enabled = false;
      }

      /// <summary>
      ///    Logs a start event with object details and resident assembly listing.
      /// </summary>
      /// <param name="logSource">
      ///    Resident name of the logger that's being started.
      /// </param>
      /// <returns>
      ///    A boolean value that indicates if the logging was successful.
      /// </returns>
      internal static bool LogStarted( string logSource, string memberName, string sourceFilePath, int sourceLineNumber )
      {
         var sb = new StringBuilder( 700 );
         sb.AppendLine( "Event logger started." );
         sb.AppendLine( "Loaded Assemblies:" );
         sb.AppendLine( "-------------------------------------------------------------------" );
         // AppDomain.GetAssemblies returns an array, and an array satisfies IList<Assembly>.
         IList<Assembly> dlls = AppDomain.CurrentDomain.GetAssemblies();
         for (int i = 0; i < dlls.Count(); i++)
         {
            sb.AppendFormat( "{0}. {1} ( v{2} )\r\n",
               i + 1, dlls[i].GetName().Name, dlls[i].GetName().Version );
         }

         // This goes through the static overload, so it writes under logSource even when that
         // source's logger failed to initialize. If WriteEntry then throws, the result is only
         // false.
         return LogEvent( sb.ToString(), EventLogEntryType.Information, (int) LoggerEventIds.Start,
            EventCategoryLogger, logSource, null, memberName, sourceFilePath, sourceLineNumber );
      }

      internal static bool LogStopped( string logSource, string memberName, string sourceFilePath, int sourceLineNumber )
      {
         // The text comes from the DescriptionAttribute on LoggerEventIds.Stop.
         return LogEvent( Utility.GetEnumDescription( LoggerEventIds.Stop ), EventLogEntryType.Information,
            (int) LoggerEventIds.Stop, EventCategoryLogger, logSource, null, memberName, sourceFilePath,
            sourceLineNumber );
      }

      /// <summary>
      ///    Logs an event message to Event Viewer.
      /// </summary>
      /// <param name="message">
      ///    Message to be logged.
      /// </param>
      /// <param name="eventType">
      ///    An  <see cref="EventLogEntryType"/> that describes if the event is an Information, Warning,
      ///    or Error.
      /// </param>
      /// <param name="eventId">
      ///    Identification number of the event.
      /// </param>
      /// <param name="category">
      ///    Event category. By default the DLL includes two categories (0 = None, 1 =
      ///    Logger).<para/> Event Viewer determines category names by looking at the parameter resource file
      ///    ( CategoryResourceFile attribute ).
      /// </param>
      /// <param name="rawData">
      ///    Binary data that is appended to the message.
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
      /// <returns>
      ///    True if the event is logged Event Viewer.<para/> False in cases such as when
      ///    logging hasn't started.
      /// </returns>
      internal bool LogEvent( string message, EventLogEntryType eventType, int eventId, ushort category,
         byte[] rawData, string memberName, string sourceFilePath, int sourceLineNumber )
      {

         // This forwards to the static overload with this instance's Source. The global Enabled
         // check applies here too.
         return LogEvent( message, eventType, eventId, category, Source, rawData, memberName, sourceFilePath,
            sourceLineNumber );
      }

      /// <summary>
      ///    Logs the event.
      /// </summary>
      /// <param name="message">
      ///    Message.
      /// </param>
      /// <param name="eventType">
      ///    Type of the event.
      /// </param>
      /// <param name="eventId">
      ///    Identifier of the event.
      /// </param>
      /// <param name="category">
      ///    Category of the event.
      /// </param>
      /// <param name="logSource">
      ///    Source of the log.
      /// </param>
      /// <param name="rawData">
      ///    Raw data.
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
      /// <returns>
      ///    True if the event was logged, false if not.
      /// </returns>
      private static bool LogEvent( string message, EventLogEntryType eventType, int eventId, ushort category,
         string logSource, byte[] rawData, string memberName, string sourceFilePath, int sourceLineNumber )
      {
         Contract.Requires<ArgumentNullException>( message != null, "message" );

         // Nothing is written until StartLogging has set the global flag, whatever the per-event
         // settings are.
         if ( !Enabled )
         {
            return false;
         }

         // Time stamp that is placed at the start of the raw event data.
         DateTime date = DateTime.Now;

         // Callers that pass null skip the caller block. The caller-info defaults are empty
         // strings, not null, so those callers still get the block with blank values.
         if (memberName != null)
         {
            message += String.Format( "\r\n\r\nFunction: {0}()", memberName );
            message += String.Format( "\r\nFile: {0}", sourceFilePath );
            message += String.Format( "\r\nLine: {0}", sourceLineNumber );
         }

         // The WriteEntry method does not serialize arbitrary data types for the rawData parameter,
         // so the timestamp is converted to bytes here.
         var year  = BitConverter.GetBytes( (ushort) date.Year );
         // Each date part is stored in two bytes, so the timestamp is fourteen bytes in all: year,
         // month, day, hour, minute, second and millisecond.
         var month = BitConverter.GetBytes( (short) (byte) date.Month );
         var day   = BitConverter.GetBytes( (short) (byte) date.Day );
         var hour  = BitConverter.GetBytes( (short) (byte) date.Hour );
         var min   = BitConverter.GetBytes( (short) (byte) date.Minute );
         var sec   = BitConverter.GetBytes( (short) (byte) date.Second );
         var msec  = BitConverter.GetBytes( (ushort) date.Millisecond );

         // On little-endian hosts each part is reversed, so the raw data is always big-endian. A
         // year of 2024 (0x07E8) is stored as 07 E8.
         if (BitConverter.IsLittleEndian)
         {
            Array.Reverse( year );
            Array.Reverse( month );
            Array.Reverse( day );
            Array.Reverse( hour );
            Array.Reverse( min );
            Array.Reverse( sec );
            Array.Reverse( msec );
         }

         // Caller raw data follows the fourteen timestamp bytes, so a reader must skip that
         // prefix.
         var timestamp = new byte[0].Concat( year ).Concat( month ).Concat( day ).Concat( hour ).Concat( min ).Concat( sec ).Concat( msec );
         if (rawData != null)
         {
            timestamp = timestamp.Concat( rawData );
         }

         // Log the event.
         try
         {
            // WriteEntry takes the category as a short, so categories above 32767 wrap to negative
            // values.
            EventLog.WriteEntry( logSource, message, eventType, eventId, (short) category, timestamp.ToArray() );

            return true;
         }
         catch (Exception) { return false; }
      }
   }
}
