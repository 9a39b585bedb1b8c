/*
 * Declares Sm, a class holding no state, with only an empty constructor.
 */
using Velledex.CdbServices.QF.Event;
using Velledex.CdbServices.QF.Event.Signal;
using Base = Velledex.CdbServices.QF.Event.Signal.Base;

namespace Velledex.CdbServices.QF.StateMachine{
	public class Sm{
		public Sm(){}
	}

}
