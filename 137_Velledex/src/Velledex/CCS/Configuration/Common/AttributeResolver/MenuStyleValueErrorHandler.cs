/*
 * Post-processes MenuStyle attribute results. A failed result passes through unchanged, a
 * successful result with a null value is rebuilt with an explicit CommonStatus.Ok under the same
 * attribute name, and any other result is returned as it is.
 */
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ValueData;
using CommonStatus = Velledex.CCS.Common.Status.StatusCodes.CommonStatus;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class MenuStyleValueErrorHandler : IAttributeValueErrorHandler
    {
        /// <summary>
        /// Names the attributes this handler serves, set once in the constructor to MenuStyle
        /// alone.
        /// </summary>
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }

        public MenuStyleValueErrorHandler() : base()
        {
            AttributeNames = new List<AttributeNameEnum>() {
                AttributeNameEnum.MenuStyle
            };
        }

        public AttributeResult ErrorHandleAttributeResult(AttributeResult attributeResult)
        {
            if (attributeResult == null)
            {
                throw new ArgumentNullException("attributeResult");
            }

            if (attributeResult.Status.IsSuccessful == false)
            {
                return attributeResult;
            }

            if (attributeResult.Value == null)
            {
                // The rebuilt result replaces whatever successful status object the original
                // carried with a fresh Ok status.
                return new AttributeResult(new ConfigurationStatus(CommonStatus.Ok), null, attributeResult.AttributeName);
            }


            return attributeResult;
        }
    }
}
