/*
 * Appends the given events to a list this event owns, and disposes each of them once the handler
 * attached to m_EvLC_Done runs.
 */
using System;
using Velledex.CdbServices.QF.LinkList;
using Velledex.CdbServices.QF.Event.Standard;
using static Velledex.CdbServices.QF.LinkList.Circ.Single;

namespace Velledex.CdbServices.QF.Thread.Event
{
   public class DisposeEventList : AutoSig<DisposeEventList>
   {
      public List<QF.Event.Object> LIST_Events;

      public DisposeEventList(List<QF.Event.Object> eventList)
      {
         LIST_Events = new List<QF.Event.Object>();
         LIST_Events.PutFIFO(eventList);

         m_EvLC_Done += DisposeEvents;
      }

      private void DisposeEvents()
      {
         while (true)
         {
            Element<QF.Event.Object> l_evPool = LIST_Events.RemoveOrdered();

            // Once the circular list is empty, RemoveOrdered returns the list head itself, which
            // ends the loop.
            if (l_evPool == LIST_Events)
               break;

            l_evPool.Data.Dispose();
         }
      }
   }
}
