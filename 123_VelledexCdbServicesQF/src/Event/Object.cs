using System;
using System.Diagnostics;
using Velledex.CdbServices.QF.OOO;
using Velledex.CdbServices.QF.Event.Signal;
using Velledex.CdbServices.QF.Interfaces;

using Kernel = Velledex.CdbServices.QF.Event.Signal.Kernel;

namespace Velledex.CdbServices.QF.Event{
	/// <summary>
	/// Reference-counted event. RefCount starts at 1, and the lifecycle hooks fire on both the
	/// per-instance and the static subscriber lists, with the instance list first.
	/// </summary>
	public class Object : ILifeCycle, IDisposable {
		protected InternalEventState m_EventState;	// was EventState
		protected Enum m_EventSigValue;		// was EventSignalValue;
		private Renewable _m_OOO;

#region lifecycle pub/sub events
				// lifecycle event subscribers
		protected System.Action <DEL_EventIn>                      m_EvLC_Enter;
		protected System.Action <DEL_EventIn, DEL_EventIn>         m_EvLC_Forward;
		protected System.Action <DEL_EventIn>                      m_EvLC_Exec;
		protected System.Action <DEL_EventIn>                      m_EvLC_Reject;
		protected System.Action                                    m_EvLC_Done;    // event death

		// lifecycle event subscribers, global (instance-independent)
		public static System.Action <Object, DEL_EventIn>                    s_EvLC_Enter;
		public static System.Action <Object, DEL_EventIn, DEL_EventIn>       s_EvLC_Forward;
		public static System.Action <Object, DEL_EventIn>                    s_EvLC_Exec;
		public static System.Action <Object, DEL_EventIn>                    s_EvLC_Reject;
		public static System.Action <Object>                                 s_EvLC_Done;

		public void LC_Enter(IEvRcvr evRcvr) {
			LC_Enter(evRcvr.EventIn);
		}
		public void LC_Enter(DEL_EventIn eventHandler) {
			if(null != m_EvLC_Enter)		m_EvLC_Enter(eventHandler);
			if(null != s_EvLC_Enter)   	s_EvLC_Enter(this, eventHandler);
		}

		// return value indicates whether or not to_handler was just propagated
		//  invocation binding
		public bool LC_Forward(IEvRcvr from, IEvRcvr to) {
			return LC_Forward(from.EventIn, to.EventIn);
		}
		public bool LC_Forward (IEvRcvr from, DEL_EventIn to) {
			return LC_Forward(from.EventIn, to);
		}
		public bool LC_Forward (DEL_EventIn from, DEL_EventIn to) {
			if(null != m_EvLC_Forward)      m_EvLC_Forward(from, to);
			if(null != s_EvLC_Forward)	    s_EvLC_Forward(this, from, to);
			// Returns false when "to" is null; otherwise the result is whatever the target handler
			// reports.
			return (to != null && to(this));
		}

		public void LC_Exec (IEvRcvr evRcvr) {
			LC_Exec(evRcvr.EventIn);
		}
		public void LC_Exec (DEL_EventIn eventHandler = null) {
			// The lock makes the Created to Executed change happen once, so the Exec hooks never
			// fire twice.
			lock(_Lock()){
				Debug.Assert(m_EventState != InternalEventState.Disposed,
											"Starting lifecycle AFTER event is Disposed()" );


				if (m_EventState == InternalEventState.Created){
					if(null != m_EvLC_Exec)      m_EvLC_Exec(eventHandler);
					if(null != s_EvLC_Exec)	    s_EvLC_Exec(this, eventHandler);
					m_EventState = InternalEventState.Executed;
				}
			}
		}

		//return value indicates whether or not anyone bothered to notify osd_PoolInMgr to_cb about slef's fate.
		public bool LC_Reject(IEvRcvr evRcvr){
			return LC_Reject(evRcvr.EventIn);
		}
		public bool LC_Reject (DEL_EventIn eventHandler){
			if(null != m_EvLC_Reject)     m_EvLC_Reject(eventHandler);
			if(null != s_EvLC_Reject)	s_EvLC_Reject(this, eventHandler);
			// Always returns false, so a caller such as NullReceiver reports the event as
			// unhandled.
			return false;
		}
		public void LC_Done(){
			if(null != m_EvLC_Done)        m_EvLC_Done();
			if(null != s_EvLC_Done)		s_EvLC_Done(this);
		}
#endregion // lifecycle events...

