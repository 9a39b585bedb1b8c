using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using Velledex.CdbServices.QF.Interfaces;
using Velledex.CdbServices.QF.OOO;
using Velledex.CdbServices.QF.Event;
using static Velledex.CdbServices.QF.LinkList.Circ.Double;
using static Velledex.CdbServices.QF.Event.Receiver;
using static Velledex.CdbServices.QF.StateMachine.Hsm;
using Velledex.CdbServices.QF.Runnable;
using Standard = Velledex.CdbServices.QF.Event.Standard;
using Signal = Velledex.CdbServices.QF.Event.Signal;

namespace Velledex.CdbServices.QF.Thread
{
   #region Class

   /// <summary>
   /// Scheduler run on one worker thread; it is itself registered as a runnable so its own event
   /// queue runs through the same ordered list as the runnables it hosts.
   /// </summary>
   public abstract class Object : Runnable.ActiveObject, IThread_IRunnable, IThread
   {
      #region Declarations

      //=========================================================================
      private const Int32     DbgLvlInternalReadyListOps = 1;


      private object          _m_lock;
      /// <summary>
      /// Number of terminate acknowledgements still outstanding; termination moves on only once
      /// this drops below 1.
      /// </summary>
      private Int32           _m_TermAcknCount;
      private SK_Thread       _m_SK_API;

      /// <summary>
      /// Every runnable started on this thread, plus the thread itself, with its list element and
      /// the newest order stamp it has accepted.
      /// </summary>
      private Dictionary<IRunnable, RunnableInfo>
                              _m_RegisteredRunnable;
      /// <summary>
      /// Sentinel of the ready list; runnables are parked here when they cannot go straight into
      /// the ordered list, and Run merges them later.
      /// </summary>
      private List_Runnable   _m_LIST_ReadyRunnable;
      /// <summary>
      /// Sentinel of the ordered list, kept in ascending priority value (lower value runs first);
      /// the sentinel carries the priority-255 idle runnable.
      /// </summary>
      private List_Runnable   _m_LIST_OrderedRunnable;
      private ExecFlags       _m_Exec;

      //=========================================================================
      private class SK_Thread : Storekeeper
      {
         public Boolean IsThreadAlive;

         public SK_Thread()
         {
            IsThreadAlive = true;
         }

         public void Open()
         {
            Open(null);
         }

         public void Close(EventHandler unbindCnfHandler)
         {
            Close(null, unbindCnfHandler);
         }
      }

      //=========================================================================
      // Unlike the runnable object list, we only need the list to be locked during
      // the addition of an object to the list to avoid corruption of queue -> Can't lock during the entire execute cycle, 
      // as events will need to be able to add new runnable objects while the scheduler is going through the list

      private class Element_Runnable : Element<IRunnable>
      {
         public Element_Runnable(IRunnable runnable)
            : base(runnable)
         {
         }
      }

      private class List_Runnable : LinkList.Circ.Double.List<IRunnable>
      {
         public List_Runnable(IRunnable runnable)
            : base(runnable)
         {
         }
      }

      private class RunnableInfo
      {
         /// <summary>
         /// One element per runnable for its whole registration, so it is linked into at most one
         /// list at a time.
         /// </summary>
         public Element_Runnable ELEMENT_ExecRunnable;
         /// <summary>
         /// Newest order stamp accepted; an order that is not greater than this is treated as
         /// stale.
         /// </summary>
         public OOO.Object Latest;

         public RunnableInfo(IRunnable runnable)
         {
            ELEMENT_ExecRunnable = new Element_Runnable(runnable);
         }
      }

      //=========================================================================
      #region Event Declarations

      protected class Event
      {
         public class StartRunnable : Standard.AutoSig<StartRunnable>
         {
            public IRunnable Runnable;

            public StartRunnable(IRunnable runnable)
            {
               Runnable = runnable;
            }
         }

         public class Closed : Standard.AutoSig<Closed>
         {
            public Closed()
            {
            }
         }
      }
      #endregion

