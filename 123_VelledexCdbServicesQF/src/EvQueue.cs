/*
 * Queues events for a bound runnable, lets producers add them through either list insertion
 * delegate, and lets the consumer remove them in order. Each insert first enters the binding.
 * While no runnable is bound, the event is rejected back through its LC_Reject. Only the change
 * from empty to non-empty schedules a notification on the runnable, and removing from a drained
 * queue yields one back. Unbinding closes the binding asynchronously and hands any events still
 * queued to the old runnable for disposal before confirming.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Velledex.CdbServices.QF.Interfaces;
using static Velledex.CdbServices.QF.LinkList.Circ.Single;
using List = Velledex.CdbServices.QF.LinkList.Circ.Single.List<Velledex.CdbServices.QF.Event.Object>;

namespace Velledex.CdbServices.QF
{
  public class EvQueue : IEvRcvr
  {
    private const bool bTest = false;
    private readonly List _m_QUEUE_Event;
    private Binding _m_Binding;

    public EvQueue()
    {
      _m_QUEUE_Event = new List();
      _m_Binding = new Binding();
      
      // The list head doubles as the empty marker: when the list's RemoveOrdered returns the head
      // itself, its null Data becomes the null result here.
      _m_QUEUE_Event.Data = null;
    }

    // Implementatin of IEvRcvr
    public bool EventIn(Event.Object ev)
    {
      ev.LC_Enter(EventIn);
      return Put(ev, _m_QUEUE_Event.PutFIFO);
    }

    public bool PutFIFO(Event.Object ev)
    {
      ev.LC_Enter(PutFIFO);
      return Put(ev, _m_QUEUE_Event.PutFIFO);
    }

    public bool PutLIFO(Event.Object ev)
    {
      ev.LC_Enter(PutLIFO);
      // Same path as PutFIFO; only the list's insertion delegate differs.
      return Put(ev, _m_QUEUE_Event.PutLIFO);
    }

    // Internal methods
    public Event.Object RemoveOrdered()
    {
      Element<Event.Object> e;
      OOO.Object exhaustNtf = null;

      lock (_m_QUEUE_Event)
      {
        e = _m_QUEUE_Event.RemoveOrdered();

        // Getting the head back means nothing was left; the runnable is told through Yield, which
        // needs the binding entered, and debug builds assert if the queue is unbound.
        if (e == _m_QUEUE_Event)
        {
          if (_m_Binding.Enter())
          {
            exhaustNtf = new OOO.Object();
          }
          else
          {
            System.Diagnostics.Debug.Assert(false, "EvQ.Remove while unbound");
          }
        }
      }

      // Yield is called after the lock is released, and the using block disposes the binding entry
      // taken inside the lock.
      if (exhaustNtf != null)
      {
        using(_m_Binding)
        {
          _m_Binding.Runnable.Yield(exhaustNtf);
        }
      } // if notified

      return e.Data;
    }

    public bool IsEmpty() => !_m_QUEUE_Event.IsLinked();
    public void Purge()
    {
    }

    public void Bind(IRunnable runnable)
    {
      // Bind expects an empty queue; the binding's Open throws unless the previous binding has
      // completely closed.
      System.Diagnostics.Debug.Assert(!_m_QUEUE_Event.IsLinked(),
        "Event Queue contains entries prior to Bind() being called");

      _m_Binding.Bind(runnable);
    }

    public void Unbind(EventHandler unbindCnfHandler)
    {
      if (_m_Binding.IsBound())
      {
        // Captured now because closing the binding sets Runnable to null before this confirmation
        // callback runs.
        var runnableObj = _m_Binding.Runnable;

        _m_Binding.Unbind((s, e) =>
        {
          if (_m_QUEUE_Event.IsLinked())
          {
            runnableObj.DisposeEventList(_m_QUEUE_Event);
          }

          unbindCnfHandler.Invoke(s, e);
        } );
      }
      else
      {
        unbindCnfHandler(this, EventArgs.Empty);
      }
    }

    public void Unbind()
    {
      if (_m_Binding.IsBound())
      {
        // If the confirmation fires synchronously inside Unbind, the AutoResetEvent stays
        // signalled and WaitOne returns at once.
        var sync = new AutoResetEvent(false);

        // Is always guaranteed to be valid, due to WaitOne() below
        this.Unbind((s, e) => sync.Set());

        sync.WaitOne();
      }
    }

    public bool IsBound() => _m_Binding.IsBound();

    // Aux methods

    private bool Put(Event.Object ev, List.DEL_PutElement insertInQueue)
    {
      if (!_m_Binding.Enter())
      {
        return ev.LC_Reject(this);
      }

      var element = new Element<Event.Object>(ev);

      using (_m_Binding)
      {
        OOO.Object stimNtf = null;
        lock (_m_QUEUE_Event)
        {
          // Tested under the same lock as the insert, so only the producer that finds the queue
          // empty schedules the notification.
          bool wasEmpty = !_m_QUEUE_Event.IsLinked();

          insertInQueue(element);

          // ensure this stimulation is one-and-only-one event for the ooo object
          if (wasEmpty) // was it empty before: inform the Runnable
          {
            stimNtf = new OOO.Object();
          }
        } // lock

        if (stimNtf != null)
        {
          _m_Binding.Runnable.Schedule(stimNtf);
        }
      }

      return true;
    }

    /// <summary>
    /// Its open state is the queue's bound state; Runnable is set on open and cleared when closing
    /// completes.
    /// </summary>
    private class Binding : Storekeeper
    {
      public IRunnable Runnable { get; private set; }

      public Binding()
      {
        Runnable = null;
      }

      public void Bind(IRunnable runnable)
      {
        Open(() =>
          {
            Runnable = runnable;
          }
        );
      }

      public void Unbind(EventHandler unbindCnfHandler)
      {
        Close(() =>
          {
            Runnable = null;
          }, unbindCnfHandler
        );
      }

      public bool IsBound() => IsOpen();
    }
  }
}
