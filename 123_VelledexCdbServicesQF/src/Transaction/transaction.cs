/*
 * Carries the reply path of request, acknowledgement and indication exchanges: a receiver delegate
 * plus an optional ID, which is copied onto each event sent back. A request event gives each
 * accepting receiver its own copy of the requester's transaction. Sending an acknowledgement
 * through that copy clears its receiver, so each copy answers once, and the acknowledgement is
 * disposed. When the base event reports unhandled receivers, the requester gets one
 * UnhandledRequest acknowledgement per reported count. Indications keep their receiver and can be
 * sent repeatedly: each send adds a reference for the receiver and drops it again if the receiver
 * refuses the event.
 */
using System;
using System.Collections.Generic;
using Velledex.CdbServices.QF.Event;
using Velledex.CdbServices.QF.Event.Signal;
using Velledex.CdbServices.QF.Interfaces;
using Velledex.CdbServices.QF.Operations;


namespace Velledex.CdbServices.QF.Transaction
{
  public class Object
  {
    public DEL_EventIn EvRcvr;
    public object ID;

    public Object(IEvRcvr sender, object id = null)
    {
      // Stores the bound EventIn method, so sender must not be null here.
      EvRcvr = sender.EventIn;
      ID = id;
    }

    public Object(DEL_EventIn sender = null, object id = null)
    {
      EvRcvr = sender;
      ID = id;
    }

    public Object(Object obj)
    {
      AssignFrom(obj);
    }

    public void AssignFrom(Object obj)
    {
      EvRcvr = obj.EvRcvr;
      ID = obj.ID;
    }

    private static bool AreEqual(Object o1, Object o2)
    {
      if ((object)o1 == (object)o2) // reference equality is sufficient
      {
        return true;
      }

      if ((object)o1 == null || (object)o2 == null)
      {
        return false;
      }

      // Delegates compare by target and method; IDs use the object == operator, so they match only
      // when they are the same reference.
      return o1.EvRcvr == o2.EvRcvr && o1.ID == o2.ID;
    }

    public static bool operator ==(Object o1, Object o2)
    {
      return AreEqual(o1, o2);
    }

    public static bool operator !=(Object o1, Object o2)
    {
      return !AreEqual(o1, o2);
    }

    public override bool Equals(object obj)
    {
      return AreEqual(this, obj as Object);
    }

    public override int GetHashCode()
    {
      // Sum of both hashes, with null counted as 0; objects that compare equal share the receiver
      // and the ID instance, so they hash alike.
      return (this.ID?.GetHashCode() ?? 0) + (this.EvRcvr?.GetHashCode() ?? 0);
    }
  }

  public class Request : Object
  {
    public Request(IEvRcvr sender, object id = null)
      : base(sender, id) { }

    public Request(DEL_EventIn sender = null, object id = null)
      : base(sender, id) {}

    public Request(Request obj)
      : base(obj) {}

    public void SendAckn(Event.Ackn evAckn)
    {
      // The receiver is cleared as it is read, so a second SendAckn on this instance only disposes
      // the event.
      var rcvr = GetAndClear.Exec(ref this.EvRcvr);
      using (evAckn)
      {
        if (rcvr != null)
        {
          evAckn.Transaction.ID = this.ID;
          // A reference is added for the receiver because the using block disposes the caller's
          // reference.
          QF.Event.Receiver.Auto.Handle(rcvr, evAckn.AddReference());
        }
      }
    }
  }

  public class Ackn : Object
  {
    public Ackn(IEvRcvr sender, object id = null)
      : base(sender, id) {}

    public Ackn(DEL_EventIn sender = null, object id = null)
      : base(sender, id) {}
  }

  public class Indication : Object
  {
    public Indication(IEvRcvr receiver, object id = null)
      : base(receiver, id) {}

    public Indication(DEL_EventIn receiver = null, object id = null)
      : base(receiver, id) {}

