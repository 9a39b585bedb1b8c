using System.Collections.Generic;
using Velledex.CCS.Common.Data.Command;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// A command transaction as the EDD service defines it: its features (name, request operation,
    /// command number or header) and its request and reply data items.
    /// </summary>
    public class EddServiceCommandTransactionDefinition
    {
        private readonly IDictionary<FeatureType, IFeature> _features;

        public EddServiceCommandTransactionDefinition(IDictionary<FeatureType, IFeature> features, ICommandTransaction transaction)
        {
            _features = features;
            Transaction = transaction;
        }

        public ICommandTransaction Transaction { get; }

        /// <summary>
        /// Gives the transaction's feature of the given type; for a type it does not carry, a feature that
        /// is not defined and has no value.
        /// </summary>
        public IFeature GetFeature(FeatureType featureType)
        {
            return _features.TryGetValue(featureType, out IFeature feature) ? feature : new UndefinedFeature(featureType);
        }
    }
}