      //=========================================================================
      // WE USE THIS TO BREAK THE RUNNABLE EXEC CYCLE AFTER EVERY EXEC TO ENABLE THE THREAD TO 'RELEASE'
      // Lowest Priority Runnable
      // The interruptability comes from withdrawing the scheduler -> but we need to be interrupt the thread
      private class LowestPriRunnable : ActiveEvRcvr
      {
         /// <summary>
         /// Priority 255 keeps this behind every other runnable in the ordered list.
         /// </summary>
         public LowestPriRunnable()
            : base(255, 32)
         {
         }

         public override void Execute()
         {
            // Yields with a fresh stamp every time, so each pass drops it from the list and hands
            // control back to Run.
            Yield(new OOO.Object());
         }
      }

      //=========================================================================
      private struct ExecFlags
      {
         /// <summary>
         /// Stops repeated Execute calls on the current head so Run picks the head again.
         /// </summary>
         public const ushort EVQ_LIST_ABANDON_THIS_PRIORITY = 0x1;
         /// <summary>
         /// Set when something was parked on the ready list; Run leaves the exec loop and merges
         /// before running more.
         /// </summary>
         public const ushort EVQ_LIST_RESORT_AFTER_THIS_EXEC = 0x2;

         /// <summary>
         /// Written from other threads under _m_lock but read unlocked in Run's loops, hence
         /// volatile.
         /// </summary>
         public volatile ushort Flags;// need to signify to the scheduler, that someone else has gotten in on the evq action
      }
      #endregion

      #region Methods

      //=========================================================================
      // Can override wait
      public abstract void Wake();
      public abstract void Wait();

      //=========================================================================
      private void ChkList()
      {
         // Debug check that priorities never decrease from head to tail of the ordered list.
         lock (_m_lock)
         {
            Byte l_LastPri = 0;

            Element<IRunnable> t_Element = _m_LIST_OrderedRunnable.Next;
            while (t_Element != _m_LIST_OrderedRunnable)
            {
               Debug.Assert(l_LastPri <= t_Element.Data.Priority, "Thread ordered list is hosed");
               l_LastPri = t_Element.Data.Priority;
               t_Element = t_Element.Next;
            }
         }
      }

