/*
 * Pairs a ConfigurationBuiltinArgumentReturnValues with a sequence of ValueBase arguments. Both
 * are fixed at construction because the setters are private.
 */
using System.Collections.Generic;
using Velledex.CCS.Fdi.Core;

public class BuiltinArgumentSet
{
	private ConfigurationBuiltinArgumentReturnValues returnValues;

	private IEnumerable<ValueBase> arguments;

	public ConfigurationBuiltinArgumentReturnValues ReturnValues
	{
		get
		{
			return returnValues;
		}
		private set
		{
			returnValues = value;
		}
	}

	public IEnumerable<ValueBase> Arguments
	{
		get
		{
			return arguments;
		}
		private set
		{
			arguments = value;
		}
	}

	/// <summary>
	/// Neither argument is checked, so a null is stored and returned as is.
	/// </summary>
	public BuiltinArgumentSet(ConfigurationBuiltinArgumentReturnValues returnValues, IEnumerable<ValueBase> arguments)
	{
		this.ReturnValues = returnValues;
		this.Arguments = arguments;
	}
}
