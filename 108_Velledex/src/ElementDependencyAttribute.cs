using System;

/// <summary>
/// Marks a parameter whose value must agree with the named parameter of the same call (a bookmark's reference
/// identifier must name an item of the DD item type and generator type given with it).
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = true)]
public sealed class ElementDependencyAttribute : Attribute
{
    public ElementDependencyAttribute(string parameterName)
    {
        ParameterName = parameterName;
    }

    /// <summary>The parameter this one depends on.</summary>
    public string ParameterName { get; private set; }
}
