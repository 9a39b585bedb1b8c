using System;
using System.Diagnostics;
namespace Velledex.CdbServices.QF.LinkList.Circ
{
    /// <summary>
    /// Singly linked circular list; the manager keeps Prev as the tail so FIFO puts take constant
    /// time.
    /// </summary>
    public class Single
    { 
        public class Element<T> : Element<T, Element<T>>
        {
            public Element() { }
            public Element(T data) : base(data) { }

            /// <summary>
            /// add Event to queue (FIFO) 
            /// </summary>
            /// <param name="element">Event to add</param>
            public void Add(Element<T> element)
            { 
                lock (_s_lock)
                {
                    // Linking an element that is still in another list would splice the two rings
                    // together.
                    Debug.Assert(!element.IsLinked(), "Add: Element still linked to another list");
                    // Inserts right after this element, so on a manager this is the head of the
                    // queue.
                    element.Next = Next;
                    Next = element;
                }
            }

            /// <summary>
            /// Add Event list to queue(stack/FIFO) in List_Mgr order 
            /// </summary>
            /// <param name="list">Event list to add</param>
            public void Add(List<T> list)
            {
                lock (_s_lock)
                {
                    if (list.IsLinked())
                    {
                        // The spliced list's tail now points at our old successor, then our Next
                        // takes its head.
                        list.Prev.Next = Next;
                        Next = list.Next;
                        // Resets the donor manager to empty; without this it would still point
                        // into our ring.
                        list.SelfLink();
                        list.Prev = list;
                    }
                }
            }

            public Element<T> RemoveNext()
            {
                Element<T> element;
                lock (_s_lock)
                {
                    // On an empty list Next is this, so the element returns itself and stays
                    // self-linked.
                    element = Next;
                    Next = element.Next;
                    element.SelfLink();
                }

                return element;
            }
        }


        /// <summary>
        /// Manager node of a singly linked ring; Prev tracks the tail and equals this when empty.
        /// </summary>
        public class List<T> : Element<T>
        {
            public Element<T> Prev { get; internal set; }
            public List() { Prev = this; }
            public List(T data) : this() { Data = data; }

            new protected void SelfLink() { base.SelfLink(); Prev = this; }

            /// <summary>
            /// Hidden with compile errors because a plain Add would not update Prev.
            /// </summary>
            [Obsolete("Only use AddFIFO or AddLIFO on List Manager", true)]
            new public void Add(Element<T> element) { PutFIFO(element); }

            [Obsolete("Use RemoveOrdered() on List Manager", true)]
            new public Element<T> RemoveNext() { return RemoveOrdered(); }

            /// <summary>
            /// add Event to queue (FIFO) 
            /// </summary>
            /// <param name="element">Event to add</param>
            public void PutFIFO(Element<T> element)
            {
                lock (_s_lock)
                {
                    Debug.Assert(!element.IsLinked(), "AddFIFO: Element still linked to another list");
                    // Appends after the current tail, which is the manager itself when empty.
                    Prev.Add(element);
                    Prev = element;
                }
            }

            /// <summary>
            /// add Element to queue (LIFO) 
            /// </summary>
            /// <param name="element">Event to add</param>
            public void PutLIFO(Single.Element<T> element)
            {
                lock (_s_lock)
                {
                    Debug.Assert(!element.IsLinked(), "AddLIFO: Element still linked to another list");
                    // Only when empty does a LIFO put become the tail as well.
                    if (!IsLinked())
                    {
                        Prev = element;
                    }

                    base.Add(element);
                }
            }

            // Add Event list to FIFO means treat [this] as List_Mgr.
            // Add list just after List_Mgr .Prev(), and ok to put it at the head of the queue.
            public void PutFIFO(List<T> list)
            {
                lock (_s_lock)
                {
                    if (list.IsLinked())
                    {
                        var l_prev = list.Prev;
                        // Old tail (or the manager when empty) links to the spliced list's head.
                        Prev.Next = list.Next;
                        // The spliced tail closes the ring back to the manager.
                        l_prev.Next = this;
                        Prev = l_prev;
                        list.SelfLink(); // same as l.Clear()
                    }
                }
            }

            // Add Event list to LIFO means that the List_Mgr(Next) is supective
            public void PutLIFO(List<T> list)
            {
                lock (_s_lock)
                {
                    if (list.IsLinked())
                    {
                        var l_prev = list.Prev;

                        // let the original Prev (prior to put this::list), but could be NULL
                        // when this empty, so define Prev here
                        if (!IsLinked())
                        {
                            // set List_Mgr's Prev = l.Prev()
                            Prev = l_prev;
                        }

                        // The spliced tail takes our old head; on an empty list that is the
                        // manager itself.
                        l_prev.Next = Next;
                        Next = list.Next;
                        list.SelfLink();
                    }
                }
            }

            public Element<T> Peek()
            {
                // Returns the manager itself when the list is empty.
                return Next;
            }

            public Element<T> RemoveOrdered()
            {
                Element<T> e;
                lock (_s_lock)
                {
                    e = base.RemoveNext();
                    // After removing the tail the list is empty, so Prev must fall back to this.
                    if (e == Prev)    // was it the last element?
                    {
                        Debug.Assert(!IsLinked(), "Empty List_Mgr Next/Prev inconsistency");
                        Prev = this;
                    }
                }

                return e;
            }

            public delegate void DEL_PutElement(Element<T> element);
            public delegate void DEL_PutList(Element<T> element);
        }
    }
}