      //=========================================================================
      protected Object()
         : base(0, 0)
      {
         _m_lock = new object();

         _m_RegisteredRunnable = new Dictionary<IRunnable, RunnableInfo>();

         // The root of the tree needs to be added, so it can actually run the scheduler
         _m_RegisteredRunnable[this] = new RunnableInfo(this);

         // The thread starts on the ready list so the first Run call merges it into the ordered
         // list and executes it.
         _m_LIST_ReadyRunnable = new List_Runnable(this);
         _m_LIST_OrderedRunnable = new List_Runnable(new LowestPriRunnable());

         _m_SK_API = new SK_Thread();
         // The storekeeper is opened here; Start(IRunnable) only registers runnables while Enter
         // succeeds.
         _m_SK_API.Open();

         // Both flags clear: the first runnable runs until it yields or is preempted.
         _m_Exec.Flags = 0;

         // Remove the termination event, because we must delay termination until all
         // runnable objects have exited 
         m_StateMachine.RootState["QActive_top/QActive_Running"]
            .Event_Remove<Standard.Terminate.Req>();         // Requested Termination of the outer HSM

         // We override these to get termination behavior while running
         // These handlers occur while the thread is running
         m_StateMachine.RootState["QActive_top"].Event<Transaction.Event.Ackn>(
            Signal.Base.Q_SIG_TERMINATE_ACKN,
            TerminateAcknWhileRunning)
         .Event<Transaction.Event.Ackn>(
            Signal.Base.Q_SIG_UNHANDLED_REQUEST,
            TerminateAcknWhileRunning)
         .EndState();

         // Running is a specialized substate of thread running -> where it starts process run list
         RootState.INIT(() =>
         {
            Q_INIT(CurrentState["Running"]);
         })
         .State("Running")
            .Event<Thread.Event.DisposeEventList>(ev => SH_Action.NOT_HANDLED_FINAL)
            .Event<Event.StartRunnable>(ev =>
            {
               // Runs on this thread, so a runnable's start behaviour never overlaps the scheduler
               // executing other runnables.
               ev.Runnable.StartBehavior();
               return SH_Action.HANDLED;
            })
         .EndState();

         // Since we will want to add termination behavior while running, re-design this state calling the parent version
         TerminatingState.INIT_Override(() =>
         {
            Q_INIT(CurrentState["W4_Close"]);
         })
         .State("W4_Close")
         .ENTRY(() =>
         {
            // Reset so the negative count in the final acknowledgement covers only this
            // termination pass.
            m_NumTerminated = 0;

            // The thread can actually be executed, while it is waiting for the ! to die -> 
            _m_SK_API.Close((e, s) =>
            {
               Event.Closed l_Ev = new Event.Closed();
               // The close callback may arrive off-thread, so it is routed back in as an event
               // instead of changing state directly.
               Auto.Handle(this, l_Ev);
            });
         })
         .Event<Event.Closed>(ev =>
         {
            // We end termination if the transport mechanism is dead
            // The handleClose Ind should occur after the thread should be dead
            return Q_TRAN(CurrentState["../W4_Terminate"]);
         })
         .EndState()
         .State("W4_Terminate")
         .ENTRY(() =>
         {
            // Nothing left to acknowledge, so go straight to completion rather than waiting for an
            // ack that will never come.
            if (_m_TermAcknCount < 1)
            {
               // Since we are not waiting on terminating any more runnable objects
               // and the Thread storekeeper is closed (close local q and return eventhandler is called after event q thread will die)
               // the thread will die next iteration...

               // or all objects may already be terminated, because of stupid runnable exception handling
               // that accepts then processes every evq
               Q_TRAN(CurrentState["../Terminating_Complete"]);
            }
         })
         // Confirmation that all registered runnable were terminated -> true only after the child terminates its parent
         .Event<Transaction.Event.Ackn>(
            Signal.Base.Q_SIG_TERMINATE_ACKN,
            TerminateAcknWhileTerminating)
         // A runnable may not confirm termination, because of stupid runnable menial exception handling
         // that accepts then processes every evq -> 
         .Event<Transaction.Event.Ackn>(
            Signal.Base.Q_SIG_UNHANDLED_REQUEST,
            TerminateAcknWhileTerminating)
         .EndState()
         .EndState();

         // IN DONE, we need to make sure to handle any messages sent to me
         DoneState.INIT_Remove()
         .ENTRY(() =>
         {
            // Keys are copied first because Done removes entries from _m_RegisteredRunnable, which
            // would break the enumeration.
            Collection<IRunnable> l_done_List = new Collection<IRunnable>();

            // All runnable objects registered with the thread were terminated
            foreach (KeyValuePair<IRunnable, RunnableInfo> l_RunnableReg in _m_RegisteredRunnable)
            {
               // Don't let myself blow up -> If I am in this list, it means I have already been cleaned up
               if (l_RunnableReg.Key == this)
                  continue;

               l_done_List.Add(l_RunnableReg.Key);
            }

            foreach (IRunnable l_Runnable in l_done_List)
            {
               Done(l_Runnable);
            }

            // All registered runnable object have been terminated
            // Need to terminate storekeeping just before exit -> because we are blow out of the scheduler 
            // prior to terminating myself
            Done(this);
            // Must follow Done(this): it marks the thread dead and drains the ordered list, so Run
            // returns false next.
            TerminateSelf();
            Q_TRAN(CurrentState["Done_Complete"]);
         })
         .EndState()
         .EndState();
      }

