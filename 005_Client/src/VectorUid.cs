/*
 * Wraps a VectorT by storing converter objects for its description and its items, which the
 * getters later turn into a string heading and a list of values.
 */
using System;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

public class VectorUid : ResultUidBase, IUidVector
{
    private readonly object uidHeading;
    private readonly object uidValues;

    public VectorUid(VectorT source, IUidResultConverter converter, IModelContext context, SystemId systemId)
        :
        base(converter)
    {
        if (source == null)
        {
            throw new ArgumentNullException("vectorT", "the vectorT cannot be null.");
        }
        // The heading is taken from GetDescriptionObject; the source has no separate heading
        // getter in use here.
        uidHeading = GetResultConverter().ConvertFromFunc(() => source.GetDescriptionObject(), context, systemId);
        uidValues = GetResultConverter().ConvertFromFunc(() => source.GetItemsObject(), context, systemId);
    }

    public SingleResult<string> GetHeading()
    {
        return GetResultConverter().ConvertToSingleResult<string>(uidHeading);
    }

    /// <summary>
    /// Values stay typed as object, so the element type is left to the caller.
    /// </summary>
    public ResultList<object> GetValueList()
    {
        return GetResultConverter().ConvertToResultList<object>(uidValues);
    }
}
