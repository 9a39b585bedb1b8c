using Velledex.VELRANEX.Common.Actions;
using Velledex.VELRANEX.Configuration.Interfaces;
using Velledex.VELRANEX.InformationModel.Fdi.Interfaces;
using Velledex.VELRANEX.InformationModel.Framework.Common;

/// <summary>
/// Node that reports its action type and exposes the configuration manager and access control that
/// govern it.
/// </summary>
public interface IActionSource:INode
{
	ActionTypeEnum GetActionType();

	IConfigurationManager ConfigurationManager { get; }

	IAccessControlNode AccessControl { get; }
}
