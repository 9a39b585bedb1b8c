/*
 * A node that reports its action type and also exposes a configuration manager and an access
 * control node.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IActionSource:INode
{
	ActionTypeEnum GetActionType();

	IConfigurationManager ConfigurationManager { get; }

	IAccessControlNode AccessControl { get; }
}
