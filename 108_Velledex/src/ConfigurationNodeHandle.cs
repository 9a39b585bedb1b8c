/// <summary>
/// A configuration node bound to a device variable, with the flags its node data gave it.
/// </summary>
public interface ConfigurationNodeHandle
{
    /// <summary>
    /// True while the variable is under review.
    /// </summary>
    bool IsUnderReview { get; }

    /// <summary>
    /// True when the variable has no methods to offer.
    /// </summary>
    bool NoMethods { get; }

    /// <summary>
    /// True when the variable's validity also decides its visibility.
    /// </summary>
    bool UseValidityForVisibility { get; }
}