    public void SendIndication(Event.Indication evIndication)
    {
      var receiver = this.EvRcvr;

      if (receiver != null)
      {
        evIndication.Transaction.ID = this.ID;
        evIndication.AddReference();
        // The receiver is kept, so the same destination can be sent to again; the added reference
        // is dropped when the receiver returns false, while the caller keeps its own.
        if (!receiver(evIndication))
        {
          evIndication.Dispose();
        }
      }
    }
  }
}

namespace Velledex.CdbServices.QF.Transaction
{
  public class Event
  {
    public class Request : QF.Event.Standard.AutoAckn
    {
      private readonly Transaction.Request _m_Transaction;

      protected override void Unhandled(
        Dictionary<DEL_EventIn, int> unhandledRcvrList)
      {
        var origEvRcvr = _m_Transaction.EvRcvr;

        foreach (var rcvrKVP in unhandledRcvrList)
        {
          // SendAckn clears EvRcvr, so it is restored before each send; for example, {A: 2, B: 1}
          // yields three UnhandledRequest acknowledgements to the original requester, two naming A
          // as sender and one naming B.
          for (int i = 0; i < rcvrKVP.Value; ++i)
          {
            var evUnhandled = new Ackn.UnhandledRequest(rcvrKVP.Key);
            _m_Transaction.EvRcvr = origEvRcvr;
            _m_Transaction.SendAckn(evUnhandled);
          }
        }
      }

      public Request(Enum sig, Transaction.Request requester)
        : base(sig)
      {
        _m_Transaction = requester;
      }

      public Request(Enum sig, IEvRcvr requester)
        : base(sig)
      {
        _m_Transaction = new Transaction.Request(requester);
      }

      public Request(Enum sig, DEL_EventIn requester = null)
        : base(sig)
      {
        _m_Transaction = new Transaction.Request(requester);
      }

      public Transaction.Request Accept(IEvRcvr evRcvr)
      {
        return Accept(evRcvr.EventIn);
      }

      // A derive that does not implement these could simply use this interface
      public Transaction.Request Accept(DEL_EventIn evRcvr)
      {
        // Returns a copy, so answering through it clears only the copy's receiver and other
        // acceptors can still reply.
        base.Accept(evRcvr);

        return new Transaction.Request(_m_Transaction);
      }
    }

    public class Ackn : QF.Event.Standard.AutoAckn
    {
      public Transaction.Ackn Transaction;

      /// <summary>
      /// Acknowledgements that nobody handles produce no further events.
      /// </summary>
      protected override void Unhandled(Dictionary<DEL_EventIn, int> unhandledRcvrList)
      {
      }

      public Ackn(Enum sig, IEvRcvr sender)
        : base(sig)
      {
        Transaction = new Transaction.Ackn(sender);
      }

      public Ackn(Enum sig, DEL_EventIn sender)
        : base(sig)
      {
        Transaction = new Transaction.Ackn(sender);
      }

      public void Send(Transaction.Request requester)
      {
        // The acknowledgement is disposed inside SendAckn, so the caller must not use it
        // afterwards.
        requester.SendAckn(this);
      }

      public class UnhandledRequest : Ackn
      {
        public static readonly Enum Signal = Base.Q_SIG_UNHANDLED_REQUEST;

        public UnhandledRequest(DEL_EventIn sender)
          : base(UnhandledRequest.Signal, sender) {}
      }
    }

    public class Indication : QF.Event.Object
    {
      public readonly Transaction.Indication Transaction;

      public Indication(Enum sig, IEvRcvr sender)
        : base(sig)
      {
        this.Transaction = new Transaction.Indication(sender);
      }

      public Indication(Enum sig, DEL_EventIn sender)
        : base(sig)
      {
        this.Transaction = new Transaction.Indication(sender);
      }

      /// <summary>
      /// Unlike Ackn.Send, this leaves the caller's reference intact.
      /// </summary>
      public void Send(Transaction.Indication destination)
      {
        destination.SendIndication(this);
      }
    }
  }
}
