using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CdbServices.QF.Event.Signal;
using Velledex.CdbServices.QF.Event;
using Enum = System.Enum;
using Object = Velledex.CdbServices.QF.Event.Object;
using SignalObject = Velledex.CdbServices.QF.Event.Signal.Object;
using StdEv = Velledex.CdbServices.QF.Event.Standard.StateMachine;
using Velledex.CdbServices.QF.Event.Standard;
using Q = Velledex.CdbServices.QF.Event.Signal.Kernel;
using System.Reflection;

namespace Velledex.CdbServices.QF.StateMachine
{ 
    using IEvRcvr = Interfaces.IEvRcvr;
    using static Debug;

    /// <summary>Implements FSM with Hierarchical State Machine</summary>
    public class Hsm : Sm, IEvRcvr
    {
        /// <summary>Indicates the UML compliant implementation of the hierarchical state machine</summary>
        public const bool QF_HSM_UML_IMPL = true;

        #region Nested types
        /// <summary>Type of State control handler</summary>
        public delegate void DEL_CtrlHandler();

        /// <summary>Type of State handler</summary>
        public delegate SH_Action DEL_StateHandler(Object ev);

        /// <summary>State handling result codes</summary>
        public enum SH_Action
        {
            /// <summary>Action was handled</summary>
            HANDLED, 
            /// <summary>Action was not handled</summary>
            NOT_HANDLED,
            /// <summary>Action was not handled and will not be retried</summary>
            NOT_HANDLED_FINAL
        };

        /// <summary>State descriptor</summary>
        /// <remarks>Instances refer to a single state defined in a uniquely for hierarchical state machine.</remarks> 
        public class StateDescriptor
        {
            #region Private member variable
            /// <summary>Collection of event handlers associated with the state</summary>
            protected Dictionary<uint, DEL_StateHandler> m_Events;

            /// <summary>Collection of child states of the state</summary>
            protected List<StateDescriptor> m_Children;
            #endregion

            #region Private & protected methods

            /// <summary>Constructor for derived classes</summary>
            /// <param name="name">Name of the state</param>
            protected StateDescriptor(string name)
            {
                // State names must not contain '/', since '/' separates the parts of paths in
                // FindState.
                Debug.Assert(!name.Contains("/"), "State name must not contain / characters");

                Name = name;
                m_Children = new List<StateDescriptor>();
                m_Events = new Dictionary<uint, DEL_StateHandler>();
                // By default, all states ignore all events including Q_SIG_INIT, Q_SIG_ENTRY and Q_SIG_EXIT
                // (events on which the states must respond are specified at ena when the state is created)
                m_Events[0u] = STATE_ignore_all_events;
            }

            /// <summary>Internal API for state creation</summary>
            /// <param name="stateName">Name of the newly defined state</param>
            /// <param name="allowExisting">true, if overriding an existing state definition is possible</param>
            /// <returns>Newly defined state descriptor object</returns>
            protected StateDescriptor CreateState(string stateName, bool allowExisting)
            {
                // The name is resolved as a path, so "..", "." or "/..." can return an existing
                // state other than a direct child. A new child is created only when nothing is
                // found.
                StateDescriptor retVal = FindState(stateName);
                if (retVal == null)
                {
                    // The new child's level is its parent's level plus one. This level is what
                    // StateTransition uses to line up source and target.
                    retVal = new StateDescriptor(stateName, this);
                    m_Children.Add(retVal);
                }
                else
                {
                    // With allowExisting, the existing descriptor is returned unchanged, along
                    // with its handlers and children.
                    Debug.Assert(allowExisting, "State " + stateName + " already defined");
                }
                return retVal;
            }

            /// <summary>Internal API for checking a conflict/override of an event definition</summary>
            /// <param name="sig">Event signal</param>
            /// <param name="allowExisting">true, if overriding an already existing event definition is allowed</param>
            /// <returns>true, if overriding an already existing event definition is allowed</returns>
            protected bool CheckEventOverride(Enum sig, bool allowExisting)
            {
                bool retVal = true;
                if (!allowExisting)
                {
                    // The default handler lives under key 0, so redefining it is a conflict only
                    // when something other than STATE_ignore_all_events is already there.
                    if (SignalObject.AreEqual(sig, Q.Q_SIG_EMPTY))
                    {
                        // Check, if event handler is the "ignore unknow events" default handler.
                        if (m_Events[0u] != new DEL_StateHandler(STATE_ignore_all_events))
                            retVal = false;
                    }
                    else
                    {
                        // Event can be defined only if no handler previously defined
                        retVal = !m_Events.ContainsKey(SignalObject.as_uint(sig));
                    }
                }
                return retVal;
            }

            /// <summary>Internal API for event definition</summary>
            /// <remarks>
            /// <para>States "subscribe" to particular events. This method is responsible for creating the "subscription" and 
            /// the event handler function to be called when an instance of the event is dispatched into the state machine.</para>
            /// </remarks>
            /// <param name="sig">Signal associated with the event</param>
            /// <param name="handler">Event handler delegate</param>
            /// <param name="allowExisting">true, if overriding an event subscription is allowed</param>
            /// <returns>Self reference</returns>
            protected StateDescriptor CreateEvent(Enum sig, DEL_StateHandler handler, bool allowExisting)
            {
                var valid = CheckEventOverride(sig, allowExisting);
                Debug.Assert(valid, "Event " + (sig?.ToString()) + "(" + SignalObject.as_uint(sig) + ") already defined");
                // A null handler leaves any existing entry untouched, so a null override is a
                // no-op beyond the assert.
                if (handler != null)
                    m_Events[SignalObject.as_uint(sig)] = handler;
                return this;
            }
            #endregion

            #region Private properties

            /// <summary>Name of the state</summary>
            /// <remarks>Names cannot have the '/' character inside and understands the following special names
            /// ".", "..", "//" for navigating the hierarchy and uneqivocally identifying a state</remarks> 
            public string Name { get; protected set; }

