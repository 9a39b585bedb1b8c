/*
 * Contract for producing conventional device edit views, either in one blocking call or through a
 * Begin/End pair, from a path, a model context and a system id.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Conventional.Client.Client.Models;

namespace Velledex.CCS.Conventional.Client.Client.Factories
{
    public interface IConventionalDeviceEditViewFactory 
    {
        IConventionalDeviceEditView CreateConventionalDeviceEditView(
            string systemIdentificationPath,
            IModelContext modelContext,
            SystemId systemId);

        IAsyncResult BeginCreateConventionalDeviceEditView(
            string systemIdentificationPath,
            IModelContext modelContext,
            SystemId systemId,
            AsyncCallback callback, 
            object state);

        /// <summary>
        /// Takes the IAsyncResult that the matching Begin call returned.
        /// </summary>
        IConventionalDeviceEditView EndCreateConventionalDeviceEditView(IAsyncResult ar);
    }
}
