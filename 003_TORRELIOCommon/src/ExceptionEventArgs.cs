using System;


namespace TORRELIO.Common
{
   /// <summary>
   ///    Event arguments that carry an exception.
   /// </summary>
   public class ExceptionEventArgs : EventArgs
   {
      /// <summary>
      ///    Gets the exception that is being reported.
      /// </summary>
      public Exception Exception { get; private set; }

      /// <summary>
      ///    Creates new event arguments for the given exception.
      /// </summary>
      /// <param name="exception">
      ///    The exception that is being reported.
      /// </param>
      public ExceptionEventArgs( Exception exception )
      {
         // The exception is stored as given, and null is not rejected.
         Exception = exception;
      }
   }
}
