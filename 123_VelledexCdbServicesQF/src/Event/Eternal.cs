using System;
using Event = Velledex.CdbServices.QF.Event;

namespace Velledex.CdbServices.QF.Event{
	// Prevent automated event destruction
	public class Eternal : Object{
		/// <summary>
		/// Eternal events hook Done to AddReference, so the last Dispose revives them instead of
		/// killing them.
		/// </summary>
		private void Initialize() { EventBehavior_Eternal(); }
		public Eternal(Enum s):base(s){
			Initialize();
		}
	} // end of [class Eternal]
}
