using Velledex.CCS.Fdi.Core;

/// <summary>
/// Interface to extend the core DependencyRecord.
/// </summary>
public interface IDependencyRelation : IDependencyRecord
{
    /// <summary>
    /// Determines whether this record depends on the given DependencyRecord.
    /// </summary>
    /// <param name="dependencyRecord">Core DependencyRecord.</param>
    bool DependsOn(IDependencyRecord dependencyRecord);
}
