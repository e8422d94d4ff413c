// Stand-in for the code contracts binary rewriter, which can't be had on this machine.
// Without the rewriter, the framework's Contract.Requires<TException> ends the process even when
// its condition holds. This internal class is compiled into each project that calls Contract and
// is preferred over the framework's type (warning CS0436, suppressed in those projects).
using System.Collections.Generic;

namespace System.Diagnostics.Contracts
{
   internal static class Contract
   {
      public static void Requires<TException>( bool condition ) where TException : Exception
      {
         Requires<TException>( condition, null );
      }

      public static void Requires<TException>( bool condition, string userMessage ) where TException : Exception
      {
         if (!condition)
         {
            throw userMessage == null
               ? (TException) Activator.CreateInstance( typeof( TException ) )
               : (TException) Activator.CreateInstance( typeof( TException ), userMessage );
         }
      }

      [Conditional( "CONTRACTS_FULL" )]
      public static void Requires( bool condition )
      {
         if (!condition)
         {
            throw new InvalidOperationException( "Precondition failed." );
         }
      }

      [Conditional( "CONTRACTS_FULL" )]
      public static void Assert( bool condition, string userMessage )
      {
         if (!condition)
         {
            throw new InvalidOperationException( userMessage );
         }
      }

      public static bool ForAll<T>( IEnumerable<T> collection, Predicate<T> predicate )
      {
         if (collection == null || predicate == null)
         {
            throw new ArgumentNullException( collection == null ? "collection" : "predicate" );
         }

         foreach (T item in collection)
         {
            if (!predicate( item ))
            {
               return false;
            }
         }

         return true;
      }
   }
}
