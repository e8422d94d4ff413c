using System;
using System.Diagnostics;


namespace TORRELIO.Common
{
   /// <summary>
   ///    Must be associated with the enumeration list for each event being logged.
   /// </summary>
   [AttributeUsage( AttributeTargets.Field )]
   public class EventLogDescriptionAttribute : System.Attribute
   {
      /// <summary>
      ///    Whether the event is enabled.
      /// </summary>
      public bool Enabled { get; set; }

      /// <summary>
      ///    Identifies the event type.
      /// </summary>
      public EventLogEntryType EntryType { get; set; }

      /// <summary>
      ///    Event description.
      /// </summary>
      public string Description { get; set; }

      /// <summary>
      ///    Create a new event descriptor attribute.
      /// </summary>
      public EventLogDescriptionAttribute()
      {
      }
   }
}
