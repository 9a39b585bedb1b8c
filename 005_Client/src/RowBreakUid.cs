/*
 * Declares a result type with no members of its own; it passes its converter to the base.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;

public class RowBreakUid : ResultUidBase, IUidRowBreak, IUidBase
{

    public RowBreakUid(IUidResultConverter resultConverter) : base(resultConverter)
    { }
}
