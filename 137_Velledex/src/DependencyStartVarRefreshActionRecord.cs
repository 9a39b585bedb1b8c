/*
 * Marks the start of a refresh action for a variable given by its reference identifier. The record
 * holds only that identifier, compares and hashes by it, and formats as a single indented line.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Represents the start of a variable refresh action invocation
/// </summary>
public class DependencyStartVarRefreshActionRecord : IDependencyRecord, IFormattable
{
    public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; }

    public DependencyStartVarRefreshActionRecord(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        ReferenceIdentifier = referenceIdentifier;
    }

    /// <summary>
    /// A start record of another kind never equals this one, even when it carries the same
    /// identifier, because the type test fails first.
    /// </summary>
    public override bool Equals(object obj)
    {
        return 
            obj is DependencyStartVarRefreshActionRecord other
            //need to cast to base class to invoke implicit object operator
            && ((ReferenceIdentifier)ReferenceIdentifier).Equals(other.ReferenceIdentifier);   
    }

    public override int GetHashCode()
    {
        return ReferenceIdentifier.GetHashCode();
    }

    public string Format(uint indentationCount, IFormatter formatter)
    {
        string indentation = formatter.GetIndentation(indentationCount);

        return $"{indentation}DependencyStartVarRefreshAction [{formatter.Format(ReferenceIdentifier, 0)}]";
    }
}
