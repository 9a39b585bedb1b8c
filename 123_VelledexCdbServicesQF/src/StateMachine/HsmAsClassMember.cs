using System;
using Velledex.CdbServices.QF;
using Velledex.CdbServices.QF.Interfaces;
using Velledex.CdbServices.QF.OOO;
using Velledex.CdbServices.QF.Event;
using Velledex.CdbServices.QF.Event.Signal;
using Velledex.CdbServices.QF.Event.Standard;
using Kernel = Velledex.CdbServices.QF.Event.Signal.Kernel;

using Base = Velledex.CdbServices.QF.Event.Signal.Base;

namespace Velledex.CdbServices.QF.StateMachine{
	// Can be used in mixing-style hsm programs.
	// The subclass can treat this class as a nested member, event generator 
	//  and similar mix-ins supported by this library.
	// At the same time, the subclass can also call the base class functions
	//  Q_TRAN() and Q_INIT() as well as use StateDescriptor to keep track of
	//  and other features associated with Hierarchical State Machines (HSM)
	public class HsmAsClassMember : Hsm{
		public HsmAsClassMember ():base(){}

		// Because of the protected-ness of the below-listed (3) methods, TYPE2 UML models
		// have an unhandy and irritating reversibility, which hampers TYPE2 compliance.
		// Specifically, the compliance problems appear when CODE --> UML-MODEL
		// because the STATE_XXXX methods are protected and NOT directly available for
		// inspection by foreign (to the HSM implementation) code.  This manifests in the off
		// and on re-write of the UML-Model StateMachine state class files. In consequence,
		// THE FOLLOWING 3 FUNCTONS ARE MADE PUBLIC to REDUCE/ELIMINATE
		// unnecessary problems.

		protected new static SH_Action STATE_top (Event.Object ev){
			// Forwards to the base-class static handler; "new" hides the inherited member rather
			// than overriding it.
			return Hsm.STATE_top (ev);
		}

		protected new static SH_Action STATE_ignore_all_events (Event.Object ev){
			return Hsm.STATE_ignore_all_events (ev);
		}
		
		/// <summary>
		/// Public re-exposure of the base Q_INIT so code holding this object as a member can
		/// request the initial transition.
		/// </summary>
		new public SH_Action Q_INIT(StateDescriptor target){
			return base.Q_INIT(target);
		}

		/// <summary>
		/// Public re-exposure of the base Q_TRAN; the result must be returned from the state
		/// handler for the transition to take effect.
		/// </summary>
		public new SH_Action Q_TRAN(StateDescriptor target){
			return base.Q_TRAN(target);
		}

		/// <summary>
		/// Public re-exposure of the base Q_STOP, with the same return convention as Q_TRAN.
		/// </summary>
		public new SH_Action Q_STOP(){
			return base.Q_STOP();
		}
	};	// class HsmAsClassMember


}
