using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CdbServices.QF.Interfaces;
using Velledex.CdbServices.QF.Event.Signal;
using Kernel = Velledex.CdbServices.QF.Event.Signal.Kernel;
using Base = Velledex.CdbServices.QF.Event.Signal.Base;

namespace Velledex.CdbServices.QF.Event.Standard{
	// useful for eliminating event leaks
	public class Terminate{
		public class Req:Transaction.Event.Request{
			public static readonly Enum Signal = Base.Q_SIG_TERMINATE;
			public readonly byte RunLevel;
			public Req (Transaction.Request requester, byte runLevel = 0):base(Signal, requester){
				RunLevel = runLevel;
			}
			public Req (IEvRcvr requester, byte runLevel = 0):base(Signal, requester){
				RunLevel = runLevel;
			}
		}
		public class Ackn:Transaction.Event.Ackn{
			public static readonly Enum Signal = Base.Q_SIG_TERMINATE_ACKN;

			// gets ++ for each event that receiver terminate req'ed
			public int NumTerminated;

			public Ackn (IEvRcvr sender, int numTerminated):base(Signal,sender){
				NumTerminated = numTerminated;
			}
		}
	};	// end of [class Terminate]

	public class StateMachine {
		public StateMachine() {}
		public abstract class Action:Eternal{
			// Used to fuel the LC_Exec() parameter of the inner classes derived from us
			private bool SK_PseudoEvRcvr(Object obj) { return false; }
			/// <summary>
			/// Executes immediately with a receiver that always declines, so the later Dispose
			/// never reaches Exec again.
			/// </summary>
			protected Action(Enum signal) :base(signal){LC_Exec(SK_PseudoEvRcvr);}
		}

		public class EMPTY : Action{
			public EMPTY():base(Signal){}
			public static readonly Enum Signal = Kernel.Q_SIG_EMPTY;
			/// <summary>
			/// A single shared instance per standard signal. These are Eternal, so disposing one
			/// never ends it.
			/// </summary>
			public static readonly Object Ev = new EMPTY();
		}
		public class INIT : Action{
			public INIT():base(Signal){}
			public static readonly Enum Signal = Kernel.Q_SIG_INIT;
			public static readonly Object Ev = new INIT();
		}
		public class ENTRY : Action {
			public ENTRY():base(Signal){}
			public static readonly Enum Signal = Kernel.Q_SIG_ENTRY;
			public static readonly Object Ev = new ENTRY();
		}
		public class EXIT  : Action {
			public EXIT():base(Signal){}
			public static readonly Enum Signal = Kernel.Q_SIG_EXIT;
			public static readonly Object Ev = new EXIT();
		}
	}

	public abstract class AutoSigEvent : Object {
		#region class member base
		protected static Dictionary <string, uint> s_SignalTable = new Dictionary <string, uint>();
		/// <summary>
		/// Auto signals count up from 0x40000000, in a separate range from package signals, which
		/// stay below 0x70000000.
		/// </summary>
		protected static uint s_SignalId = 0x40000000;

		// Creates a Global-Scope Event signal => {.exe + Unique ClassName} 
		protected static Enum SetupSignal (System.Type type){
			// The same type name always maps to the same signal. The first request for a type
			// assigns the next free id.
			lock(s_SignalTable){
				string className = type.ToString();
				Debug.Assert(s_SignalId < 0x70000000, "Too many Auto-Created event types");
				if(s_SignalTable.ContainsKey(className)){
					return  (Base) s_SignalTable[className];
				}else{
					s_SignalTable[className] = s_SignalId;

					Enum eSIg = (Base) s_SignalId;
					s_SignalId ++;
					return eSIg;
				}
			}
		}	// end of [class AutoSigEvent] SetupSignal()

		public static string DumpSignalTable(){
			return "";
		}	// end of [class AutoSigEvent] DumpSignalTable()

		#endregion // class member base

		protected AutoSigEvent(Enum s) :base(s){}
	}	// end of [class <template>AutoSigEvent] class declaration

	public class EventArgs<TEvArgs> : AutoSigEvent where TEvArgs : System.EventArgs{
			/// <summary>
			/// Each closed generic type gets its signal in its static initializer, the first time
			/// the type is used.
			/// </summary>
			public static readonly Enum Signal = SetupSignal(typeof(TEvArgs));
			public readonly TEvArgs Data;
			public readonly object Sender;

			public EventArgs(object sender,TEvArgs data) :base(Signal){
				Sender = sender;
				Data = data;
			}
	}

