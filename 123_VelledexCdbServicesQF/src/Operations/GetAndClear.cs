/*
 * Atomically swaps a shared field for 0 or null and returns the old value, so only one caller gets
 * it.
 */
using System;
using System.Threading;

namespace Velledex.CdbServices.QF.Operations
{
   public class GetAndClear
   {
      public static Int32 Exec(ref Int32 field)
      {
         return Interlocked.Exchange(ref field, 0);
      }

      public static T Exec<T>(ref T field) where T : class
      {
         return Interlocked.Exchange<T>(ref field, null);
      }
   }
}
