using System.Collections.Generic;
using Velledex.CCS.Common.Status;

/// <summary>
/// Menu style resolver registry
/// </summary>
public class GeneratorRegistry : IMenuStyleResolverFactory
{
	/// <summary>
	/// Keyed by resolver name; names must be unique across all registered generators.
	/// </summary>
	private readonly IDictionary<string, IMenuStyleResolver> m_generators = new Dictionary<string, IMenuStyleResolver>();

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="generators">Generators</param>
	public GeneratorRegistry(IEnumerable<IMenuStyleNamed> generators)
	{
		foreach (var generator in generators)
		{
			// Dictionary.Add throws on a duplicate name, so two generators reporting the same name
			// stop construction.
			m_generators.Add(generator.GetName(), generator.GetResolverProvider());
		}
	}

	/// <summary>
	/// Get the resolver for the provided name.
	/// </summary>
	/// <param name="DDItemType">DDItem type name.</param>
	/// <returns>Resolver</returns>
	public IMenuStyleResolver GetResolver(string DDItemType)
	{
		// An unknown name is reported as a parsing status error rather than returning null.
		if (!m_generators.ContainsKey(DDItemType))
		{
			throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationModelParsingUnknownDDItem, StatusType.Error, false), string.Format("Generator not found for DDItem type {0}", DDItemType));
		}
		return m_generators[DDItemType];
	}
}