            /// <summary>Fully qualified name of the state</summary>
            public string FullyQualifiedName
            {
                get
                {
                    // The path is built from the state upwards, stopping below the top state,
                    // whose name is left out. Example: with top > A > B, B yields "/A/B". A direct
                    // child of top yields "/" plus its own name.
                    StateDescriptor st = this;
                    string sName = st.Name;
                    do
                    {
                        // Calling this on the top state yields "/" plus the top state's name,
                        // because its parent is itself.
                        st = st.Parent;
                        // Handle termination for the Top state which is parent to itself
                        if (st.Parent == st)
                            break;
                        sName = (st.Name + '/' + sName);
                    } while (true) ;
                    return "/" + sName;
                }
            }

            /// <summary>Parent of the state</summary>
            public StateDescriptor Parent { get; protected set; }

            /// <summary>State nest level</summary>
            public ushort Level { get; protected set; }
            #endregion

            #region Public methods
            /// <summary>Creates a child state of the <paramref name="parent"/> state</summary>
            /// <param name="name">Name of the state</param>
            /// <param name="parent">Parent state</param>
            public StateDescriptor(string name, StateDescriptor parent) : this(name)
            {
                Parent = parent;
                // Levels are ushort values that count the distance from the top state, which has
                // level 0.
                Level = (ushort)(parent.Level + 1);
            }

            /// <summary>Invokes the handler subscribed to the signal of the event, or the default handler</summary>
            /// <param name="ev">Event to be handled</param>
            /// <returns>Result of handling the event</returns>
            protected internal SH_Action callHandler(Object ev)
            {
                DEL_StateHandler handler;
                // Signals without a subscription fall through to the entry under key 0, the
                // state's default handler. By default that handler ignores the event, so it
                // bubbles to the parent.
                if (m_Events.ContainsKey(ev.Sig))
                    handler = m_Events[ev.Sig];
                else
                    handler = m_Events[0u];
                return handler(ev);
            }

            /// <seealso cref="CreateState"/> with the <paramref name="allowExisting"/> set to <c>false</c> 
            public StateDescriptor State(string stateName)
            {
                return CreateState(stateName, false);
            }

            /// <seealso cref="CreateState"/> with the <paramref name="allowExisting"/> set to <c>true</c> 
            public StateDescriptor State_Override(string stateName)
            {
                return CreateState(stateName, true);
            }

            /// <summary>Removes a child state</summary>
            /// <param name="stateName">Name of the state to remove</param>
            /// <returns>Self reference</returns>
            public StateDescriptor State_Remove(string stateName)
            {
                // This checks the name of this state, not stateName, and FindState still resolves
                // stateName as a path.
                Debug.Assert(!Name.Contains("."), "State name must not contain . charabters");
                StateDescriptor state = FindState(stateName);
                if (state != null)
                    m_Children.Remove(state);
                return this;
            }

            /// <summary>Ends the definition of the state</summary>
            /// <returns>Parent state</returns>
            public StateDescriptor EndState()
            {
                return Parent;
            }

            /// <seealso cref="CreateEvent"/> with the <paramref name="allowExisting"/> set to <c>false</c> 
            public StateDescriptor Event(Enum sig, DEL_StateHandler handler)
            {
                return CreateEvent(sig, handler, false);
            }

            /// <seealso cref="CreateEvent"/> with the <paramref name="allowExisting"/> set to <c>true</c> 
            public StateDescriptor Event_Override(Enum sig, DEL_StateHandler handler)
            {
                return CreateEvent(sig, handler, true);
            }

            /// <summary>Removes the event subscription for the signal <paramref name="sig"/></summary>
            /// <param name="sig">Signal associated with the event</param>
            /// <returns>Self reference</returns>
            public StateDescriptor Event_Remove(Enum sig)
            {
                if (SignalObject.AreEqual(sig, Q.Q_SIG_EMPTY))
                {
                    // Restore the default handler
                    m_Events[0u] = STATE_ignore_all_events;
                }
                else
                {
                    // Removing a signal that was never subscribed does nothing.
                    m_Events.Remove(SignalObject.as_uint(sig));
                }
                return this;
            }

            public StateDescriptor INIT(DEL_CtrlHandler handler)
            {
                // The control-handler wrappers always report HANDLED. In StateTransition, that
                // means every state with an INIT handler must call Q_INIT() or Q_TRAN() from it.
                return CreateEvent(Q.Q_SIG_INIT, (Object ev) =>
                {
                    handler();
                    return SH_Action.HANDLED;
                }, false);
            }

            public StateDescriptor ENTRY(DEL_CtrlHandler handler)
            {
                return CreateEvent(Q.Q_SIG_ENTRY, (Object ev) =>
                {
                    handler();
                    return SH_Action.HANDLED;
                }, false);
            }

            public StateDescriptor EXIT(DEL_CtrlHandler handler)
            {
                return CreateEvent(Q.Q_SIG_EXIT, (Object ev) =>
                {
                    handler();
                    return SH_Action.HANDLED;
                }, false);
            }

            public StateDescriptor INIT_Override(DEL_CtrlHandler handler)
            {
                return Event_Override(Q.Q_SIG_INIT, (DEL_StateHandler)((Object ev) =>
                {
                    handler();
                    return SH_Action.HANDLED;
                }));
            }

            public StateDescriptor ENTRY_Override(DEL_CtrlHandler handler)
            {
                return Event_Override(Q.Q_SIG_ENTRY, (DEL_StateHandler)((Object ev) =>
                {
                    handler();
                    return SH_Action.HANDLED;
                }));
            }

            public StateDescriptor EXIT_Override(DEL_CtrlHandler handler)
            {
                return Event_Override(Q.Q_SIG_EXIT, (DEL_StateHandler)((Object ev) =>
                {
                    handler();
                    return SH_Action.HANDLED;
                }));
            }

