namespace Velledex.CdbServices.QF.Event
{
    namespace Signal
    {
        //# //: predefined protocol signals. they have a very simple structure, 
        //and the sent event just represents the signal itself.
        public enum Base : uint
        {
            /// <summary>
            /// Protocol signals sit just above the kernel signals, which end at 5.
            /// </summary>
            Q_SIG_OPEN = 6u,    // = Open connection now!
            Q_SIG_CLOSE = 7u,    // = Close connection now!

            Q_SIG_START = 8u,    // Starts a new session.
            Q_SIG_STOP = 9u,    // Stops the current session..

            Q_SIG_TERMINATE = 10u,   // Eventer requests now Thread to end its service (as a Subscriber).

            /// <summary>
            /// User signals start at 11, the same value as the start marker.
            /// </summary>
            Q_CPP_SIG_START = 11u,   // first valid user signal
            Q_CPP_SIG_USER_GLOBAL = 11u,

            /// <summary>
            /// 8192 times 3 gives 24576.
            /// </summary>
            Q_CPP_SIG_USER_PKG = 8192 * 3u, // my-global-signal-id = 24576
            Q_CPP_SIG_NON_GLOBAL_STD = 8192 * 6u, // = 49152 std non-global value

            /// <summary>
            /// Members after this count up one by one: 49153, 49154 and on to 49157.
            /// </summary>
            Q_SIG_QUEUE_EMPTY = Q_CPP_SIG_NON_GLOBAL_STD,
            _Q_QF_RESERVED,
            Q_SIG_TERMINATE_ACKN,
            Q_SIG_TIMEOUT,

            Q_SIG_UNHANDLED_REQUEST,

            Q_CPP_SIG_USER_LOCAL,    // = 49157

            /// <summary>
            /// Spacing and maximum ID share the enum but are counts, not signals.
            /// </summary>
            Q_CPP_PKG_SIG_SPACING = 64u,   // = 64  Signal spacing between IDs
            Q_CPP_PKG_MAX_ID = 383u,         // = 383

            Q_CPP_SIG_MAX = 65535u, // = 65535 reserved for last signal

            Q_SIG_USER_GLOBAL = 0x10000u,           // = 65536
            Q_SIG_USER_PKG = 0x10000000u,      // = 268435456
            /// <summary>
            /// A flag bit, 2 to the power 30, that can be combined with signal values.
            /// </summary>
            Q_SIG_AUTO_CREATED = 1u << 30,   // = 1073741824 set in Auto-Created events

            Q_SIG_NON_GLOBAL_STD = 0x70000000u,  // = 1879048192 non-global std

            _Q_SIG_NON_GLOBAL_STD_RESERVED = Q_SIG_NON_GLOBAL_STD + 1,    // = 1879048193
            /// <summary>
            /// Leaves 4095 reserved values after the base.
            /// </summary>
            _Q_SIG_NON_GLOBAL_STD_END = Q_SIG_NON_GLOBAL_STD + 0x1000,    // = 1879052288

            Q_SIG_USER_LOCAL = _Q_SIG_NON_GLOBAL_STD_END + 1,        // = 1879052289
            //
            Q_PKG_SIG_SPACING = 0x10000,  // = 65536 Signal spacing between IDs
            /// <summary>
            /// 24575 is 0x5FFF.
            /// </summary>
            Q_PKG_MAX_ID = 0x5FFF,     // = 24575

            Q_SIG_MAX = 0xFFFFFFFF,    // = 4294967295 reserved for last in-Pkg signal
        };


        //# //: enum that defines reserved signals for the native QEP state machine
        public enum Kernel : uint
        {
            /// <summary>
            /// Kernel numbers 0 to 5 are used by the state machine engine and overlap no protocol
            /// signal.
            /// </summary>
            Q_SIG_EMPTY = 0,
            Q_SIG_INIT,
            Q_SIG_ENTRY,	// sent when entering state to perform all state entry actions
            Q_SIG_EXIT,		// sent when leaving state to perform all state exit actions

            _Q_SIG_EV_KERNEL_RESERVED,
            Q_SIG_EV_DIRECTED,

            _Q_SIG_FIRST_STD_SIG,
        }
    }
}