      //=========================================================================
      /// <summary>
      /// This should be called while the thread has been terminated - the thread is confirmed to be idle
      /// 
      /// We will do this while the RunnableExec is Locked
      /// The reason is that we don't want to exit the execgroup, while it is being used
      /// </summary>
      protected override void HandleTerminateReq()
      {
         // Counts runnables finished by Done during this request; reported back negated in the
         // acknowledgement.
         m_NumTerminated = 0;

         // Handles queued terminate requests in order; stops at the first one still waiting on
         // runnables.
         while (_m_QUEUE_EvTerminate.IsLinked())
         {
            Standard.Terminate.Req l_Ev = (Standard.Terminate.Req)_m_QUEUE_EvTerminate.Peek().Data;

            Standard.Terminate.Req t_evTerminate = new Standard.Terminate.Req(this, l_Ev.RunLevel);

            using (t_evTerminate)
            {
               // Go through the list of runnable objects
               // if run level >= threshold (e.g. 0 for thread) 
               // increment the terminated req count and send a event terminate to the 
               foreach (KeyValuePair<IRunnable, RunnableInfo> l_RunnableReg in _m_RegisteredRunnable)
               {
                  // Don't let myself blow up -> If I am in this list, it means I have already been cleaned up
                  if (l_RunnableReg.Key == this)
                     continue;

                  // We are alright to access IActiveEvRcvr, because it is just a volatile reference that will force the 
                  // termination of the local q is closed before this function executes
                  IActiveEvRcvr t_Target = l_RunnableReg.Key as IActiveEvRcvr;

                  // Each send adds a reference; PropagationCount then gives how many
                  // acknowledgements to expect.
                  Auto.Handle(t_Target, t_evTerminate.AddReference());
               }

               _m_TermAcknCount = t_evTerminate.PropagationCount;
            }

            // A thread-level request always goes to termination, even with zero runnables, and
            // stays queued.
            if (l_Ev.RunLevel == runLevel.SHUTDOWN)
            {
               Q_TRAN(TerminatingState.Parent);
               return;
            }

            // No runnables were asked to stop, so this request is acknowledged now and the next
            // queued one is tried.
            if (_m_TermAcknCount < 1)
            {
               _m_QUEUE_EvTerminate.RemoveOrdered();
               Transaction.Request l_Req = l_Ev.Accept(this);

               // I dispose of the terminate request sent to myself
               l_Ev.Dispose();

               // I don't have anything to terminate, so confirm TERMINATE_REQs
               l_Req.SendAckn(new Standard.Terminate.Ackn(this, 0));
            }
            else
               break;
         }
      }

      //=========================================================================
      private void _TerminateAckn(Transaction.Event.Ackn evAckn)
      {
         // Need to accept the ack
         evAckn.Accept(this);
         // Each accepted acknowledgement, including unhandled-request replies, counts toward the
         // outstanding total.
         _m_TermAcknCount--;
      }

      //=========================================================================
      /// <summary>
      /// Still Running
      /// </summary>
      /// <param name="evAckn"></param>
      /// <returns></returns>
      private SH_Action TerminateAcknWhileRunning(Transaction.Event.Ackn evAckn)
      {
         _TerminateAckn(evAckn);

         if (_m_TermAcknCount < 1)
         {
            // The oldest queued request is the one whose acknowledgements just completed, so it is
            // answered first.
            Standard.Terminate.Req l_Ev = (Standard.Terminate.Req)_m_QUEUE_EvTerminate.RemoveOrdered().Data;

            // While I am not running, I can accept a termination requests
            Transaction.Request l_Req = l_Ev.Accept(this);
            l_Ev.Dispose();

            l_Req.SendAckn(new Standard.Terminate.Ackn(this, -m_NumTerminated));

            // Continues with any further queued terminate requests.
            HandleTerminateReq();
         }
         return SH_Action.HANDLED;
      }