            public StateDescriptor INIT_Remove()
            {
                return Event_Remove(Q.Q_SIG_INIT);
            }

            public StateDescriptor ENTRY_Remove()
            {
                return Event_Remove(Q.Q_SIG_ENTRY);
            }

            public StateDescriptor EXIT_Remove()
            {
                return Event_Remove(Q.Q_SIG_EXIT);
            }

            /// <summary>Defines the default handler of the state</summary>
            public StateDescriptor Event(DEL_StateHandler handler)
            {
                return CreateEvent(Q.Q_SIG_EMPTY, handler, false);
            }

            /// <summary>Overrides the default handler of the state</summary>
            public StateDescriptor Event_Override(DEL_StateHandler handler)
            {
                return CreateEvent(Q.Q_SIG_EMPTY, handler, true);
            }

            /// <summary>Restores the default handler of the state</summary>
            public StateDescriptor Event_Remove()
            {
                return Event_Remove(Q.Q_SIG_EMPTY);
            }

            public StateDescriptor Event<TEv>(DEL_StateHandler<TEv> handler)
                where TEv : Object
            {
                // The signal is looked up from the event type, so TEv must expose a public static
                // readonly Enum field named Signal.
                return CreateEvent(AutoEvent<TEv>.Signal.Get(), AutoEvent<TEv>.Handler.Get(handler), false);
            }

            public StateDescriptor Event_Override<TEv>(DEL_StateHandler<TEv> handler)
                where TEv : Object
            {
                return CreateEvent(AutoEvent<TEv>.Signal.Get(), AutoEvent<TEv>.Handler.Get(handler), true);
            }

            public StateDescriptor Event_Remove<TEv>()
                where TEv : Object
            {
                return Event_Remove(AutoEvent<TEv>.Signal.Get());
            }

            public StateDescriptor Event<TEvArgs>(Func<EventHandler<TEvArgs>> get_handler)
                where TEvArgs : EventArgs
            {
                return CreateEvent(AutoEvent<EventArgs<TEvArgs>>.Signal.Get(), AutoEventEvArgs<TEvArgs>.Handler(get_handler), false);
            }

            public StateDescriptor Event_Override<TEvArgs>(Func<EventHandler<TEvArgs>> get_handler)
                where TEvArgs : EventArgs
            {
                return CreateEvent(AutoEvent<EventArgs<TEvArgs>>.Signal.Get(), AutoEventEvArgs<TEvArgs>.Handler(get_handler), true);
            }

            public StateDescriptor Event<TEvArgs>(DEL_StateHandler<EventArgs<TEvArgs>> handler)
                where TEvArgs : EventArgs
            {
                return CreateEvent(AutoEvent<EventArgs<TEvArgs>>.Signal.Get(), AutoEvent<EventArgs<TEvArgs>>.Handler.Get(handler), false);
            }

            public StateDescriptor Event_Override<TEvArgs>(DEL_StateHandler<EventArgs<TEvArgs>> handler)
                where TEvArgs : EventArgs
            {
                return CreateEvent(AutoEvent<EventArgs<TEvArgs>>.Signal.Get(), AutoEvent<EventArgs<TEvArgs>>.Handler.Get(handler), true);
            }

            public StateDescriptor Event<TEv>(Enum sig, DEL_StateHandler<TEv> handler)
                where TEv : Object
            {
                return CreateEvent(sig, AutoEvent<TEv>.Handler.Get(handler), false);
            }

            public StateDescriptor Event_Override<TEv>(Enum sig, DEL_StateHandler<TEv> handler)
                where TEv : Object
            {
                return CreateEvent(sig, AutoEvent<TEv>.Handler.Get(handler), true);
            }

            /// <summary>Finds a state by its path relative to this state</summary>
            /// <param name="statePath">Path of state names separated by '/'; "." is the current state, ".." the parent state
            /// and a leading '/' starts at the top state</param>
            /// <returns>State descriptor found or <c>null</c></returns>
            public StateDescriptor FindState(string statePath)
            {
                // Example: "/A/B" splits into "", "A", "B". The leading empty part sends the
                // search to the top, then it descends through A to B. "A//B" ends up at the same
                // B, because empty parts after the first are skipped.
                string[] parts = statePath.Split('/');
                StateDescriptor st = this;
                int index = 0;
                foreach (string part in parts)
                {
                    if (part == ".")
                    {
                    }
                    else if (part == "..")
                    {
                        // ".." on the top state stays at the top, since the top is its own parent.
                        st = st.Parent;
                    }
                    else if (part == "")
                    {
                        if (index == 0)
                        {
                            // Leading '/' - navigate up to the top state which is parent to itself
                            while (st.Parent != st)
                                st = st.Parent;
                        }
                        else
                        {
                            // continue also skips the index increment, so a later empty part is
                            // never treated as leading.
                            continue;
                        }
                    }
                    else
                    {
                        // Names are matched exactly and case-sensitively, and only among direct
                        // children. The first unknown name ends the search with null.
                        st = st.m_Children.Find(x => x.Name.Equals(part));
                        if (st == null)
                            break;
                    }
                    index++;
                }
                return st;
            }

            /// <seealso cref="FindState(string)"/>
            public StateDescriptor this[string stateName]
            {
                get
                {
                    return FindState(stateName);
                }
            }
            #endregion

            #region Private definitions
            /// <summary>State handler delegate signature - for events derived directly from <see cref="Object"/></summary>
            /// <typeparam name="TEv">Event type - derived from <see cref="Object"/> class</typeparam>
            /// <param name="ev">Event</param>
            /// <returns>Result of handling the event</returns>
            public delegate SH_Action DEL_StateHandler<TEv>(TEv ev) 
                where TEv : Object;

