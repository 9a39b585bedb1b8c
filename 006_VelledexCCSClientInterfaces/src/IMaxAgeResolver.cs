namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// Resolves caching age value, given the user's caching staleness capacity.
    /// Implementations should utilize the application context, and polling status from
    /// the subscriber to determine the max age.
    /// </summary>
    public interface IMaxAgeResolver
    {
        /// <summary>
        /// Gets the maximum time a cached value may be considered fresh for, in milliseconds.
        /// </summary>
        /// <returns>The maximum age.</returns>
        uint GetMaxAge();
    }
}
