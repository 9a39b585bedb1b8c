/*
 * Writes 1 into argument 0 unless the data source implements IOnlineDataSource, in which case it
 * writes 0, and always returns success.
 */
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	public class IsOfflineBuiltin : IBuiltinSupport
	{
		private readonly IDataSource _dataSource;

		public IsOfflineBuiltin(IDataSource dataSource)
		{
			_dataSource = dataSource;
		}

		public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
		{
			var value = 1;
			var returnValue = ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;

			if (_dataSource is IOnlineDataSource)
			{
				value = 0;
			}

			argumentList.GetArgument(0, out IConfigurationBuiltinArgument argument);
			((IConfigurationBuiltinVariantArgument)argument).SetVariant(value);

			return returnValue;
		}
	}
}
