/*
 * Wraps a TextT so that its text is fetched through the result converter: the constructor stores
 * the converter's object for GetTextObject, and GetText turns it into a SingleResult.
 */
using System;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

public class TextUid : ResultUidBase, IUidText
{
    private readonly object uidText;

    public TextUid(TextT source, IUidResultConverter converter, IModelContext context, SystemId systemId)
        :
        base(converter)
    {
        if (source == null)
        {
            throw new ArgumentNullException("textT", "the textT cannot be null.");
        }
        uidText = GetResultConverter().ConvertFromFunc(() => source.GetTextObject(), context, systemId);
    }

    /// <summary>
    /// The result is typed as object, so callers cast the text themselves.
    /// </summary>
    public SingleResult<object> GetText()
    {
        return GetResultConverter().ConvertToSingleResult<object>(uidText);
    }
}
