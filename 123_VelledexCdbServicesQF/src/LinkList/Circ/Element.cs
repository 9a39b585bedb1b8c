/*
 * Base node for circular linked lists: a node whose Next is itself is unlinked, TThis types Next
 * as the subclass, and every list shares one static lock.
 */
namespace Velledex.CdbServices.QF.LinkList.Circ
{
    public class Element<TData, TThis> where TThis : Element<TData, TThis>
    {
        public TData Data;

        public TThis Next { get; internal set; }

        protected static object _s_lock = new object();

        public void SelfLink() { Next = (TThis)(object)this; }

        protected Element() { SelfLink(); }

        protected Element(TData data) : this()
        {
            Data = data;
        }

        public bool IsLinked()
        {
            return (Next != this);
        }
    }
}
