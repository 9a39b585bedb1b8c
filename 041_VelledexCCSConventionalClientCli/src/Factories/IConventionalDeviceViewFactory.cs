/*
 * Contract for producing conventional device views synchronously or through a Begin/End pair. In
 * ConventionalDeviceViewFactory, a view whose initialization fails makes End and Create return
 * null.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Conventional.Client.Client.Models;

namespace Velledex.CCS.Conventional.Client.Client.Factories
{
    public interface IConventionalDeviceViewFactory 
    {
        IConventionalDeviceView CreateConventionalDeviceView(
            string systemIdentificationPath,
            IModelContext modelContext,
            SystemId systemId);

        IAsyncResult BeginCreateConventionalDeviceView(
            string systemIdentificationPath,
            IModelContext modelContext,
            SystemId systemId,
            AsyncCallback callback, 
            object state);

        IConventionalDeviceView EndCreateConventionalDeviceView(IAsyncResult ar);
    }
}
