/*
 * Builds a small hierarchical state machine in which On contains Idle and Busy, and whose entry
 * and exit actions append to a list. The tests check the order of those actions across start,
 * transitions, an unhandled event and Q_STOP. The constructor defines the states on a fresh
 * HsmAsClassMember, since xUnit makes a new instance per test, and each test calls StartBehavior
 * before it sends events. Go, Back and Stop are event types declared here and also used by the
 * active object tests.
 */
using System.Collections.Generic;
using Velledex.CdbServices.QF.Event.Standard;
using Velledex.CdbServices.QF.StateMachine;
using Xunit;
using static Velledex.CdbServices.QF.StateMachine.Hsm;

namespace QF.Tests
{
    public class Go : AutoSig<Go> { }
    public class Back : AutoSig<Back> { }
    public class Stop : AutoSig<Stop> { }

    public class HsmTests
    {
        private readonly List<string> _log = new List<string>();
        private readonly HsmAsClassMember _hsm = new HsmAsClassMember();

        public HsmTests()
        {
            var hsm = _hsm;
            // The root's initial transition goes to On, whose own INIT then picks Idle, so
            // starting enters On and then Idle.
            hsm.RootState.InitialState(ev => hsm.Q_INIT(hsm.RootState["On"]))
                .State("On")
                    .ENTRY(() => _log.Add("On+")).EXIT(() => _log.Add("On-"))
                    .INIT(() => hsm.Q_INIT(hsm.CurrentState["Idle"]))
                    .Event<Stop>(ev => hsm.Q_STOP())
                    .State("Idle")
                        .ENTRY(() => _log.Add("Idle+")).EXIT(() => _log.Add("Idle-"))
                        .Event<Go>(ev => hsm.Q_TRAN(hsm.RootState["On/Busy"]))
                    .EndState()
                    .State("Busy")
                        .ENTRY(() => _log.Add("Busy+")).EXIT(() => _log.Add("Busy-"))
                        .Event<Back>(ev => hsm.Q_TRAN(hsm.RootState["On"]))
                    .EndState()
                .EndState();
        }

        [Fact]
        public void StateMachineMovesThroughEntryAndExitAsItsTransitionsSay()
        {
            _hsm.StartBehavior();
            Assert.Equal(new[] { "On+", "Idle+" }, _log);
            // The fully qualified name starts with a slash for the root and lists each nested
            // state.
            Assert.Equal("/On/Idle", _hsm.CurrentState.FullyQualifiedName);

            _log.Clear();
            Assert.True(_hsm.EventIn(new Go()));
            Assert.Equal(new[] { "Idle-", "Busy+" }, _log);

            // A transition to the enclosing state leaves and re-enters it, then takes its initial transition.
            _log.Clear();
            Assert.True(_hsm.EventIn(new Back()));
            Assert.Equal(new[] { "Busy-", "On-", "On+", "Idle+" }, _log);
            Assert.True(_hsm.IsInState(_hsm.RootState["On"]));
        }

        [Fact]
        public void UnhandledEventsLeaveTheStateAloneAndStopExitsEveryState()
        {
            _hsm.StartBehavior();
            _log.Clear();

            // Back is handled only in Busy, so from Idle it is not handled: EventIn answers false
            // and no action runs.
            Assert.False(_hsm.EventIn(new Back()));
            Assert.Empty(_log);
            Assert.Equal("/On/Idle", _hsm.CurrentState.FullyQualifiedName);

            // Stop is handled in On, the parent of Idle, so it is answered even from Idle; Q_STOP
            // exits the innermost state first, Idle and then On.
            Assert.Equal(SH_Action.HANDLED, _hsm.Dispatch(new Stop()));
            Assert.Equal(new[] { "Idle-", "On-" }, _log);
            Assert.False(_hsm.IsInState(_hsm.RootState["On"]));
        }
    }
}
