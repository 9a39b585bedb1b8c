/*
 * Builds a lookup from attribute name to error handler once, in the constructor, so each later
 * request is a single dictionary read. One handler may register under several attribute names.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class AttributeValueErrorHandlerLocator : IAttributeValueErrorHandlerLocator
    {
        public AttributeValueErrorHandlerLocator(IEnumerable<IAttributeValueErrorHandler> errorHandlers)
        {

            if (errorHandlers == null)
            {
                throw new ArgumentNullException(nameof(errorHandlers));
            }
            else
            {
                //Cache the handler for fast retrieval
                this.ErrorHandlers = new Dictionary<AttributeNameEnum, IAttributeValueErrorHandler>();
                foreach (var errorHandler in errorHandlers)
                {
                    foreach (var attributeName in errorHandler.AttributeNames)
                    {
                        // Dictionary.Add throws if two handlers list the same attribute name, so
                        // duplicate registrations make construction fail.
                        this.ErrorHandlers.Add(attributeName, errorHandler);
                    }
                }
            }
        }

        /// <summary>
        /// Filled only by the constructor and never changed afterwards.
        /// </summary>
        private Dictionary<AttributeNameEnum, IAttributeValueErrorHandler> ErrorHandlers { get; set; }

        public IAttributeValueErrorHandler GetAttributeValueErrorHandler(AttributeNameEnum attributeName)
        {
            IAttributeValueErrorHandler handler;

            // An unregistered name throws instead of returning null, so every attribute name a
            // caller asks for must have a handler.
            if (!this.ErrorHandlers.TryGetValue(attributeName, out handler))
            {
                throw new KeyNotFoundException(string.Format("Type {0} not found when locating the attribute value error handler.", attributeName));
            }

            return handler;
        }
    }
}