	// base behavior that automatically assigns each type AS IT BECOMES NEEDED, a unique Event Signal value
	public abstract class AutoSig<TEv> : AutoSigEvent where TEv : Object{
		// Creates a Signal, a global-scope program-unique id
		public static readonly Enum Signal = SetupSignal(typeof(TEv));
		protected AutoSig() :base(Signal){}
	}	// end of [class AutoSig] class declaration.



	/// <summary>
	/// Tracks each receiver the event enters but does not Accept. Whatever remains at Done goes to
	/// Unhandled.
	/// </summary>
	public abstract class AutoAckn : Object{
		// Used for brodcasting events in a (possibly) cyclic graph.
		Dictionary<DEL_EventIn, int> _m_Receivers;
		Dictionary<DEL_EventIn, DEL_EventIn> _m_ForwardingList;
		int _m_propagationCount;
		// For all orphan-nodes left in the _m_Receivers ... defer to the user-provided OnEol delegate
		protected abstract void Unhandled(Dictionary<DEL_EventIn, int> unhandledRcvrList);
		public int PropagationCount{ get { return _m_propagationCount;}} 
		protected void OnEOL(){	
			// The receiver table is taken and cleared in one step, so OnEOL reports each leftover
			// receiver only once.
			Dictionary<DEL_EventIn, int>_d_Receivers = Operations.GetAndClear.Exec(ref _m_Receivers);
			if(_d_Receivers != null && _d_Receivers.Count > 0){
				Unhandled(_d_Receivers);
			}
		}

		protected AutoAckn (Enum s) :base(s){
			_m_ForwardingList = new Dictionary<DEL_EventIn, DEL_EventIn>();
			_m_Receivers      = new Dictionary<DEL_EventIn, int>();
			_m_propagationCount 	  = 0;
			m_EvLC_Enter += handler => {
				// Allow events to loop AND prevent multiple receivers from being sent the same event
				if(_m_ForwardingList.ContainsKey(handler)){ // do nothing --  circular redirect
				}else{ // track receivers for proper OnEOL() handling
					AddRcvr(handler);
				}
			};

			// 2012/01/23
			//  The event indirection facility ( return to ... ) has been
			//  applied to the Pool.  This handler is an invokation of that
			//  feature, sometime far down in the calling stack below (in this case)
			//  and indicator of whether the target of the anonymous wrapper
			//  function actually made use of the result.
			m_EvLC_Forward += (from, to) => {
				lock(_Lock()){
					// Maps the target to its source so that later Enter calls on that target count
					// as forwarded.
					_m_ForwardingList[to] = from;
				}
			};

			m_EvLC_Exec    += handler => {
				if(handler != null){
					// Exec for a receiver that never entered means it was called directly,
					// bypassing LC_Enter.
					Debug.Assert(_m_Receivers.ContainsKey(handler), "AutoAckn event sent directly to Event Receiver");
				}
			};
			// "At the end of time, perform final 'C# straglare' OnEol"
			m_EvLC_Done    += OnEOL;
		}	// end of AutoAckn constructor

		private void AddRcvr(DEL_EventIn evRcvr){
			lock(_Lock()){
				// The propagation count rises on every entry, including repeated entries to the
				// same receiver.
				_m_propagationCount++;
				if(! _m_Receivers.ContainsKey(evRcvr)){
					_m_Receivers[evRcvr] = 1;
				}else{
					_m_Receivers[evRcvr] ++;
				}
			}
		}	// end of [class AutoAckn.AddRcvr()]

		private void RemoveRcvr(DEL_EventIn evRcvr){
			lock(_Lock()){
				// Gives -1 when the receiver is unknown. The entry is removed once its count
				// reaches 0.
				int remainingCount = ! _m_Receivers.ContainsKey(evRcvr) ? -1 : --_m_Receivers[evRcvr];
				if (remainingCount <= 0){
					_m_Receivers.Remove(evRcvr);
					Debug.Assert(remainingCount == 0, "No receiver to remove");
				}
			}
		}	// end of [class AutoAckn.RemoveRcvr()]

		public void Accept(IEvRcvr evRcvr){
			Accept(evRcvr.EventIn);
		}

		/// <summary>
		/// Acceptance cancels one entry, so a receiver that entered twice must Accept twice before
		/// it stops being reported as unhandled.
		/// </summary>
		public void Accept(DEL_EventIn evRcvr){
			RemoveRcvr(evRcvr);
		}

	}	// end of [class AutoAckn]
}
