/*
 * Declares IUidColumnBreak over ResultUidBase and only passes the converter to the base.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;

public class ColumnBreak : ResultUidBase, IUidColumnBreak
{
    public ColumnBreak(IUidResultConverter resultConverter) : base(resultConverter)
    {
    }
}
