using System;
using System.Diagnostics;
namespace Velledex.CdbServices.QF.LinkList.Circ
{
    public class Double
    {
        public class Element<T> : Element<T, Element<T>>
        {
            public Element<T> Prev { get; internal set; }

            public Element()
            {
                Prev = Next;
            }

            public Element(T data) : this()
            {
                Data = data;
            }

            protected new void SelfLink()
            {
                base.SelfLink();
                Prev = Next;
            }

            protected void CheckElementUnlinked()
            {
#if DEBUG
                Debug.Assert(!IsLinked(), "Element is still linked");
#endif
            }

            protected enum ElementLinkageIssue
            {
                NONE,
                PREV_IS_NULL,
                NEXT_IS_NULL,
                PREV_LINKAGE_BROKEN,
                NEXT_LINKAGE_BROKEN
            }

            protected ElementLinkageIssue _CheckElementLinkage()
            {
                lock (_s_lock)
                    if (Prev == null) return ElementLinkageIssue.PREV_IS_NULL;
                    else if (Next == null) return ElementLinkageIssue.NEXT_IS_NULL;
                    else if (Prev.Next != this) return ElementLinkageIssue.PREV_LINKAGE_BROKEN;
                    else if (Next.Prev != this) return ElementLinkageIssue.NEXT_LINKAGE_BROKEN;

                return ElementLinkageIssue.NONE;
            }

            protected void CheckElementLinkage()
            {
#if DEBUG
                var issue = _CheckElementLinkage();

                if (issue != ElementLinkageIssue.NONE) Debug.Assert(false, "DLinkList Error: " + issue.ToString());
#endif
            }

            protected void SelfRemoveFromList()
            {
                lock (_s_lock)
                {
                    CheckElementLinkage();

                    Next.Prev = Prev;
                    Prev.Next = Next;
                }
            }

            #region put

            // post in Front Of
            public void MoveAfter(Element<T> element)
            {
                lock (_s_lock)
                {
                    element.Remove(); // protect against self-link
                    AddAfter(element);
                }
            }

            // post in Front Of
            public void AddAfter(Element<T> element)
            {
                lock (_s_lock)
                {
                    element.CheckElementUnlinked(); // verify Unlinked
                    CheckElementLinkage();          // verify before next modification

                    element.Next = Next;
                    Next.Prev = element;
                    element.Prev = this;
                    Next = element;
                }
            }

            // post in Front Of
            public void AddAfter(List<T> list)
            {
                lock (_s_lock)
                {
                    if (list.IsLinked())
                    {
                        var lp = list.Prev;
                        var ln = list.Next;
                        CheckElementLinkage();
                        lp.CheckElementLinkage();
                        ln.CheckElementLinkage();

                        Next.Prev = lp;            //   wNext->Prev = l.Prev();  // note: issues w/ l.empty()
                        lp.Next = Next;          //   l.Prev()->Next = wNext;
                        Next = ln;               //   wNext = l.Next();
                        ln.Prev = this;          //   wNext->Prev = this;      // note: issues w/ l.empty()
                        list.SelfLink();          //   l.SelfLink();
                    }
                }
            }

            // post in BackOf
            public void MoveBefore(Element<T> element)
            {
                lock (_s_lock)
                {
                    element.Remove(); // protect against self-link
                    AddBefore(element);
                }
            }

            // post in BackOf
            public void AddBefore(Element<T> element)
            {
                lock (_s_lock)
                {
                    element.CheckElementUnlinked(); // verify Unlinked
                    CheckElementLinkage();      // verify before next modification

                    element.Prev = Prev;
                    Prev.Next = element;
                    element.Next = this;
                    Prev = element;
                }
            }

            // post in BackOf
            public void AddBefore(List<T> list)
            {
                lock (_s_lock)
                {
                    if (list.IsLinked())
                    {
                        var lp = list.Prev;
                        var ln = list.Next;
                        CheckElementLinkage();
                        lp.CheckElementLinkage();
                        ln.CheckElementLinkage();

                        Prev.Next = ln;          //   wPrev->Next = l.Next();
                        ln.Prev = Prev;            //   l.Next()->Prev = wPrev;  // note: issues w/ l.empty()
                        lp.Next = this;            //   l.Prev()->Next = this;   // note: issues w/ l.empty()
                        Prev = lp;               //   wPrev = l.Prev();
                        list.SelfLink();          //   l.SelfLink();
                    }
                }
            }

            #endregion

            #region get
            public void Remove()
            {
                SelfRemoveFromList();
                SelfLink();
            }

            public Element<T> RemoveNext()
            {
                var removed = Next; // provide return value
                if (removed != this) // not empty list
                    removed.Remove(); // remove linkage

                return removed; // provide removed element
            }

            public Element<T> RemovePrev()
            {
                var removed = Prev; // provide return value
                if (removed != this) // not empty list
                    removed.Remove(); // remove linkage
                return removed; // provide removed element
            }
            #endregion get
        }

        /// <summary>
        /// Provides a doubly-linked list manager. Elements are put behind (FIFO)
        /// or in front of (LIFO) the manager and removed in order from its front.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class List<T> : Element<T>
        {
            public List() : base() { }
            public List(T data) : base(data) { }

            public void PutFIFO(Element<T> element) { AddBefore(element); }
            public void PutLIFO(Element<T> element) { AddAfter(element); }
            public Element<T> RemoveOrdered() { return RemoveNext(); }

            public delegate void DEL_PutElement(Element<T> element);
        }
    }
}
