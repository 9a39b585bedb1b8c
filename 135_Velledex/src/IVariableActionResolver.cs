using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Interface exposed externally as VariableActionTypeResolver
/// </summary>
public interface IVariableActionResolver
{
    /// <summary>
    /// Resolve the VariableActionType to its ItemTypeEnum.
    /// </summary>
    /// <param name="variableActionType">The variable action type.</param>
    ItemTypeEnum ResolveToItemTypeEnum(VariableActionType variableActionType);
}
