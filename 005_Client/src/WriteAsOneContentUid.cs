/*
 * Presents the content of a WriteAsOneT as IUidWriteAsOneContent. It stores a converter object for
 * the items and turns it into a parameter list on request.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

public class WriteAsOneContentUid : UidContentBase, IUidWriteAsOneContent
{
    private readonly object uidParameters;

    public WriteAsOneContentUid(WriteAsOneT source,
        IUidResultConverter converter,
        IModelContext context,
        SystemId systemId)
        :
        base(source, converter, context)
    {
        // systemId is not passed to the base constructor; it is used only for this items
        // conversion.
        uidParameters = GetResultConverter().ConvertFromFunc(() => source.GetItemsObject(), context, systemId);
    }

    public ResultList<IUidParameter> GetParameterList()
    {
        return GetResultConverter().ConvertToResultList<IUidParameter>(uidParameters);
    }
}