      //=========================================================================
      /// <summary>
      /// This may not confirm termination, because of stupid runnable exception handling
      /// that accepts then processes every evq
      /// </summary>
      /// <param name="evAckn"></param>
      /// <returns></returns>
      private SH_Action TerminateAcknWhileTerminating(Transaction.Event.Ackn evAckn)
      {
         _TerminateAckn(evAckn);

         // When a runnable terminates itself, it is removed from its parents _m_LIST_ExecRunnable in the Done method
         if (evAckn.Transaction.EvRcvr != null)
         {
            // Because a thread can also send a request termination ack, to another thread
            // only items that are runnable can be terminated
            IRunnable l_Runnable = evAckn.Transaction.EvRcvr.Target as IRunnable;

            if (l_Runnable != null)
            {
               // Unregisters the acknowledging runnable here, since a runnable that acknowledged
               // will not call Done itself.
               Done(l_Runnable);
            }
         }

         if (_m_TermAcknCount < 1)
         {
            // Because I am not listening to anything anymore, I will die on the next iteration
            Q_TRAN(CurrentState["../Terminating_Complete"]);
         }

         return SH_Action.HANDLED;
      }

      //=========================================================================
      // This part should be called while execgroup is LOCKED
      private void TerminateSelf()
      {
         _m_SK_API.IsThreadAlive = false;
         // Makes any Execute loop in progress stop at once.
         _m_Exec.Flags = ExecFlags.EVQ_LIST_ABANDON_THIS_PRIORITY;

         Debug.Assert(!_m_LIST_OrderedRunnable.IsLinked());

         // Accept (remove) remaining runnable objects
         while (_m_LIST_OrderedRunnable.RemoveOrdered() != _m_LIST_OrderedRunnable) ;
      }

      //=========================================================================
      /// <summary>
      /// This method can be accessed from outside the thread -> locks must be consistent
      /// We MUST lock the runnable object to: 1) avoid heap corruption, 2) make sure the correct state is inserted in the list
      /// </summary>
      /// <param name="runnable"></param>
      /// <param name="order"></param>
      public void Schedule(IRunnable runnable, OOO.Object order)
      {
         Boolean isWakeNecessary = false;

         lock (_m_lock)
         {
            // Unregistered runnables are ignored, so scheduling after Done has no effect.
            if (_m_RegisteredRunnable.ContainsKey(runnable))
            {
               RunnableInfo t_RunnableInfo = _m_RegisteredRunnable[runnable];

               // We can only run the top most version of a runnable object
               if (order > t_RunnableInfo.Latest)
               {
                  t_RunnableInfo.Latest = order;

                  // Already linked means it is already queued to run, so it is not inserted twice.
                  if (t_RunnableInfo.ELEMENT_ExecRunnable.IsLinked() == false)
                  {
                     // We move before that end of the list -> That will preserve determinism
                     // since the element are static linked list
                     Element<IRunnable> t_Element = _m_LIST_OrderedRunnable.Next;
                     // Strictly higher priority than the current head: it goes to the front and
                     // preempts the head's execution.
                     if (runnable.Priority < t_Element.Data.Priority)
                     {
                        // The list holding only its sentinel means the worker may be blocked in
                        // Wait and must be woken.
                        isWakeNecessary = _m_LIST_OrderedRunnable.IsLinked() == false;

                        // Even through interrupting the currently executing runnable object would alter
                        // the priority sequence, we know that that we can send the event, because there
                        // is nothing running ahead of us
                        _m_LIST_OrderedRunnable.MoveAfter(t_RunnableInfo.ELEMENT_ExecRunnable);
                        _m_Exec.Flags |= ExecFlags.EVQ_LIST_ABANDON_THIS_PRIORITY;
                     }
                     else
                     {
                        isWakeNecessary = _m_LIST_OrderedRunnable.IsLinked() == false;
                        // The list can only be empty here if the incoming runnable is at idle
                        // priority 255.
                        Debug.Assert(isWakeNecessary == false || runnable.Priority == 255);

                        // Well, we have to add behind the executing runnable -> because the thing
                        // running is higher on the execution order, and we our quantum now will
                        // be the idle service
                        _m_LIST_ReadyRunnable.AddBefore(t_RunnableInfo.ELEMENT_ExecRunnable);
                        // Run must merge the ready list before executing anything else, so this
                        // runnable ends up in priority order.
                        _m_Exec.Flags |= ExecFlags.EVQ_LIST_RESORT_AFTER_THIS_EXEC;
                     }

                     ChkList();
                  }
               }
            }
         }

         if (isWakeNecessary)
            Wake();
      }

