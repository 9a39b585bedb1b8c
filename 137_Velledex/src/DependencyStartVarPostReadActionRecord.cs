using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Represents the start of a variable post read action invocation
/// </summary>
public class DependencyStartVarPostReadActionRecord : IDependencyRecord, IFormattable
{
    /// <summary>
    /// The identifier is what the validator compares when asking whether a post-read action is
    /// still open for a parameter.
    /// </summary>
    public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; }

    public DependencyStartVarPostReadActionRecord(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        ReferenceIdentifier = referenceIdentifier;
    }

    /// <summary>
    /// Only this record type matches, so a refresh action start for the same item is never treated
    /// as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        return 
            obj is DependencyStartVarPostReadActionRecord other
            //need to cast to base class to invoke implicit object operator
            && ((ReferenceIdentifier)ReferenceIdentifier).Equals(other.ReferenceIdentifier);   
    }

    /// <summary>
    /// Uses the identifier hash alone, matching the single field Equals compares.
    /// </summary>
    public override int GetHashCode()
    {
        return ReferenceIdentifier.GetHashCode();
    }

    public string Format(uint indentationCount, IFormatter formatter)
    {
        string indentation = formatter.GetIndentation(indentationCount);

        return $"{indentation}DependencyStartVarPostReadAction [{formatter.Format(ReferenceIdentifier, 0)}]";
    }
}
