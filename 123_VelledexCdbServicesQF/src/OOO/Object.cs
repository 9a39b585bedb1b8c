using System;
using System.Threading;

namespace Velledex.CdbServices.QF.OOO
{
   #region Object
   //===========================================================================
   public class Object
   {
      /// <summary>
      /// Shared counter; ids start at 1 and wrap after UInt32.MaxValue.
      /// </summary>
      private static Int32 s_id;

      public UInt32 Id { get; protected set; }

      public Object()
      {
         Id = GetNextIdentifier();
      }

      /// <summary>
      /// Copies the id, so the copy counts as equal to the source and is neither newer nor older.
      /// </summary>
      public Object(Object obj)
      {
         Id = obj.Id;
      }

      public static UInt32 GetNextIdentifier()
      {
         return (UInt32)(Interlocked.Increment(ref s_id));
      }

      private static Boolean AreEqual(Object o1, Object o2)
      {
         if (ReferenceEquals(o1, o2))
            return true;

         if (ReferenceEquals(o1, null) || ReferenceEquals(o2, null))
            return false;

         return o1.Id == o2.Id;
      }

      public static bool operator >(Object o1, Object o2)
      {
         // A null is older than any stamp, which is why the first Schedule or Yield for a runnable
         // is always accepted.
         if (o1 == null)
            return false;
         else if (o2 == null)
            return true;

         // Signed difference compares ids across wraparound: 1 minus 4294967295 is 2, so id 1
         // counts as newer than 4294967295, as long as they are less than 2^31 apart.
         Int32 comp = (Int32)(o1.Id - o2.Id);

         return comp > 0;
      }

      public static bool operator <(Object o1, Object o2)
      {
         // This block of logic is consistent -> because of the implicit uint conversions below
         if (o2 == null)
            return false;
         else if (o1 == null)
            return true;

         Int32 comp = (Int32)(o1.Id - o2.Id);

         return comp < 0;
      }

      public static bool operator ==(Object o1, Object o2)
      {
         return AreEqual(o1, o2);
      }

      public static bool operator !=(Object o1, Object o2)
      {
         return !AreEqual(o1, o2);
      }

      public override bool Equals(object obj)
      {
         return AreEqual(this, obj as Object);
      }

      public override Int32 GetHashCode()
      {
         return (Int32)Id;
      }

      /// <summary>
      /// Throws on null input.
      /// </summary>
      public static implicit operator UInt32(Object input)
      {
         return input.Id;
      }
   }
   #endregion

   #region Renewable Object
   //===========================================================================
   public class Renewable : Object
   {
      public Renewable() : base() { }

      public Renewable(Object obj) : base(obj) { }

      // This is because we are attempting to rip our an already executed process
      // -> which may be executed upon modification of that process
      // and a re-schedulable object doesn't delete its schedulable entity upon exiting
      // it could only mark it inactive
      // IF @ this point, a scheduler tries to enter the execution loop,
      // the object has already bee executed and a new process will 
      // modify itself making us no longer the latest object
      public void Renew()
      {
         // Takes a fresh id, so this object is now newer than every stamp issued before.
         Id = GetNextIdentifier();
      }
   }
   #endregion
}
