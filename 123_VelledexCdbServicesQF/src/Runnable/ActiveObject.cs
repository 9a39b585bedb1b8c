/*
 * Runs an active object whose events are queued and handled by a hierarchical state machine on a
 * bound thread. Events enter m_EventQueue through EventIn, postFIFO or postLIFO. Each Execute call
 * takes one event off the queue and dispatches it to the state machine built in the constructor.
 * That machine settles in QA_main under QActive_Running. The first terminate request (Req) drives
 * it through a chain of nested states ending in QActive_Done, whose exit tells the thread it is
 * done and acknowledges the request.
 */
namespace Velledex.CdbServices.QF.Runnable
{
    using System;
    using Interfaces;
    using StateMachine;
    using static Event.Standard.Terminate;

    using static LinkList.Circ.Single;
    using static StateMachine.Hsm;

    public abstract class ActiveObject : ActiveEvRcvr
    {
        protected StateMachine.HsmAsClassMember m_StateMachine;
        protected EvQueue m_EventQueue;
        /// <summary>
        /// Count reported in the terminate acknowledgement; set to 1 on entering
        /// QActive_Terminating.
        /// </summary>
        protected int m_NumTerminated;

        /// <summary>
        /// Holds every terminate request received; the oldest is acknowledged on leaving
        /// QActive_Done and the rest are disposed then.
        /// </summary>
        protected List<Event.Object> _m_QUEUE_EvTerminate;

        protected ActiveObject(byte priority, byte runLevel = runLevel.USER_HIGHEST) : base(priority, runLevel)
        {
            {
                _m_QUEUE_EvTerminate = new List<Event.Object>();

                m_EventQueue = new EvQueue();

                m_StateMachine = new HsmAsClassMember();
                // The initial transition goes to QActive_top, whose INIT lands in QActive_Running.
                // That INIT reads RootState only when it runs, so it reaches QA_main once
                // RootState is reassigned below.
                m_StateMachine.RootState
                    .InitialState(ev => Q_INIT(m_StateMachine.RootState["QActive_top"]))

                    .State("QActive_top")
                    .INIT(() => Q_INIT(CurrentState["QActive_Running"]))
                    .Event((Req ev) =>
                    {
                        // Checked before queuing so only the first of several terminate requests
                        // starts the shutdown; later ones just wait in the queue.
                        bool terminateAlreadyQueued = _m_QUEUE_EvTerminate.IsLinked();
                        _m_QUEUE_EvTerminate.PutFIFO(new LinkList.Circ.Single.Element<Event.Object>(ev.AddReference()));  // queue the terminate request
                        if (!terminateAlreadyQueued)
                        {
                            HandleTerminateReq();   // if there is anything in the queue, handle it
                        }
                        else
                        {
                            // a terminate request is already being handled
                        }

                        return SH_Action.HANDLED;
                    })

                    .State("QActive_Running")
                    .INIT(() => Q_INIT(RootState))
                    .Event((Req ev) =>
                    {
                        // Example: with RunLevel 32, a request at level 40 is accepted here and
                        // acknowledged with a count of 0 while the object keeps running. A request
                        // at level 10 is not handled here and rises to QActive_top, which queues
                        // it and begins termination.
                        if (ev.RunLevel > RunLevel)  // event of higher priority than my_priority (_m_RunLevel)?
                        {
                            var transaction = ev.Accept(this);      // accept the transaction for the req event
                            transaction.SendAckn(new Ackn(this, 0));    // send event to myself
                            return SH_Action.HANDLED;           // element was handled
                        }
                        else
                            return SH_Action.NOT_HANDLED;       // element was NOT handled, go to super-state and handle it
                    })

                    .State("QA_main")
                    .EndState().EndState()     // QA_main, QActive_Running

                    .State("QActive_Terminating")
                    .INIT(() => Q_INIT(TerminatingState))
                    .ENTRY(() => { m_NumTerminated = 1; })   // Only m_EventQueue was processed, m_NumTerminated = # of elements processed.

                    .State("QActive_Unsubscribing")
                    .ENTRY(() => Q_TRAN(CurrentState["../Done"]))

                    .EndState() // state Unsubscribing, 

                    .State("QActive_Done")
                    .ENTRY(() => Q_STOP())
                    .EXIT(() =>
                    {
                        // The thread is told first, then the oldest queued request is accepted,
                        // acknowledged with m_NumTerminated and disposed. Any further queued
                        // requests are then released through DisposeEventList.
                        if (my_Thread != null) my_Thread.Done(this);

                        var terminateEvent = (Req)_m_QUEUE_EvTerminate.RemoveOrdered().Data;
                        var transaction = terminateEvent.Accept(this);
                        var terminateAckn = new Ackn(this, m_NumTerminated);
                        terminateEvent.Dispose();

                        transaction.SendAckn(terminateAckn);

                        DisposeEventList(_m_QUEUE_EvTerminate);
                    })

                    .EndState()

                    // end of Terminating state_machine
                    .EndState()        // QActive_Running, or QActive_Terminating
                    .EndState();       // QActive_top

                RootState =
                    m_StateMachine.RootState["QActive_top/QActive_Running/QA_main"];

                //prepare the Terminating Nested State Machine
                StateDescriptor termState = m_StateMachine.RootState["QActive_top/QActive_Terminating"];

                // Terminating and Done are built as child states of QActive_Terminating after the
                // main tree, with termState giving absolute targets. Terminating_Complete leads to
                // QActive_Unsubscribing, whose entry moves on to Done, and Done_Complete leads to
                // QActive_Done.
                TerminatingState = termState.State("Terminating");
                TerminatingState
                .INIT(() => Q_INIT(CurrentState["Terminating_Complete"]))

                .State("Terminating_Complete")
                .ENTRY(() => Q_TRAN(termState["QActive_Unsubscribing"]))

                .EndState()

                .EndState();

                DoneState = termState.State("Done");
                DoneState
                .INIT(() => Q_INIT(CurrentState["Done_Complete"]))

                .State("Done_Complete")
                .ENTRY(() => Q_TRAN(termState["QActive_Done"]))

                .EndState()

                .EndState();
            }
        }

