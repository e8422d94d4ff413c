using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Net.Sockets;


namespace TORRELIO.Common
{
   /// <summary>
   ///    Extension methods used collectively.
   /// </summary>
   static public class ExtensionMethods
   {
      /// <summary>
      ///    Formats the specified string.
      /// </summary>
      /// <param name="format">
      ///    The format.
      /// </param>
      /// <param name="args">
      ///    The arguments used to format the string.
      /// </param>
      public static string Format( this string format, params object[] args )
      {
         Contract.Requires<ArgumentNullException>( format != null, "format" );

         // A null args array or bad placeholders make String.Format throw, with the same behaviour
         // as a direct call.
         return String.Format( format, args );
      }


      /// <summary>
      ///    Reads the list in a read-only fashion as supported by
      ///    <see cref="Converter"/>.
      /// </summary>
      /// <param name="list">
      ///    The list to be protected.
      /// </param>
      static public IReadOnlyList<T> AsReadOnly<T>(this IList<T> list)
      {
         Contract.Requires<ArgumentNullException>( list != null, "list" );

         // ReadOnlyCollection wraps the list without copying, so later changes to the list show
         // through the returned view.
         return new ReadOnlyCollection<T>( list );
      }

      /// <summary>
      ///    Determines whether [the specified socket] [is connected].
      /// </summary>
      /// <param name="socket">
      ///    The socket.
      /// </param>
      /// <returns>
      ///    <c>true</c> if [is connected] [the specified socket]; otherwise, <c>false</c>.
      /// </returns>
      public static bool IsConnected( this Socket socket )
      {
         Contract.Requires<ArgumentNullException>( socket != null, "socket" );

         // Connected only reflects the last operation, so the polls and the peek below look at the
         // live state.
         if ( !socket.Connected )
         {
            return false;
         }

         // A socket that cannot be written to, or that has a pending error, counts as
         // disconnected.
         if ( !socket.Poll( 0, SelectMode.SelectWrite ) || socket.Poll( 0, SelectMode.SelectError ) )
         {
            return false;
         }

         byte[] dummyBuff = new byte[1];

         // Nothing to read means a live connection. Otherwise the peek returns at once: 0 means
         // the peer closed the connection, and a peeked byte stays in the buffer for the next
         // read.
         return !socket.Poll( 0, SelectMode.SelectRead ) || socket.Receive( dummyBuff, SocketFlags.Peek ) != 0;
      }
   }
}
