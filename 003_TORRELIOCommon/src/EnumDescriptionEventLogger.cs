using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace TORRELIO.Common
{
   /// <summary>
   ///    Specializes a <see cref="EventLogger{TEventID}"/> using a enum descriptor
   ///    containing <see cref="EventLogDescriptionAttribute"/> attributes. When an
   ///    instance of this class is constructed, it is automatically
   ///    registered as a Windows event source.
   /// </summary>
   /// <typeparam name="TEventIdEnum">
   ///    Enum that contains the log event descriptions.
   /// </typeparam>
   public class EnumDescriptionEventLogger<TEventIdEnum> : EventLogger<TEventIdEnum> where TEventIdEnum : struct, IConvertible
   {
      /// <summary>
      ///    An enumerated mapping between supported Windows event enums
      ///    and descriptions.
      /// </summary>
      private static readonly Dictionary<TEventIdEnum, EventLogDescription> SupportedEvents;


      /// <summary>
      ///    Instantiates the object based on the enum attributes.
      /// </summary>
      static EnumDescriptionEventLogger()
      {
         // This contract runs once per closed generic type, so a non-enum TEventIdEnum fails the
         // first time that type is touched.
         Contract.Requires<InvalidOperationException>( typeof( TEventIdEnum ).IsEnum, "Invalid enum type." );

         SupportedEvents = new Dictionary<TEventIdEnum, EventLogDescription>();

         // Integrity assumptions: 1) Enum type is derived from TEventIdEnum, 2) Enum type holds the EventLogDescription.
         FieldInfo[] fields = typeof( TEventIdEnum ).GetFields( BindingFlags.Public | BindingFlags.Static );

         foreach (FieldInfo field in fields)
         {
            // Get all instances of the EventLogDescriptionAttribute.
            EventLogDescriptionAttribute[] enumDescAttribute = (EventLogDescriptionAttribute[])field.GetCustomAttributes( typeof( EventLogDescriptionAttribute ), false );

            // Members without the attribute are left out of the map, and logging them later throws
            // on lookup.
            if (enumDescAttribute.Length <= 0)
            {
               continue;
            }

            // The attribute is not marked AllowMultiple, so at most one can be present.
            var attribute = enumDescAttribute[0];

            // Two members with the same underlying value share one key, and the later field's
            // attribute wins.
            SupportedEvents[(TEventIdEnum) field.GetValue( null )] =
               new EventLogDescription( attribute.Enabled, attribute.EntryType, attribute.Description );
         }
      }

      /// <summary>
      ///    Instantiates an enum descriptor-based event logger.
      /// </summary>
      /// <param name="logSource">
      ///    @inheritDoc
      /// </param>
      /// <param name="logName">
      ///    @inheritDoc
      /// </param>
      /// <param name="eventCategory">
      ///    @inheritDoc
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
      /// <remarks>
      ///    Whether an event is enabled is taken from its attribute.
      /// </remarks>
      public EnumDescriptionEventLogger( string logSource, string logName, ushort eventCategory = EventCategoryNone, [CallerMemberName] string memberName = "",
         [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0 )
         : base( logSource, logName, eventCategory, SupportedEvents, memberName, sourceFilePath, sourceLineNumber )
      {
      }
   }
}
