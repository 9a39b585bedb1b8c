using System;
using System.Collections.Generic;

namespace Velledex.CdbServices.QF.Event{
	public class Publisher<TEv> where TEv : Object{
		// Why not a simple object instance count?
		// The reason is the generics type of this is TEv, and that does NOT
		// know or care who is listening.  Therefore, when invoked all TEv would
		// get "ev.AddReference()".  Instead we need/want a
		// count of listeners, per EventHandler listener
		private class HandlerInfo{
			/// <summary>
			/// Wraps the subscriber so each delivery takes its own reference on the event.
			/// </summary>
			public readonly __DEL_EventHandler Handler;
			public int Count;
			public HandlerInfo(__DEL_EventHandler handler){
				Handler = handler; 
				Count	= 1;
			}
		}

		private __DEL_EventHandler _m_EventHandler;

		private Dictionary<__DEL_EventHandler, HandlerInfo> _m_Handlers;

		event __DEL_EventHandler EventHandler{
			add {
				lock(_m_Handlers){
					
					HandlerInfo info;
					// Subscribing the same delegate twice reuses one wrapper and bumps Count. The
					// wrapper is still added to the invocation list again, so it runs twice.
					if(_m_Handlers.ContainsKey(value)){
						info = _m_Handlers[value];
						info.Count++;
					}else{
						info = new HandlerInfo(
							(object sender, TEv ev) => {
								ev.AddReference();
								value(sender, ev);
							}
						);
						_m_Handlers[value] = info;
					}

					// Add in eventhandler AND wrapper-eventhandler if desired
					// ts will bind us to the event delegate/invocation list
					_m_EventHandler += info.Handler;
				}
			}
			remove{
				lock(_m_Handlers){
					if(_m_Handlers.ContainsKey(value)){
						HandlerInfo info = _m_Handlers[value];
						if(info.Count > 1){
							info.Count--;
						}else{
							// The last removal drops the dictionary entry. Every removal takes one
							// copy of the wrapper off the invocation list.
							_m_Handlers.Remove(value);
						}
						// "wrapper-eventhandler" will also handle the removal of the actual eventhandler
						_m_EventHandler -= info.Handler;
					}
				}
			}
		}

		public Publisher(){
			_m_Handlers = new Dictionary<__DEL_EventHandler, HandlerInfo>();
		}

		// handles the simple use-case. More complex uses of this component
		// will wrap/overlay another versions of OnEvent() such as
		//          Publisher Pub = evNotice => {  // etc  }
		public void OnEvent(object sender, TEv ev){
			__DEL_EventHandler eventHandler;
			lock(_m_Handlers){
				// The delegate is read under the lock and invoked outside it, so handlers may
				// subscribe or unsubscribe during delivery.
				eventHandler = _m_EventHandler;
			}
			if(eventHandler != null){
				// The using block and the trailing Dispose each release one reference, balancing
				// the AddReference here and the publisher's own initial reference.
				using(ev){
					ev.AddReference();
					eventHandler(sender, ev);
				}
			}
			ev.Dispose();
		}
		// Support calling of: Publisher as an event, from outside.
		public static implicit operator __DEL_EventHandler(Publisher<TEv> input){
			// Each conversion makes a new delegate, so unsubscribing a converted publisher with
			// "-=" will not match a different conversion.
			return new __DEL_EventHandler(input.OnEvent);
		}

		// Needed because events have restricted access.
		public static Publisher<TEv> operator + (Publisher<TEv> proxy, __DEL_EventHandler eh){
			proxy.EventHandler  += eh;
			return proxy;
		}
		// Needed because events have restricted access.
		public static Publisher<TEv> operator - (Publisher<TEv> proxy, __DEL_EventHandler eh){
			proxy.EventHandler  -= eh;
			return proxy;
		}

		// The point of this publisher is to incur a reference count on the sender and receiver.
		// When no references left, the event broadcast is done... and Dispose() is called
		// on the event instance.
		// THIS DELEGATE DEFINITION IS NESTED so as to be accessable within the global member variable list.
		// IT HAS BEEN RENAMED so it will NOT conflict with the global identifier 'EventHandler' above.
		public delegate void __DEL_EventHandler (object sender, TEv e);
	}
}
