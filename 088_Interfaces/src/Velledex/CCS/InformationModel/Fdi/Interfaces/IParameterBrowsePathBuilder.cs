using System;
using System.Collections.Generic;

using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// This interface is used to define a generic way of converting a set of 
    /// DdItemReferenceIdentifier s that represent a drill down into an I&amp;M 
    /// parameter into a relative browse path that can be used to uniquely
    /// identify a parametyer within a given view/SET.
    /// </summary>
    public interface IParameterBrowsePathBuilder
    {
        /// <summary>
        /// This method takes a viewNode, ConfigurationManager and CallContext and 
        /// returns a list of browse paths that represent the selected parameters 
        /// within the ReferenceIdentifier list given
        /// </summary>
        /// <param name="viewNode">The viewnode where the parameters reside</param>
        /// <param name="configurationManager">The ConfigurationMangager being used</param>
        /// <param name="refIds">The list of ReferenceIdentifiers to convert to browsepaths</param>
        /// <param name="callContext"> The call context to use</param>
        /// <returns>A list of browspaths that match in both count and order the ReferenceIdentifers input</returns>
        List<String> GetEditBrowsePaths(IViewNode viewNode, 
            IConfigurationManager configurationManager, 
            CallContext callContext,
            IEnumerable<DdItemReferenceIdentifier> refIds);

        /// <summary>
        /// This method starts the begin portion of the begin end async pattern for
        /// getting the brwose paths from the ref identifiers
        /// </summary>
        /// <param name="viewNode">The viewnode where the parameters reside</param>
        /// <param name="configurationManager">The ConfigurationMangager being used</param>
        /// <param name="refIds">The list of ReferenceIdentifiers to convert to browsepaths</param>
        /// <param name="callContext"> The call context to use</param>
        /// <param name="callBack">The async callback to use</param>
        /// <param name="state">The state for the async call</param>
        /// <returns>the iasyncresult from the async call to be used by endmethod </returns>
        IAsyncResult BeginGetEditBrowsePaths(IViewNode viewNode,
            IConfigurationManager configurationManager,
            CallContext callContext,
            IEnumerable<DdItemReferenceIdentifier> refIds,
            AsyncCallback callBack,
            object state);

        /// <summary>
        /// This method ens the begin portion of the begin end async patter for
        /// getting the brwose paths from the ref identifiers
        /// </summary>
        /// <param name="ar">the iasyncresult from the async call to be used to end the operation</param>
        /// <returns>the browsepaths when the method returns</returns>
        List<String> EndGetEditBrowsePaths(IAsyncResult ar);

        /// <summary>
        /// This method is overriden so that the child sets can be checked
        /// for what they might be creating as a browse path
        /// </summary>
        /// <param name="ancestorReferences">The ancestor references to check</param>
        /// <returns>The browsepath for the navigation between the ancestor list</returns>
        String BuildRelativeBrowsePath(IEnumerable<Reference> ancestorReferences);

        /// <summary>
        /// This method is overriden so that the child sets can track
        /// the presence of other sets in their ancestor list to build browse paths
        /// through a poly hierarchy
        /// </summary>
        /// <param name="setToRegister">the name of the set being registered</param>
        void RegisterSet(String setToRegister);
    }
}
