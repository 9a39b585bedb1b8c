/*
 * Handles the parameter's six descriptive attributes (Name, Help, Label, ReferenceIdentifier,
 * BrowsePath and BrowseName): picking their results by name, building refresh actions for an
 * attribute, and subscribing or unsubscribing them together. Subscribe and unsubscribe start one
 * task per attribute, collect them in a local list, then await them all at once with Task.WhenAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel
    {
        /// <summary>
        /// Performs no write itself; it passes this parameter to the transfer host callback and
        /// awaits that call.
        /// </summary>
        protected async Task DoWriteAsync()
        {
            await IsMarkedForTransferParameterHostCallback.ParameterMarkedForEditUncheckedAsync(this);
        }

        /// <summary>
        /// The result has fixed positions: 0 Name, 1 Help, 2 Label, 3 ReferenceIdentifier, 4
        /// BrowsePath, 5 BrowseName. A name with no match leaves the default value in its slot, and
        /// when a name appears twice the first match is used.
        /// </summary>
        protected static SingleResult<AttributeValue>[] SelectParameterAttributeResults(IEnumerable<SingleResult<AttributeValue>> results)
        {
            // Builds the list once, so the input is enumerated a single time rather than six.
            var list = results.ToList();

            return new[]
            {
                list.FirstOrDefault(r => r.Data.Name == "Name"),
                list.FirstOrDefault(r => r.Data.Name == "Help"),
                list.FirstOrDefault(r => r.Data.Name == "Label"),
                list.FirstOrDefault(r => r.Data.Name == "ReferenceIdentifier"),
                list.FirstOrDefault(r => r.Data.Name == "BrowsePath"),
                list.FirstOrDefault(r => r.Data.Name == "BrowseName")
            };
        }

        /// <summary>
        /// Each action runs only when it is invoked. The fourth action receives null when the
        /// attribute does not implement IValueAttributeViewModel.
        /// </summary>
        protected IList<Func<Task>> GetAttributeRefreshActions(IAttributeViewModel attribute)
        {
            return new List<Func<Task>>
            {
                async () => await a(attribute),
                async () => await b(attribute),
                async () => await c(attribute),
                async () => await a(attribute as IValueAttributeViewModel)
            };
        }

        protected async Task SubscribeAttributesAsync()
        {
            var ts = new List<Task>();

            NameAttribute.Do(a => ts.Add(a.SubscribeAsync()));
            HelpAttribute.Do(a => ts.Add(a.SubscribeAsync()));
            LabelAttribute.Do(a => ts.Add(a.SubscribeAsync()));
            ReferenceIdentifierAttribute.Do(a => ts.Add(a.SubscribeAsync()));
            BrowsePathAttribute.Do(a => ts.Add(a.SubscribeAsync()));
            BrowseNameAttribute.Do(a => ts.Add(a.SubscribeAsync()));

            await Task.WhenAll(ts.ToArray());
        }

        protected async Task UnsubscribeAttributesAsync()
        {
            var ts = new List<Task>();

            // Null attributes are skipped, so only existing attributes add a task.
            Action<IAttributeViewModel> unsubscribe = a =>
            {
                if (a != null)
                    ts.Add(a.UnsubscribeAsync());
            };

            unsubscribe(ReferenceIdentifierAttribute);
            unsubscribe(NameAttribute);
            unsubscribe(BrowsePathAttribute);
            unsubscribe(BrowseNameAttribute);
            unsubscribe(LabelAttribute);
            unsubscribe(HelpAttribute);

            await Task.WhenAll(ts.ToArray());
        }
    }
}
