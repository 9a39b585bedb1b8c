/*
 * Contract for a component that lists the attributes it can write and writes one attribute
 * asynchronously. The write is a Begin/End pair: the IAsyncResult that BeginWriteAttribute returns
 * goes to EndWriteAttribute to get the result.
 */
using Velledex.CCS.InformationModel.Data;
using System;
using System.Collections.Generic;

public interface IAttributeWriter
{
    IEnumerable<string> GetWritableAttributes();

    IAsyncResult BeginWriteAttribute(NodeRequest request, AsyncCallback callback, object state);

    AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult);
}
