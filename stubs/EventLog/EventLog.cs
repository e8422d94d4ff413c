// Stand-in for the Windows event log (System.Diagnostics.EventLog), which works only on Windows.
// It keeps event sources with their log name and appends each entry as one text line (time, log,
// source, type, id, category, message) to a file per log, <log name>.log, in the folder named by
// the environment variable EVENTLOG_DIR (else the temp folder). Compiled into TORRELIO.Common.
using System.Collections.Generic;
using System.IO;

namespace System.Diagnostics
{
   public enum EventLogEntryType
   {
      Error = 1,
      Warning = 2,
      Information = 4,
      SuccessAudit = 8,
      FailureAudit = 16
   }

   public static class EventLog
   {
      private static readonly Dictionary<string, string> sources = new Dictionary<string, string>();

      public static bool SourceExists( string source )
      {
         lock (sources)
         {
            return sources.ContainsKey( source );
         }
      }

      public static void CreateEventSource( string source, string logName )
      {
         lock (sources)
         {
            if (sources.ContainsKey( source ))
            {
               throw new ArgumentException( "Source " + source + " already exists." );
            }

            sources[source] = logName;
         }
      }

      public static void WriteEntry( string source, string message, EventLogEntryType type, int eventID,
         short category, byte[] rawData )
      {
         lock (sources)
         {
            string logName;
            if (!sources.TryGetValue( source, out logName ))
            {
               sources[source] = logName = "Application";
            }

            string folder = Environment.GetEnvironmentVariable( "EVENTLOG_DIR" ) ?? Path.GetTempPath();
            Directory.CreateDirectory( folder );
            string line = string.Join( "\t", DateTime.Now.ToString( "o" ), logName, source, type, eventID, category,
               message.Replace( "\r", "" ).Replace( "\n", " | " ) );
            File.AppendAllText( Path.Combine( folder, logName + ".log" ), line + Environment.NewLine );
         }
      }
   }
}
