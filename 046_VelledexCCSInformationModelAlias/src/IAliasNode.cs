using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Aliasing
{
    /// <summary>
    /// An indication of an alias node relevent for a <see cref="Reference"/>'s resolution.
    /// </summary>
    public interface IAliasNode
    {
        /// <summary>
        /// A *.NET* relative browse path (specifically this is used for
        /// ANSI MI-6.X device's specific browse paths) for the alias' target.
        /// <para/>
        /// This is used *in conjuction* with the alias' PreferedViews
        /// and any custom filters to determine which potential target (child <see cref="ISetNode"/>)
        /// if any the alias refers to.
        /// </summary>
        string RelativeBrowsePath { get; }
    }
}