      //=========================================================================
      /// <summary>
      /// This method can be accessed from outside the thread -> locks must be consistent
      /// We MUST lock the runnable object to: 1) avoid heap corruption, 2) make sure the correct state is inserted in the list
      /// </summary>
      /// <param name="runnable"></param>
      /// <param name="order"></param>
      public void Yield(IRunnable runnable, OOO.Object order)
      {
         // We need to yield to the thread
         Boolean isWakeNecessary = false;

         lock (_m_lock)
         {
            if (_m_RegisteredRunnable.ContainsKey(runnable))
            {
               RunnableInfo t_RunnableInfo = _m_RegisteredRunnable[runnable];
               // If the id's are equal, we removed the running runnable object from the process execution list

               // Yield Requests must come from the running object
               if (order > t_RunnableInfo.Latest)
               {
                  // Stamps the yield so a Schedule carrying an older stamp cannot relink it.
                  t_RunnableInfo.Latest = order;

                  if (t_RunnableInfo.ELEMENT_ExecRunnable.IsLinked() == true)
                  {
                     t_RunnableInfo.ELEMENT_ExecRunnable.Remove();
                     // Unlinking the running element removes it from the list; the flag makes Run
                     // stop executing it.
                     _m_Exec.Flags |= ExecFlags.EVQ_LIST_ABANDON_THIS_PRIORITY;
                  }
               }
               else
               {
                  // The object calling Yield is the one that is currently running. We are reseting its
                  // priority for when it decides to schedule/yield alot... this will keep its priority equal
                  // to that of a few other runnable objects
                  if (t_RunnableInfo.ELEMENT_ExecRunnable.IsLinked() == true)
                  {
                     // A stale yield while still linked only wakes the worker so it runs again.
                     isWakeNecessary = true;
                  }
               }
            }
         }

         if (isWakeNecessary)
            Wake();
      }

      //=========================================================================
      public override void Execute()
      {
         // Execute should never run after TerminateSelf; if it does, the list is drained again.
         if (_m_SK_API.IsThreadAlive == false)
         {
            Debug.Assert(false, "Thread running after it should have died");
            TerminateSelf();
         }
         else
            base.Execute();
      }

      //=========================================================================
      /// <summary>
      /// Starts the thread
      /// </summary>
      public virtual void Start()
      {
         Bind(this);
         StartBehavior();
      }

      //=========================================================================
      public virtual void End()
      {
      }

