using System;
using System.Threading;

namespace Velledex.CdbServices.QF.Operations
{
   /// <summary>
   /// Reads and resets a field in one atomic step so two threads can never both receive the same
   /// value.
   /// </summary>
   public class GetAndClear
   {
      public static Int32 Exec(ref Int32 val)
      {
         return Interlocked.Exchange(ref val, 0);
      }

      public static T Exec<T>(ref T obj) where T : class
      {
         return Interlocked.Exchange<T>(ref obj, null);
      }
   }
}
