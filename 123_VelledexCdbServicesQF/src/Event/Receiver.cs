using System;
using Velledex.CdbServices.QF.Interfaces;
using Velledex.CdbServices.QF.Event.Standard;
using Velledex.CdbServices.QF.Event.Signal;
using Ev = Velledex.CdbServices.QF.Event;
using Velledex.CdbServices;

namespace Velledex.CdbServices.QF.Event{
	public class Receiver { // Abstract behavior for event recievers
		public class NullReceiver : IEvRcvr {
			public bool EventIn(Object ev){
				// Records the entry, then rejects, which returns false. The caller then disposes
				// the event.
				ev.LC_Enter(this);
				return ev.LC_Reject(this);
			}
		}
		public static readonly NullReceiver Null = new NullReceiver();

		public class Auto { // automatically invoke on the provided function to creates a wrapper and event accexss logic/ref/count
			// invokes default behavior expected of all event receivers, as appropriate.
			// Event arg only; no sender arg
			public static  void Handle (IEvRcvr evRcvr, Event.Object ev){
				// A null receiver still disposes the event so its reference is released.
				if(evRcvr != null)
					Handle(evRcvr.EventIn, ev);
				else
					ev.Dispose();
			}

			// .. and also for callback "handlers" (delegates) expressed in its most compileable form.
			public static  void Handle (DEL_EventIn evRcvr, Event.Object ev){
				if(ev != null){	// An event was successfully dequeued
					// A receiver returning false means it did not keep the event, so the reference
					// is released here.
					if(evRcvr == null || ! evRcvr(ev)){
						// simply ignore unhandled events
						ev.Dispose();
					}
				}
			}
			public static  void Handle (System.Func<DEL_EventIn, DEL_EventIn, bool> evForwarder, IEvRcvr from, IEvRcvr to){
				Handle(evForwarder, from.EventIn, to.EventIn);
			}
			public static  void Handle (System.Func<DEL_EventIn, DEL_EventIn, bool> evForwarder, IEvRcvr from, DEL_EventIn to){
				Handle(evForwarder, from.EventIn, to);
			}
			public static  void Handle (System.Func<DEL_EventIn, DEL_EventIn, bool> evForwarder, DEL_EventIn from, DEL_EventIn to){
				// Assumes the forwarder delegate's Target is the event itself, as with a bound
				// ev.LC_Forward.
				if(to == null || ! evForwarder(from, to)){
					((Object)evForwarder.Target).Dispose();
				}
			}

		} // end of [class Receiver.Auto]
		public static EventHandler<TEvArgs> EventHandler<TEvArgs>(IEvRcvr evRcvr)  where TEvArgs : EventArgs{
			return EventHandler<TEvArgs>(evRcvr.EventIn);
		}
		public static EventHandler<TEvArgs> EventHandler<TEvArgs>(DEL_EventIn handler)  where TEvArgs : EventArgs{
			return new EventHandler<TEvArgs> (
					  (object sender, TEvArgs evArgs) => {
						// Each raised .NET event is wrapped in a new EventArgs event carrying the
						// signal assigned to its type.
						EventArgs<TEvArgs> ev = new EventArgs<TEvArgs>(sender, evArgs);
						Auto.Handle(handler, ev);
					  });
		}

		public static bool InvokeEventHandler<TEvArgs>(EventHandler<TEvArgs> handler, EventArgs<TEvArgs> ev)  where TEvArgs : EventArgs{
			if(handler != null){
				handler(ev.Sender, ev.Data);
				return true;
			}else
				return false;
		}
	}

}