        /// <summary>
        /// Does nothing while no terminate request is queued; otherwise transitions to
        /// QActive_Terminating, the parent of TerminatingState, whose INIT then descends into the
        /// Terminating chain.
        /// </summary>
        protected virtual void HandleTerminateReq()
        {
            if (!_m_QUEUE_EvTerminate.IsLinked()) return;

            Q_TRAN(TerminatingState.Parent);
        }

        protected StateDescriptor RootState { get; private set; }
        protected StateDescriptor CurrentState { get { return m_StateMachine.CurrentState; } }

        protected StateDescriptor TerminatingState { get; private set; }
        protected StateDescriptor DoneState { get; private set; }

        protected SH_Action Q_INIT(StateDescriptor target)
        {
            return m_StateMachine.Q_INIT(target);
        }

        protected SH_Action Q_TRAN(StateDescriptor target)
        {
            return m_StateMachine.Q_TRAN(target);
        }

        protected SH_Action Q_STOP()
        {
            return m_StateMachine.Q_STOP();
        }

        /// <summary>
        /// The thread is attached first, then the queue is bound to this object; Unbind undoes
        /// these in the reverse order.
        /// </summary>
        public override void Bind(IThread_IRunnable thread)
        {
            base.Bind(thread);
            m_EventQueue.Bind(this);
        }

        public override void Unbind()
        {
            m_EventQueue.Unbind();  // first dump out any events held in the message queue
            base.Unbind();          // second unbind from the thread
        }

        public override void StartBehavior()
        {
            base.StartBehavior();
            m_StateMachine.StartBehavior();
        }

        public override void EndBehavior()
        {
            base.EndBehavior();
        }

        /// <summary>
        /// Handles at most one event per call; an empty queue yields null and nothing happens. The
        /// event is marked as executing for this object, then Event.Receiver.Auto.Handle dispatches
        /// it to the state machine using its LC_Forward.
        /// </summary>
        public override void Execute()
        {
            var ev = m_EventQueue.RemoveOrdered();
            if (ev != null)
            {
                ev.LC_Exec(this);
                Event.Receiver.Auto.Handle(ev.LC_Forward, this, m_StateMachine);
            }
        }

        public void Start(IThread thread)
        {
            thread.Start(this);
        }

        /// <summary>
        /// Event handler that forwards an incoming event into the event queue.
        /// 
        /// (active event receivers should follow EventIn rules for invocation)
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public override bool EventIn(Event.Object ev)
        {
            // Unlike the base receiver, which rejects, this forwards the event into m_EventQueue
            // and returns the forward's result; the state machine sees it only in a later Execute.
            ev.LC_Enter(EventIn);
            return ev.LC_Forward(this, m_EventQueue);
        }

        // post from QM or AO objects ONLY into 'this' active-agent queue
        public void postFIFO(Event.Object ev)
        {
            ev.LC_Enter(this);
            // postFIFO and postLIFO differ only in which put method of m_EventQueue receives the
            // event.
            Event.Receiver.Auto.Handle(ev.LC_Forward, this, m_EventQueue.PutFIFO);
        }

        public void postLIFO(Event.Object ev)
        {
            ev.LC_Enter(this);
            Event.Receiver.Auto.Handle(ev.LC_Forward, this, m_EventQueue.PutLIFO);
        }
    }
}