      //=========================================================================
      /// <summary>
      /// This is executed by the thread -
      /// The scheduler's throughput is the only uninterrruptted duration
      /// because rescheduling moves between priority queues is atomic
      /// and all other runnable objects do not acquire NEW active requests -
      /// this is why no locking is necessary
      /// </summary>
      /// <returns></returns>
      public Boolean Run()
      {
         // Returning false makes the OS thread loop exit and call End.
         if (_m_SK_API.IsThreadAlive == false)
         {
            return false;
         }
         // Loop until no more ready-to-run runnable objects
         do
         {
            // Move to a list -> self sort runnable execution
            // Search the ready list until find an item that has the != runnable than the top
            // prio runnable -> cut the ready list at its attachment
            while (true)
            {
               Element<IRunnable> r_CutRdyList;

               // Only the head of the ready list is read under the lock; the rest of the merge
               // relies on Run being the only caller.
               lock (_m_lock)
               {
                  r_CutRdyList = _m_LIST_ReadyRunnable.Next;

                  // Is List Empty
                  if (r_CutRdyList == _m_LIST_ReadyRunnable)
                  {
                     // Nothing left to merge, so both flags reset and the execution pass starts
                     // clean.
                     _m_Exec.Flags = 0;
                     break;
                  }
               }

               Byte l_prio = r_CutRdyList.Data.Priority;
               Element<IRunnable> r_CutOdrList = _m_LIST_OrderedRunnable;
               Element<IRunnable> e_CutOdrList = r_CutOdrList.Next;

               // Go through the schedulable list and look for a spot
               while (true)
               {
                  // Walks backwards from the tail, so a new element goes after the last one of
                  // equal or higher priority, keeping arrival order within a priority.
                  r_CutOdrList = r_CutOdrList.Prev;

                  if (r_CutOdrList == _m_LIST_OrderedRunnable)
                  {
                     // Now search for a hole in the static list
                     lock (_m_lock)
                     {
                        Element<IRunnable> r_End = _m_LIST_OrderedRunnable.Next;

                        // Nothing was inserted at the front meanwhile, so the element becomes the
                        // new head.
                        if (r_End == e_CutOdrList)
                        {
                           _m_LIST_OrderedRunnable.MoveAfter(r_CutRdyList);
                           break;
                        }

                        // We have a hole like so ABC[]DEF[]G -> A will always be top prio since it fails
                        // the next if statement
                        r_CutOdrList = e_CutOdrList;
                        e_CutOdrList = r_End;
                     }
                  }
                  else if (l_prio >= r_CutOdrList.Data.Priority)
                  {
                     r_CutOdrList.MoveAfter(r_CutRdyList);
                     break;
                  }
               }
            }

            ChkList();

            // Process all process in list
            while (true)
            {
               // Always taken from the front, so a higher-priority runnable moved there by
               // Schedule runs next.
               Element<IRunnable> r_Element = _m_LIST_OrderedRunnable.Next;

               // PopFront -> _m_LIST_ExecRunnable is the Head of the list -> so while the 
               // thread is processing it, anyone in the system could see it at then end of the list
               // While the thread is executing, it is highest priority
               // we use to start executing objects at the end of the list
               // given the event q was empty when an event arrived, and evq object was put to end of the list
               // and we immediately executee the runnable object because it was puts at the end of my list
               //   - We would get inconsistent system behavior
               //   - runnable objects execture randomly
               //   - further runnable object create more randomness, b/c they schedule other objects in the list
               if (r_Element == _m_LIST_OrderedRunnable)
               {
                  // If we support the strict ordered list, we will never trigger
                  // this assert -> because -> same reason as most likely to show up
                  // 1) Because of mutex/condition ordering -> the priority of a group of object should be same, 
                  //    but queue behavior will cause randomness in this regard 
                  //    -> FIX, organize bins in order of priority (after object is instantiated bins will not change)
                  // 2) @ compile time, objects would need a counter to resort themselves if they were the
                  //    last item, and the others were all of equal priority
                  break;
               }

               // Run the process
               IRunnable l_Runnable = r_Element.Data;

               // (_m_Exec.Flags & 1) is for the active while the thread is executing, the current
               // object is the highest prio
               while ((_m_Exec.Flags & ExecFlags.EVQ_LIST_ABANDON_THIS_PRIORITY) == 0)
               {
                  // 3) because of a runnable object holding the processor -> but we are designing against that

                  // 4) just leaving an object in front of an queue as it executes
                  l_Runnable.Execute();
               }

               // m_EVQ_LIST_RESORT_AFTER_THIS_EXEC is to wait until the thread is idle, and the only
               // ready object is the idle object, This prevents prevents the idle object from
               // re-running until the idle object is resorted correctly in the scheduler list
               // * I think this is necessary because under regular conditions the above while condition
               //   would stop the execution of the local q process item
               // * The second variable conditional ((_m_Exec.Flags & 1)) seems redundant
               if ((_m_Exec.Flags & ExecFlags.EVQ_LIST_RESORT_AFTER_THIS_EXEC) != 0)
               {
                  break;
               }

               // Re-enable the runnable -> only in the case where we did not remove it from the list
               lock (_m_lock)
               {
                  // Cleared under the lock so it cannot wipe out a flag bit set by Schedule at the
                  // same moment.
                  _m_Exec.Flags &= unchecked((ushort)~ExecFlags.EVQ_LIST_ABANDON_THIS_PRIORITY);
               }
            }
         }
         while (_m_Exec.Flags != 0);

         return _m_SK_API.IsThreadAlive;
      }