            /// <summary>Utility class for autogeneration of handler translators (from TEv derived from Object to Object) and signals</summary>
            protected class AutoEvent<TEv> 
                where TEv : Object
            {
                /// <summary>Implements translation between state handler delegate signatures - from handler with type <typeparamref name="TEv"/> to
                /// handler with type <see cref="Object">Event.Object</see></summary>
                public class Handler
                {
                    /// <summary>Generates handler translator</summary>
                    /// <param name="handler">Handler with event type <typeparamref name="TEv"/></param>
                    /// <returns>Handler with event type <see cref="Object"/></returns>
                    public static DEL_StateHandler Get(DEL_StateHandler<TEv> handler)
                    {
                        return (Object ev) =>
                        {
                            // The cast throws InvalidCastException if an event registered under
                            // this signal is not actually a TEv.
                            return handler((TEv)ev);
                        };
                    }
                }

                /// <summary>Finds or autogenerates signal associated with event type <typeparamref name="TEv"/></summary>
                public class Signal
                {
                    /// <summary>Member field name storing the Signal</summary>
                    private const string SigString = "Signal";
                    /// <summary>
                    /// Held in a static field of the generic class, so the reflection lookup runs
                    /// once per event type, at type initialization.
                    /// </summary>
                    private static readonly Enum _s_Sig = _GetSignal();

                    /// <summary>Access functon for cached internal signal</summary>
                    /// <returns><see cref="Enum"/> representing a signal associted with event of type <typeparamref name="TEv"/></returns>
                    public static Enum Get()
                    {
                        return _s_Sig;
                    }

                    /// <summary>Determines a signal associated with an event of type <typeparamref name="TEv"/>.</summary>
                    /// <returns>Signal associateed with the event type</returns>
                    /// <remarks>Currently, the method finds a signal as a static member field named <see cref="SigString"/></remarks>
                    private static Enum _GetSignal()
                    {
                        FieldInfo sigField = null;
                        // The search walks up the base types, so a derived event type without its
                        // own Signal field uses the nearest base class's signal.
                        for (var t = typeof(TEv); t != null; t = t.BaseType)
                        {
                            sigField = t.GetField(SigString, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
                            if (sigField != null)
                                break;
                        }
                        Debug.Assert(sigField != null, typeof(TEv)?.ToString() + ".Signal does not exist");
                        Debug.Assert(sigField.FieldType == typeof(Enum), typeof(TEv)?.ToString() + ".Signal is not System.Enum type");
                        Debug.Assert(sigField.IsStatic, typeof(TEv)?.ToString() + ".Signal is not static");
                        Debug.Assert(sigField.IsPublic, typeof(TEv)?.ToString() + ".Signal is not public");
                        Debug.Assert(sigField.IsInitOnly, typeof(TEv)?.ToString() + ".Signal is not readonly");

                        // GetValue(null) reads the static field; if the asserts were compiled out
                        // and the field is missing, this line throws.
                        var sig = (Enum)sigField.GetValue(null);
                        
                        return sig;
                    }
                }
            }

            /// <summary>Utility class for autogeneration of handler translators for events carrying <typeparamref name="TEvArgs"/></summary>
            protected class AutoEventEvArgs<TEvArgs>
                where TEvArgs : EventArgs
            {
                /// <summary>Generates a state handler invoking the event handler returned by <paramref name="getHandler"/></summary>
                /// <param name="getHandler">Getter of the event handler</param>
                /// <returns>Handler with event type <see cref="Object"/></returns>
                public static DEL_StateHandler Handler(Func<EventHandler<TEvArgs>> getHandler)
                {
                    if (getHandler != null)
                    {
                        return (Object ev) =>
                        {
                            // The getter is called on every dispatch, so the handler returned at
                            // that moment is the one used.
                            EventHandler<TEvArgs> handler = getHandler();
                            // A false result from the invoked handler lets the event bubble to the
                            // parent state.
                            return Receiver.InvokeEventHandler<TEvArgs>(handler, (EventArgs<TEvArgs>)ev) ? SH_Action.HANDLED : SH_Action.NOT_HANDLED;
                        };
                    }
                    else
                    {
                        Debug.Assert(false, "Handler getter delegate must NOT be null");
                        // A null getter yields a null handler, which CreateEvent then skips.
                        return null;
                    }
                }
            }
            #endregion
        }

        /// <summary>Descriptor of the "Top" top State</summary>
        /// <remarks>
        /// <para>This type defines an interface to create and navigate state hierarchy including events to-be-received in states.</para>
        /// <para>Invocation of methods creating states and events stores information allowing subsequent access and/or construction 
        /// of child states</para>
        /// </remarks>
        public class TopStateDescriptor : StateDescriptor
        {
            #region Private member variables
            /// <summary>Pointer to the initial state</summary>
            public StateDescriptor StartState { get; protected set; }
            #endregion

            #region Private methods
            /// <summary>Internal API for creating an Initial state</summary>
            /// <param name="handler">Handler to be invoked at the type of transition to the initial state</param>
            /// <param name="allowExisting">true, if redifining an Initial state is allowed</param>
            /// <returns>Self reference</returns>
            protected TopStateDescriptor CreateInitialState(DEL_StateHandler handler, bool allowExisting)
            {
                // Without allowExisting, a second initial state trips this assert.
                Debug.Assert(allowExisting || StartState == null, "Initial state already defined");
                // The start state is an ordinary child named "__initial__". Its default handler
                // receives the start event in StartBehavior.
                StartState = allowExisting ? State_Override("__initial__").Event_Override(handler) : State("__initial__").Event(handler);
                return this;
            }
            #endregion


            #region Overriden state hierarchy and event definition methods - for Top state, these are not applicable

