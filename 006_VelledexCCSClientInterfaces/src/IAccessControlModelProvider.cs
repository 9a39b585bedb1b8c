using Velledex.CCS.Client.Interfaces.Specifiers;

namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// This interface defines functions a provider will call when performing access control functions.
    /// </summary>
    public interface IAccessControlModelProvider : IModelProvider
    {
        /// <summary>
        /// Add new file type specifier
        /// </summary>
        /// <param name="path">
        /// file specifier path
        /// </param>
        /// <typeparam name="TModelSpecifier">
        /// IModelSpecifier of type
        /// </typeparam>
        void RegisterAllowedSpecifierType<TModelSpecifier>(string path)
            where TModelSpecifier : SystemIdentificationSpecifier;
    }
}
