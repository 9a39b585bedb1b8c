using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetValueAttributes method on an IConfigurationClient.
    /// </summary>
    public class GetValueAttributesResult
    {
        /// <summary>
        /// The Status parameter of this object indicates the reason
        /// this method failed or succeeded.
        /// See StandardStatusCode.
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The AttributeResults attribute of this object contains all
        /// the returned attributeresponses. If a caller requested 12 Attributes,
        /// the length of this array should be 12. Each Entry in this array will
        /// correspond directly to the Attribute the caller requested at the same
        /// index location in the AttributeRequests array.
        /// So if a caller asks for Attributes EnumBitString, EnumIndex, and Code,
        /// the order of this Array should be the same and will look like this:
        /// AttributeResults[0] = EnumBitString Attribute
        /// AttributeResults[1] = EnumIndex Attribute
        /// AttributeResults[2] = Code Attribute
        /// </summary>
        public IEnumerable<ValueAttributeResult> AttributeResults { get; private set; }

        /// <summary>
        /// Nothing here enforces the index pairing described on AttributeResults. The sequence is
        /// stored exactly as given, and neither its length nor its order is compared with the
        /// request. A null status or a null sequence is also accepted unchanged.
        /// </summary>
        public GetValueAttributesResult(Status status, IEnumerable<ValueAttributeResult> attributeResults)
        {
            this.Status = status;
            this.AttributeResults = attributeResults;
        }
    }
}