		// Used by subclass if that subclass is not disposable (among other criteria)
		// Prevents gc from destroying the event instance.
		protected void EventBehavior_Eternal() {
			// Make event non-disposable
			m_EvLC_Done += () => AddReference();
		}

		/// <summary>
		/// The Renewable instance doubles as the lock object. It is set in the constructor and
		/// never replaced.
		/// </summary>
		protected object _Lock(){
			return _m_OOO;
		}
		public Velledex.CdbServices.QF.OOO.Object OOO{ get{return _m_OOO;} }

		public ushort RefCount{get; private set;}

		/// <summary>
		/// Reads 0 after disposal, so callers must not treat 0 as a real signal.
		/// </summary>
		public uint Sig { get {
				if(m_EventState == InternalEventState.Disposed)
					return 0;
				else return Event.Signal.Object.as_uint(m_EventSigValue);
			}
		}

		private Object() {
			RefCount		= 1;
			m_EventState	= InternalEventState.Created;

			_m_OOO			= new Renewable();
		}

		public Object(Enum sig):this(){
			m_EventSigValue = sig;
		}

		public Object AddReference(){
			lock(_Lock()){
				// Taking a reference from 0 revives a finished event: its state goes back to
				// Created and its Renewable Id is renewed.
				if(RefCount++ == 0){
					m_EventState  = InternalEventState.Created;
					_m_OOO.Renew();
				}
			}
			return this;
		}
		public void Dispose(){
			Dispose(false);
		}
		public void Done(){
			Dispose();
		}
		public void RemoveReference(){
			Dispose();
		}

		// the class [object] destructor provided to the 'C#.Universe' for garbage collection and
		// some types of automatic memory management support
		~Object() {
			// This is in support of ThreadPoolMemberInMgr.  If this event is not handled
			// by the PIM/PIMgr then we have to make sure all the backend subscriptions get cleaned up
			// properly...

			uint idBeforeDispose = _m_OOO.Id;
			Dispose(true);

			if(_m_OOO.Id != idBeforeDispose){
				m_EventState	= InternalEventState.Disposed;
				m_EventSigValue = Kernel.Q_SIG_EMPTY;
				RefCount		= 0;
			}
		}	// end of [class Object] destructor

		  /// <summary>
		  /// bForceEOL is true only from the finalizer. In that case the lock is skipped and the
		  /// count is forced to 0.
		  /// </summary>
		  private void Dispose(bool bForceEOL) {
			if(m_EventState == InternalEventState.Disposed){
				Debug.Assert(bForceEOL, "Disposing an already dead event.  Too many calls to Dispose()??");

			}else{
				ushort refCnt;
				if (bForceEOL) {
					Debug.Assert ((RefCount <= 1), "Destroying Event with shared (>1) reference count. Forgot to call Dispose()??");
					RefCount  = 0;
					refCnt = 1;
				}else {
					lock(_Lock()){
						refCnt = RefCount;
						if(RefCount > 0){
							RefCount--;
						}
					}
				}
				// Only the drop from 1 to 0 runs the final hooks. Exec runs first when it has not
				// run yet, so every event passes through Exec before Done.
				if (refCnt == 1) {	// previous value, prior to modification
					uint idBeforeHooks = _m_OOO.Id;
					if(m_EventState == InternalEventState.Created)
						LC_Exec((DEL_EventIn) null);
					LC_Done();

					// If a Done hook revived the event, the Id differs and the event stays alive
					// without suppressing finalization.
					if(_m_OOO.Id == idBeforeHooks){
						m_EventState	= InternalEventState.Disposed;
						System.GC.SuppressFinalize(this);
					}
				}
			}
		}	// end of [class Object] Dispose()

		protected enum InternalEventState : ushort {
			Created = 0,
			Executed,
			Disposed,
			DC
		};
	}	// end of [class Object]
}	// namespace Velledex.CdbServices.QF.Event
