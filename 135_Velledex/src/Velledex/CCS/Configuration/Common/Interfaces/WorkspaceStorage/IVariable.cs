using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// IDataItem derived interface used for retrieving and setting the variable.
    /// </summary>
    public interface IVariable : IDataItem
    {
        /// <summary>
        /// Sets the value on the <see cref="IVariable"/> object.
        /// </summary>
        /// <param name="systemId">System id of the system the variable is a part of.</param>
        /// <param name="dataSource">The IDataSource from which to get list element references from.</param>
        /// <param name="eddService">The IEddService from which to get list element references from.</param>
        /// <param name="referenceIdentifier">Represents a id to use to find the correct variable.</param>
        /// <param name="value">Represents the value.</param>
        /// <param name="context">The call context object.</param>
        void SetValue(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context);

        /// <summary>
        /// Sets the value on the <see cref="IVariable"/> object without check.
        /// </summary>
        /// <param name="systemId">System id of the system the variable is a part of.</param>
        /// <param name="dataSource">The IDataSource from which to get list element references from.</param>
        /// <param name="eddService">The IEddService from which to get list element references from.</param>
        /// <param name="referenceIdentifier">Represents a id to use to find the correct variable.</param>
        /// <param name="value">Represents the value.</param>
        /// <param name="context">The call context object.</param>
        void ForceSetValue(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context);

        /// <summary>
        /// Sets the attributes on the IVariable object without check.
        /// </summary>
        /// <param name="systemId">System id of the system the variable is a part of.</param>
        /// <param name="dataSource">The IDataSource from which to get list element references from.</param>
        /// <param name="eddService">The IEddService from which to get list element references from.</param>
        /// <param name="referenceIdentifier">Represents a id to use to find the correct variable.</param>
        /// <param name="value">Represents the value.</param>
        /// <param name="attributeNames">Array of collection containing attribute  names.</param>
        /// <param name="attributeValues">Array of collection containing attribute  values.</param>
        /// <param name="context">The call context object.</param>
        void ForceSetValueAndAttributes(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEnumerable<ValueAttributeNameEnum> attributeNames, IEnumerable<object> attributeValues, CallHandleContext context);

        /// <summary>
        /// Gets the value of the on the <see cref="IVariable"/> object.
        /// </summary>
        /// <param name="referenceIdentifier">Represents a id to use to find the correct variable.</param>
        /// <returns>Variable value for <paramref name="referenceIdentifier"/></returns>
        object GetValue(IdedValueItemReferenceIdentifier referenceIdentifier);

        /// <summary>
        /// Gets or sets the value of the on the <see cref="IVariable"/> object.
        /// </summary>
        bool IsModified { get; set; }

        /// <summary>
        /// Gets a value of the specified attribute.
        /// </summary>
        /// <param name="attributeName">Specifies an attribute.</param>
        /// <typeparam name="TValue">Type of the value which is returned.</typeparam>
        /// <returns>The value of the specified attribute.</returns>
        TValue GetValueAttribute<TValue>(ValueAttributeNameEnum attributeName);

        /// <summary>
        /// Sets the value of the on the <see cref="IVariable"/> object.
        /// </summary>
        void SetValueAttribute(ValueAttributeNameEnum attributeName, object attributeValue);

        /// <summary>
        /// Gets the RefId of the <see cref="IVariable"/> object.
        /// </summary>
        IdedValueItemReferenceIdentifier RefId { get; }
    }

    /// <summary>
    /// Interface to validate the variable value.
    /// </summary>
    public interface IVariableValidator
    {
        /// <summary>
        /// Validate the variable value.
        /// </summary>
        /// <param name="referenceIdentifier">Represents a id to use to find the correct variable.</param>
        /// <param name="value">The variable value.</param>
        /// <param name="eddService">The edd service.</param>
        /// <param name="context">The call context object.</param>
        void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context);

        /// <summary>
        /// Gets the variable type of variable validator.
        /// </summary>
        VariableTypeEnum VariableType { get; }
    }
}
