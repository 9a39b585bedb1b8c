using System;
using System.Diagnostics;

using Base = Velledex.CdbServices.QF.Event.Signal.Base;

namespace Velledex.CdbServices.QF.Event.Signal{
	public class Object{
		public Enum Sig {get; internal set;}
		#region constructors
		public Object() {Sig = Kernel.Q_SIG_EMPTY;}
		public Object (Object obj){Set(obj);}
		public Object (Enum eSig){ Set(eSig);}
		public Object (Enum ePkgId, Enum eSigOffset){ Set(ePkgId, eSigOffset);}
		#endregion
		#region comparisons
		public static bool AreEqual (uint o1, Object o2){
			return (object)o2 == null ? false : o1 == o2.as_uint();
		}
		public static bool AreEqual (Object o1, uint o2){
			return (object)o1 == null ? false : o1.as_uint() == o2;
		}
		public static bool AreEqual (Object o1, Object o2){
			// Two nulls compare equal, null never equals a value, and otherwise signals are
			// compared as uint.
			return ((object)o1 == (object)o2 ? true :
				((object)o1 == null || (object)o2 == null ? false :
				o1.as_uint() == o2.as_uint()));
		}
		public static bool operator == (Object o1, Object o2){
			return AreEqual(o1, o2);
		}

		public static bool operator != (Object o1, Object o2){
			return !AreEqual(o1, o2);
		}

		public override bool Equals(object obj){
			return AreEqual(this, obj as Object);
		}
		public override int GetHashCode(){
			return (int) this.as_uint();
		}
		#endregion // comparisons

		public void Set (Enum to){
			Sig = to;
		}
		public void Set (Enum ePkgId, Enum eSigOffset){
			Sig = Object.PkgSig(ePkgId, eSigOffset);
		}
		public uint as_uint (){
			return Convert.ToUInt32(Sig);
		}

		/// <summary>
		/// Package signals are laid out as 0x10000000 + pkgId*0x10000 + offset. For example, pkg 2
		/// with offset 5 gives 0x10020005. The pkgId limit of 24575 keeps the result below
		/// 0x70000000.
		/// </summary>
		public static Base PkgSig (Enum ePkgId, Enum eSigOffset){
			uint sigOffset = as_uint(eSigOffset);
			uint pkgId     = as_uint(ePkgId);
			// sig offset must be 0xFFFF = 65535 or smaller; max 16 bits
			Debug.Assert(sigOffset < 65536);
			Debug.Assert(pkgId <= 24575);

			sigOffset += 0x10000000 + pkgId * 0x10000;
			return (Base) sigOffset;
		}	// end of [class Signal.Package] PkgSig()
		#region as_int support
		// This version of Save And Static Cast probably will be necessary someday
		// because of object file sizes given these heavy-duty client-server interfaces
		// One particular example is that the use of the "package system" result in
		// huge enum types that can only be typsafed otherwise to a third party ...
		// ... or to have to step outside the  [Flags] universe ...
		public static uint as_uint (Enum input){
			return Convert.ToUInt32(input);
		}
		public static uint as_uint (Object input){ return input.as_uint();}
		/// <summary>
		/// The implicit conversions let an enum value stand wherever a signal Object is expected.
		/// </summary>
		public static implicit operator uint (Object input){ return input.as_uint();}
		public static implicit operator Enum (Object input){return input.Sig;}
		public static implicit operator Object (Enum input){ return new Object(input);}
		#endregion // as_int
	}	// end of [class Event.Signal.Object]
}	// end of [namespace Velledex.CdbServices.QF.Event.Signal]