            /// <summary>
            /// With error set to true, each of these hidden members is a compile error when called
            /// through a TopStateDescriptor reference. Through a StateDescriptor reference, the
            /// base methods are still reachable because they are hidden with new, not overridden.
            /// </summary>
            [Obsolete("Cannot add events to TOP level", true)]
            public new TopStateDescriptor Event(Enum sig, DEL_StateHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot override events at TOP level", true)]
            public new TopStateDescriptor Event_Override(Enum sig, DEL_StateHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot remove events from TOP level", true)]
            public new TopStateDescriptor Event_Remove(Enum sig)
            {
                return this;
            }

            [Obsolete("Cannot add INIT event to TOP level", true)]
            public new TopStateDescriptor INIT(DEL_CtrlHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot add ENTRY event to TOP level", true)]
            public new TopStateDescriptor ENTRY(DEL_CtrlHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot add EXIT event to TOP level", true)]
            public new TopStateDescriptor EXIT(DEL_CtrlHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot override INIT event at TOP level", true)]
            public new TopStateDescriptor INIT_Override(DEL_CtrlHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot override ENTRY event at TOP level", true)]
            public new TopStateDescriptor ENTRY_Override(DEL_CtrlHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot override EXIT event at TOP level", true)]
            public new TopStateDescriptor EXIT_Override(DEL_CtrlHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot remove INIT event from TOP level", true)]
            public new TopStateDescriptor INIT_Remove()
            {
                return this;
            }

            [Obsolete("Cannot remove ENTRY event from TOP level", true)]
            public new TopStateDescriptor ENTRY_Remove()
            {
                return this;
            }

            [Obsolete("Cannot remove EXIT event from TOP level", true)]
            public new TopStateDescriptor EXIT_Remove()
            {
                return this;
            }

            [Obsolete("Cannot add events to TOP level", true)]
            public new TopStateDescriptor Event(DEL_StateHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot override events at TOP level", true)]
            public new TopStateDescriptor Event_Override(DEL_StateHandler handler)
            {
                return this;
            }

            [Obsolete("Cannot remove events from TOP level", true)]
            public new TopStateDescriptor Event_Remove()
            {
                return this;
            }

            [Obsolete("Cannot add TEv event to TOP level", true)]
            public new TopStateDescriptor Event<TEv>(DEL_StateHandler<TEv> handler)
                where TEv : Object
            {
                return this;
            }

            [Obsolete("Cannot override TEv event at TOP level", true)]
            public new TopStateDescriptor Event_Override<TEv>(DEL_StateHandler<TEv> handler)
                where TEv : Object
            {
                return this;
            }

            [Obsolete("Cannot remove TEv event from TOP level", true)]
            public new TopStateDescriptor Event_Remove<TEv>()
                where TEv : Object
            {
                return this;
            }

            [Obsolete("Cannot add TEvArgs event to TOP level", true)]
            public new StateDescriptor Event<TEvArgs>(Func<EventHandler<TEvArgs>> getHandler)
                 where TEvArgs : EventArgs
            {
                return this;
            }

            [Obsolete("Cannot override TEvArgs event to TOP level", true)]
            public new StateDescriptor Event_Override<TEvArgs>(Func<EventHandler<TEvArgs>> getHandler)
                 where TEvArgs : EventArgs
            {
                return this;
            }

            [Obsolete("Cannot add TEvArgs event to TOP level", true)]
            public new StateDescriptor Event<TEvArgs>(DEL_StateHandler<EventArgs<TEvArgs>> handler)
                where TEvArgs : EventArgs
            {
                return this;
            }

            [Obsolete("Cannot override TEvArgs event to TOP level", true)]
            public new StateDescriptor Event_Override<TEvArgs>(DEL_StateHandler<EventArgs<TEvArgs>> handler)
                where TEvArgs : EventArgs
            {
                return this;
            }

            [Obsolete("Cannot add TEv event to TOP level", true)]
            public new StateDescriptor Event<TEv>(Enum sig, DEL_StateHandler<TEv> handler)
                where TEv : Object
            {
                return this;
            }

            [Obsolete("Cannot override TEv event at TOP level", true)]
            public new StateDescriptor Event_Override<TEv>(Enum sig, DEL_StateHandler<TEv> handler)
                where TEv : Object
            {
                return this;
            }
            #endregion

            #region Public methods
            /// <summary>Creates an instance of the TOP state</summary>
            public TopStateDescriptor() : base("__top__")
            {
                // The top state is its own parent. Upward walks rely on this to stop:
                // FullyQualifiedName, FindState with a leading '/', and the lockstep loop in
                // StateTransition.
                this.Parent = this;
                // The top state's default handler returns NOT_HANDLED_FINAL instead of ignoring
                // events.
                m_Events[0u] = STATE_top;
                Level = 0;
                StartState = null;
            }

            /// <seealso cref="CreateInitialState"/> with the <paramref name="allowExisting"/> set to <c>false</c> 
            public TopStateDescriptor InitialState(DEL_StateHandler handler)
            {
                return CreateInitialState(handler, false);
            }

            /// <seealso cref="CreateInitialState"/> with the <paramref name="allowExisting"/> set to <c>true</c> 
            public TopStateDescriptor InitialState_Override(DEL_StateHandler handler)
            {
                return CreateInitialState(handler, true);
            }
            #endregion
        }
       #endregion 


        #region Protected static handlers
        /// <summary>Top level event handler</summary>
        /// <param name="ev">Event instance dispatched</param>
        /// <returns>An <see cref="SH_Action">action descriptor</see></returns>
        protected static SH_Action STATE_top(Object ev)
        {
            // NOT_HANDLED_FINAL ends bubbling in Dispatch.
            return SH_Action.NOT_HANDLED_FINAL;
        }

        /// <summary>Simple handler that ignores all events</summary>
        /// <param name="ev">Event to be handled by the state</param>
        /// <returns>The state ignores evrything</returns>
        protected static SH_Action STATE_ignore_all_events(Object ev)
        {
            // NOT_HANDLED lets Dispatch pass the event on to the parent, and makes
            // INITIAL_TRANSITION report that no initial transition exists.
            return SH_Action.NOT_HANDLED;
        }

        #endregion

        /// <summary>Type of transition information</summary>
        struct TransitionInfo
        {
            /// <summary>
            /// These are bit flags combined in Attrib. STATE marks a Q_TRAN() request, INIT a
            /// Q_INIT() request and TERM a Q_STOP() request.
            /// </summary>
            public const ushort QH_TRAN_STATE = 0x01;
            public const ushort QH_TRAN_INIT = 0x02;
            public const ushort QH_TRAN_TERM = 0x04;

            /// <summary>Pointer to the next state in the state hierarchy for which initial transition was triggered</summary>
            public StateDescriptor State;

            /// <summary>Other transitions descriptor work flags</summary>
            /// <remarks>The transition descriptors may be combined</remarks>
            public ushort Attrib;
        }

        #region Private member variables
        /// <summary>Reault of the framework invocation uncompleted operation</summary>
        private TransitionInfo _m_transition;
        #endregion
        #region Private properties
        /// <summary><see cref="TopStateDescriptor"/> of the state hierarchy</summary>
        public TopStateDescriptor RootState { get; private set; }
        /// <summary>Implicitly converts descriptor of FSM to its <see cref="TopStateDescriptor">Top-level state</see> to the descriptor of the
        /// state hierarchy</summary>
        /// <param name="input">Descriptor of FSM hierarchy</param>
        public static implicit operator TopStateDescriptor(Hsm input)
        {
            // A null Hsm throws NullReferenceException here.
            return input.RootState;
        }
        /// <summary>Pointer to the currently active state</summary>
        public StateDescriptor CurrentState { get; private set; }
        #endregion

        #region Private methods
        /// <summary>Initial transition helper</summary>
        /// <returns><c>true</c> if initial trasitions has been entered</returns>
        bool INITIAL_TRANSITION()
        {
            // The default handler makes a state without an INIT handler return NOT_HANDLED here,
            // which ends any chain of initial transitions.
            return CurrentState.callHandler(StdEv.INIT.Ev) == SH_Action.HANDLED;
        }

        /// <summary>Enters a <paramref name="state"/> descriptor</summary>
        /// <param name="state">State Descriptor to enter</param>
        void ENTER(StateDescriptor state)
        {
            // CurrentState is set before the ENTRY handler runs, so a transition requested from
            // ENTRY starts at the new state.
            CurrentState = state;
            state.callHandler(StdEv.ENTRY.Ev);
        }
        /// <summary>Exits a <paramref name="state"/> descriptor</summary>
        /// <param name="state">State Descriptor to exit</param>
        void EXIT(StateDescriptor state)
        {
            state.callHandler(StdEv.EXIT.Ev);
            // The exited state is no longer current once its EXIT handler has returned.
            CurrentState = state.Parent;
        }
        /// <summary>Performs a state transition on the state state hierarchy</summary>
        /// <param name="source">Source state descriptor</param>
        /// <param name="target">Target state descriptor</param>
        private void StateTransition(StateDescriptor source, StateDescriptor target)
        {
            // Walks source and target up to their least common ancestor. States are exited on the
            // way up, and the target-side states are pushed so they can be entered later in
            // top-down order. Example: with source at level 3 and target at level 1, delta is 2,
            // so two EXITs bring s up to level 1 before the common-level walk starts.
            Stack<StateDescriptor> transTargets = new Stack<StateDescriptor>();
            StateDescriptor t, s;

            // exit states from source state to target state until you reach a common level in state hierarchy
            // while remembering states to enter later for target states
            s = source;
            t = target;
            // Level is a ushort, but the subtraction is done in int, so delta can be negative here
            // without wrapping.
            int delta = s.Level - t.Level;
            if (delta > 0)
            {
                for (; delta > 0; --delta)
                {
                    EXIT(s);
                    s = s.Parent;
                }
                // After climbing, s may be the target itself, meaning the target is an ancestor of
                // the source. It is exited and re-entered so that its ENTRY and INIT handlers run
                // again.
                if (s == t)
                {
                    // entry to my submachine?
                    EXIT(s);
                    transTargets.Push(t);
                }
            }
            else if (delta < 0)
            {
                // the target state is deeper in the state hierarchy than the current state, so remember the states to enter
                for (; delta < 0; ++delta)
                {
                    // The stack gets the deepest target-side state first, so the pops in the enter
                    // loop below run from the common ancestor downwards.
                    transTargets.Push(t);
                    t = t.Parent;
                }
            }
            else
            {
                // A transition to the current state exits and re-enters that state rather than
                // being skipped.
                if (s == t)
                {
                    // explicit transition to yourself
                    EXIT(s);
                    transTargets.Push(t);
                }
            }


            // Both sides are now at the same level, so they step up in lockstep until they meet.
            // The loop is bounded by the level so that a broken Parent chain cannot loop forever.
            // The top state is its own parent, so both walks meet there at the latest.
            for (ushort failsafe = s.Level; failsafe > 0; --failsafe)
            {
                if (s == t)
                    break;

                EXIT(s);
                transTargets.Push(t);
                s = s.Parent;
                t = t.Parent;
            }

            // at this point s should be our least common ancestor
            // enter all states starting with s up to the real target
            while (transTargets.Count > 0)
            {
                // ENTER updates CurrentState before each ENTRY handler runs, so every entered
                // state sees itself as current.
                ENTER(transTargets.Pop());
            }
            // This holds only if the Parent links of source and target meet at a common ancestor.
            Debug.Assert(CurrentState == target, "State transition did not arrive at target state");

            // Invoke Initial transition as many times as necessary
            while (INITIAL_TRANSITION())
            {
                // Q_INIT() was called inside the initial transition?
                if ((_m_transition.Attrib & TransitionInfo.QH_TRAN_INIT) != 0)
                {
                    // The ~ of a ushort constant is a negative int, so unchecked is needed for the
                    // cast back to ushort to compile.
                    _m_transition.Attrib &= unchecked((ushort)~TransitionInfo.QH_TRAN_INIT); // Clear QW_TRAN_INIT bit
                    Debug.Assert(target == _m_transition.State.Parent, "INIT transition did not go one level deep");
                    Debug.Assert((_m_transition.Attrib & TransitionInfo.QH_TRAN_STATE) == 0);
                    // execute the nested, intitial transition
                    target = _m_transition.State;
                    ENTER(target);
                }
                else // the init transition was taken and the handler returned HANDLED - intial transition complete
                {
                    // Reached when an INIT handler returned HANDLED without calling Q_INIT(). Only
                    // a Q_TRAN() from the handler is accepted here; that request is left in Attrib
                    // for ProcessTransition to run.
                    Debug.Assert((_m_transition.Attrib & TransitionInfo.QH_TRAN_STATE) != 0, "An INIT handler returned HANDLED, but did not call Q_INIT() or Q_TRAN()");
                    return;
                }
            } // END while
        }

        /// <summary>Processes transitions for the state descriptors</summary>
        /// <param name="source">Source state descriptor</param>
        private void ProcessTransition(StateDescriptor source)
        {
            // A transition's ENTRY or INIT handlers may request another transition. The loop keeps
            // running the pending request, starting each time from the state just reached, until
            // no flag is left.
            do
            {
                // Save reg variable
                ushort attrib = _m_transition.Attrib;
                // Attrib is cleared before the transition runs, so any flag seen after
                // StateTransition returns was set by handlers during this transition.
                _m_transition.Attrib = 0;

                // Q_STOP() wins over any other pending flag: every active state is exited and the
                // machine is left at the top state.
                if ((attrib & TransitionInfo.QH_TRAN_TERM) != 0)
                {
                    // Transition to top-most termination
                    StateTransition(source, RootState);
                    // A termination also discards any transition requested by exit handlers on the
                    // way to the top.
                    _m_transition.Attrib = 0;
                }
                else
                {
                    Debug.Assert((attrib & TransitionInfo.QH_TRAN_INIT) == 0, "Invalid use of Q_INIT()");
                    if ((attrib & TransitionInfo.QH_TRAN_STATE) != 0)
                    {
                        StateTransition(source, _m_transition.State);
                    }
                }
                // The next pending transition starts from wherever this one ended, not from the
                // original source.
                source = CurrentState;
            }
            // while there is another transition pending - execute it
            while (_m_transition.Attrib != 0);
        }
        #endregion

        private int _m_DispatchCheck = 0; // Extra safety - counter to determine whether you are using the FSM through the framework

        /// <summary>Standard constructor for derived classes</summary>
        protected Hsm()
        {
            // The struct field starts zeroed anyway. This just makes explicit that no transition
            // is pending.
            _m_transition.Attrib = 0;
            RootState = new TopStateDescriptor();

            /* Ensure that standard events are initialized by static constructors of respective standard event classes */
            Object ev = StdEv.EMPTY.Ev;
            ev = StdEv.INIT.Ev;
            ev = StdEv.ENTRY.Ev;
            ev = StdEv.EXIT.Ev;
        }

        /// <summary>Starts the FSM based on hierarchy of states</summary>
        /// <param name="ev">A Control signal to start the FSM with</param>
        public void StartBehavior(Object ev)
        {
            // Leftover flags from an earlier run would otherwise be taken as requests from the
            // start handler.
            _m_transition.Attrib = 0;

            // A null start event is replaced by the standard empty event, so the start handler
            // always gets a non-null event.
            if (ev == null)
                ev = StdEv.EMPTY.Ev;

            CurrentState = RootState.StartState;
            Debug.Assert(CurrentState != null, "Initial state must not be null");
            Debug.Assert(CurrentState != RootState, "Initial state must not be the top-most state");

            // The counter is raised before the try, so the finally's decrement balances it even if
            // the first handler throws.
            _m_DispatchCheck++;

            // The do/while(false) runs the body exactly once.
            do
            {
                try
                {
                    // Run the top-most intitial transition (it must be present)
                    CurrentState.callHandler(ev);
                    StateDescriptor t = RootState;
                    // The loop descends one level per Q_INIT(), as in StateTransition, but starts
                    // from the top state, since nothing has been entered yet.
                    do
                    {
                        // Drill into the target hierarchy .....
                        if ((_m_transition.Attrib & TransitionInfo.QH_TRAN_INIT) != 0)
                        {
                            _m_transition.Attrib &= unchecked((ushort)~TransitionInfo.QH_TRAN_INIT); // Clear QW_TRAN_INIT bit
                            Debug.Assert(t == _m_transition.State.Parent, "INIT transition did not go one level deep");
                            Debug.Assert((_m_transition.Attrib & TransitionInfo.QH_TRAN_STATE) == 0);
                            t = _m_transition.State;
                            ENTER(t);
                        }
                        else
                        {
                            Debug.Assert((_m_transition.Attrib & TransitionInfo.QH_TRAN_STATE) != 0,
                                        "An INIT handler returned HANDLED, but did not call Q_INIT() or Q_TRAN()");
                            break;  // Dont forget the break statement
                        }
                    } while (INITIAL_TRANSITION()); // drill into the target

                    // A Q_TRAN() from the start handler or from any INIT handler is run from the
                    // deepest state entered.
                    if (_m_transition.Attrib != 0)
                        ProcessTransition(t);
                }
                finally
                {
                    _m_DispatchCheck--;
                }
            } while (false);
        }

        /// <summary>Overloaded StartBehavior() which does not take an event</summary>
        public void StartBehavior()
        {
            StartBehavior((Object)null);
        }

        /// <summary>Performs an intial transition in the state hierarchy of the <c>Hsm</c> type FSM</summary>
        /// <param name="target">Target state descriptor of the intial transition</param>
        /// <returns>State handling result</returns>
        protected SH_Action Q_INIT(StateDescriptor target) 
        {
            Debug.Assert(_m_DispatchCheck > 0, "Calling Q_INIT() outside of the state/event handling framework, Dispatch()"); // extra safety check for using the frmework
            // A null target only fails the assert. NOT_HANDLED is returned and no transition is
            // recorded.
            if (target != null) 
            {  
                // State transition must not have been requested yet
                Debug.Assert((_m_transition.Attrib & (TransitionInfo.QH_TRAN_STATE | TransitionInfo.QH_TRAN_INIT)) == 0, "Multiple state transitions detected");
                _m_transition.State = target;
                _m_transition.Attrib |= TransitionInfo.QH_TRAN_INIT;
                return SH_Action.HANDLED;
            }
            else
            {
                // The assert message itself reads CurrentState, so it throws if no state is
                // current yet.
                Debug.Assert(false, "State passed to Q_INIT is null, current state is " + CurrentState.FullyQualifiedName);
                return SH_Action.NOT_HANDLED;
            }
        }

        /// <summary>Performs a regular transition in the state hierarchy of the <c>Hsm</c> type FSM</summary>
        /// <param name="target">Target state descriptor of the intial transition</param>
        /// <returns>State handling result</returns>
        protected SH_Action Q_TRAN(StateDescriptor target)
        {
            Debug.Assert(_m_DispatchCheck > 0, "Calling Q_TRAN() outside of the state/event handling framework, Dispatch()");
            if (target != null)
            {
                // State transition must not have been requested yet
                Debug.Assert((_m_transition.Attrib & (TransitionInfo.QH_TRAN_STATE | TransitionInfo.QH_TRAN_INIT)) == 0, "Multiple state transitions detected");

                _m_transition.State = target;
                _m_transition.Attrib |= TransitionInfo.QH_TRAN_STATE;
                return SH_Action.HANDLED;
            }
            else
            {
                Debug.Assert(false, "State passed to Q_TRAN is null, current state is " + CurrentState.FullyQualifiedName);
                return SH_Action.NOT_HANDLED;
            }
        }

        /// <summary>Requests a transition to the top-most state which terminates the behavior of the FSM</summary>
        /// <returns>State handling result</returns>
        protected SH_Action Q_STOP()
        {
            Debug.Assert(_m_DispatchCheck > 0, "Calling Q_STOP() outside of the state/event handling framework, Dispatch()");
            // This replaces all flags, so a transition requested earlier in the same handler is
            // dropped in favour of termination.
            _m_transition.Attrib = TransitionInfo.QH_TRAN_TERM;
            return SH_Action.HANDLED;
        }

        /// <summary>Dispatch an event</summary>
        /// <param name="ev">Event instance to be processed by the FSM</param>
        /// <returns>Result of even handling</returns>
        public SH_Action Dispatch(Object ev)
        {
            // The counter is raised before the try and lowered in the finally. This keeps Q_INIT,
            // Q_TRAN and Q_STOP valid during handler calls, and keeps the count balanced even when
            // a handler throws.
            _m_DispatchCheck++; // Framework check - dispatch should only be called from the framework
            try
            {
                StateDescriptor state;
                StateDescriptor t;
                SH_Action r;
                t = CurrentState;

                /* process the event hierarcy of responsibility (as shortly as possible */
                do
                {
                    // A Q_TRAN() request is left set here only when the previous handler in the
                    // chain asked for a transition but returned NOT_HANDLED, letting the event
                    // bubble on.
                    Debug.Assert((_m_transition.Attrib & TransitionInfo.QH_TRAN_STATE) == 0, "A handler requested a State transition requested without returning HANDLED code");
                    state = t; // Save current state 
                    // The event bubbles from the current state to its parents. It stops at the
                    // first HANDLED or NOT_HANDLED_FINAL result, and at the latest before the top
                    // state, whose handler is never called here.
                    r = t.callHandler(ev); /* call state handler function */
                    if (r != SH_Action.NOT_HANDLED)
                        break;
                    // If every state returns NOT_HANDLED, r stays NOT_HANDLED and state is the
                    // child of the top state.
                    t = t.Parent;
                } while (t != RootState);

                // Any transition requested by the handling state is run after the handler returns,
                // never from inside it.
                if (_m_transition.Attrib != 0)
                {
                    // Exit the current state down to the point where the transition was requested
                    for (var s = CurrentState; s != state; s = s.Parent)
                    { // while not self transition
                        EXIT(s);
                    }
                    ProcessTransition(state);
                }
                // The result comes from the last handler called, even when a transition followed
                // it.
                return r;
            }
            finally
            {
                _m_DispatchCheck--;
            }
        }

        /// <summary>Queries, whether the FSM is in a given state</summary>
        /// <param name="state">State to check whether in</param>
        /// <remarks><c>true</c>, if the state is located on the path from current state to top-level state, i.e. the
        /// FSM has the same or higher responsibility for event handling than the <paramref name="state"/> </remarks>
        public bool IsInState(StateDescriptor state)
        {
            // The top state is never reported: the walk stops before it, so passing RootState
            // returns false.
            for (var s = CurrentState; s != RootState; s = s.Parent)
                if (state == s)
                    return true;
            return false;
        }

        /// <summary>Interface to process an external event to a state machine</summary>
        /// <param name="ev">Event to be processed</param>
        /// <returns><c>true</c>, if event awas dispathed</returns>
        public bool EventIn(Object ev)
        {
            // The lifecycle hooks run before dispatch, in this order.
            ev.LC_Enter(this); 
            ev.LC_Exec(this); 
            var retVal = Dispatch(ev);
            // The event is disposed only when a state returned HANDLED. NOT_HANDLED and
            // NOT_HANDLED_FINAL both go to LC_Reject, whose result is returned.
            if (retVal == SH_Action.HANDLED)
            {
                ev.Dispose();
                return true;
            }
            else
            {
                return ev.LC_Reject(this);
            }
        }
    }
}
