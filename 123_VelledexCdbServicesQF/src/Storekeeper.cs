/*
 * Layers an open, closing and closed lifecycle on Eternal's reference counting, so callers can
 * enter only while open. Close records a closing callback, moves to Closing and calls Dispose.
 * When the lifecycle-done event fires, _OnEOL runs that callback and then _OnClosed, which sets
 * Closed and confirms to the unbind handler. Open is allowed only from Closed, so reopening has to
 * wait for that confirmation.
 */
using System;
using System.Diagnostics;
using Velledex.CdbServices.QF.Event;
using Velledex.CdbServices.QF.Event.Signal;
using Velledex.CdbServices.QF.Interfaces;
using Velledex.CdbServices.QF.Operations;

namespace Velledex.CdbServices.QF
{
  public abstract class Storekeeper : Eternal
  {
    private State _m_state;
    private EventHandler _m_unbindCnfHandler;
    private DEL_OnClosed _m_evOnClosed;
    private void _OnEOL()
    {
      // Taken and cleared in one step, so the closing callbacks run at most once per Close.
      var onClosedHandler = GetAndClear.Exec(ref _m_evOnClosed);

      if (onClosedHandler != null)
      {
        onClosedHandler();
      }
      else
      {
        Debug.Assert(_m_state == State.Closed, "Storekeeper closed without valid internal event handler");
      }
    }
    private void _OnClosed()
    {
      var unbindCnfHandler = GetAndClear.Exec(ref _m_unbindCnfHandler);

      _m_state = State.Closed;

      if (unbindCnfHandler != null)
      {
        unbindCnfHandler(this, EventArgs.Empty);
      }
    }

    protected Storekeeper()
      : base(Kernel.Q_SIG_EMPTY)
    {
      _m_state = State.Closed;
      _m_evOnClosed = null;

      // m_EvLC_Done request these events to be signalled:
      // EVs_HasHandlers == 0
      // No postLIFO events pending
      // No external references outstanding
      m_EvLC_Done += this._OnEOL;

      // exec LC so that the above events can pass, takes this reference
      LC_Exec(SK_PseudoEvRcvr);
    }

private bool SK_PseudoEvRcvr(Event.Object obj) => false;
      
    protected void Open(DEL_OnOpened evOnOpened)
    {
      var state = _m_state;

      if (state != State.Closed)
      {
        throw new System.InvalidOperationException("Call to Open() while not (completely) closed");
      }

      // The callback runs before the state changes, so Enter keeps failing until it has finished.
      evOnOpened?.Invoke();

      _m_state = State.Open;
    }

    protected void Close(DEL_OnClosed evOnClosed, EventHandler unbindCnfHandler)
    {
      if (IsOpen())
      {
        _m_evOnClosed = evOnClosed;
        // Combined delegate: the subclass callback runs first, then _OnClosed; a null evOnClosed
        // leaves only _OnClosed.
        this._m_evOnClosed += this._OnClosed;

        _m_state = State.Closing;
        _m_unbindCnfHandler = unbindCnfHandler;

        Dispose();
      }
      else
      {
        // A Close while not open, including while already Closing, confirms to the handler
        // immediately.
        unbindCnfHandler(this, EventArgs.Empty);
      }
    }

    private enum State
    {
      Open = 0, Closing, Closed
    }

    protected delegate void DEL_OnClosed();

    protected delegate void DEL_OnOpened();

    public bool IsOpen() => _m_state == State.Open;

    public bool Enter()
    {
      // The state check and the reference increment share the lock, so an entry is only counted
      // while open.
      lock (_Lock())
      {
        if (!IsOpen())
        {
          return false;
        }

        base.AddReference();
        return true;
      }
    }

    /// <summary>
    /// Marked as an error, so code typed as Storekeeper must use Enter, which checks the state
    /// before taking the reference.
    /// </summary>
    [Obsolete("Do not call AddReference(), use Enter() instead", true)]
    new public Event.Object AddReference()
    {
      throw new System.InvalidOperationException("Storekeeper::AddReference() is obsolete");
    }
  }
}