      //=========================================================================
      public void DisposeEventList(LinkList.Circ.Single.List<QF.Event.Object> eventList)
      {
         if (eventList.IsLinked())
         {
            // Disposing is done on this thread as an event; empty lists are not posted.
            postFIFO(new Thread.Event.DisposeEventList(eventList));
         }
      }

      //=========================================================================
      [Obsolete("Thread cannot start itself", true)]
      public void Start(Object thread)
      {  // NO STACK UTILIZATION -> To guard against utilization of an un-scheduled thread
      }

      //=========================================================================
      [Obsolete("Thread cannot start itself", true)]
      public void Start(IThread thread)
      {  // NO STACK UTILIZATION -> To guard against utilization of an un-scheduled thread
      }

      //=========================================================================
      ///<summary>
      /// Used to start a non-Thread
      ///</summary>
      //=========================================================================
      public void Start(IRunnable runnable)
      {
         // The thread is registered in its constructor and started by Start(), not through this
         // path.
         if (runnable == this)
         {
            Debug.Assert(false, "Thread cannot start itself");
         }
         else if (_m_SK_API.Enter() == true)
         {
            // retain the active ref, while I hook into the thread
            // I do this because the IRunnable object will be accessing
            // its event receiver, which must be an active object
            // and I do this because the runnable object will try to return
            // an object -- this will allow the runnable object to call close,
            // then die second to the storekeeper
            using (_m_SK_API)
            {
               lock (_m_lock)
               {
                  if (_m_RegisteredRunnable.ContainsKey(runnable))
                  {
                     Debug.Assert(false, "Starting an already running IRunnable object");
                     return;
                  }

                  // Registered before Bind so Schedule calls from the runnable's start are
                  // accepted.
                  _m_RegisteredRunnable[runnable] = new RunnableInfo(runnable);
               }

               runnable.Bind(this);

               Event.StartRunnable l_Ev = new Event.StartRunnable(runnable);

               // Posting fails when the thread has not started; the registration is then undone.
               if (EventIn(l_Ev) == false)
               {
                  l_Ev.Dispose();
                  Debug.Assert(false, "Starting an IRunnable before thread is started");
                  runnable.Unbind();
                  _m_RegisteredRunnable.Remove(runnable);
               }
            }
         }
      }

      //=========================================================================
      /// <summary>
      /// Remove from the local q thread representation for run level 1
      /// </summary>
      /// <param name="runnable"></param>
      public void Done(IRunnable runnable)
      {
         // Calling this twice or with an unknown runnable does nothing. The registry is read and
         // changed under the lock; EndBehavior and Unbind run outside it, because Unbind waits for
         // a Put that may be waiting for the lock in Schedule.
         bool registered;
         lock (_m_lock)
         {
            registered = _m_RegisteredRunnable.ContainsKey(runnable);
         }

         if (registered)
         {
            // I may not have to track this, since it is redundant
            // if the rest of the system is functioning -- this may help with debugging
            m_NumTerminated++;

            runnable.EndBehavior();
            runnable.Unbind();

            lock (_m_lock)
            {
               // This Q entry should already be removed, because it was used to terminate the runnable
               Debug.Assert(_m_RegisteredRunnable[runnable].ELEMENT_ExecRunnable.IsLinked() == false);

               _m_RegisteredRunnable.Remove(runnable);
            }
         }
      }

      #endregion
   }
   #endregion
}
