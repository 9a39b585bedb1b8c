namespace Velledex.CCS.Client.Interfaces
{
    using Common.Contexts;
    using Common.Status;
    using System.Collections.Generic;

    /// <summary>
    /// A context object used to store values across a Laurel operation, including host information and preferences.
    /// </summary>
    public interface IModelContext
    {
        /// <summary>
        /// Gets or sets the user context storage.
        /// </summary>
        /// <value>
        /// The user context.
        /// </value>
        IUserContext UserContext { get; set; }

        /// <summary>
        /// Gets or sets the name of the language name.
        /// </summary>
        /// <value>
        /// The name of the language.
        /// </value>
        string LanguageName { get; set; }

        /// <summary>
        /// Gets or sets the resolver for the maximum age cached value.
        /// </summary>
        /// <value>
        /// The maximum age.
        /// </value>
        IMaxAgeResolver MaxAgeResolver { get; set; }

        /// <summary>
        /// Gets a list of trace Ids.
        /// </summary>
        /// <returns>List of trace Ids</returns>
        List<string> GetTraceIds();
    }
}
