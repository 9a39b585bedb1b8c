/*
 * Holds a feature's type, its value and a flag saying whether it is defined, all fixed at
 * construction, and lets the value be read only when the flag is set.
 */
using System;

namespace Velledex.CCS.Configuration.Common.ReferenceBuilder
{
    using Velledex.CCS.Fdi.Core;

    #pragma warning disable 67
    
    public class Feature : IFeature
    {
        private object _backValue;
        private FeatureType _featureType;
        public FeatureType FeatureType 
        { 
            get
            {
                return _featureType;
            } 
            private set
            {
                _featureType = value;
            } 
        }
        
        public object Value 
        { 
            get
            {
                // Reading the value of an undefined feature throws FieldAccessException naming its
                // type. For example, new Feature(t, 5, false).Value throws even though 5 is
                // stored.
                if (!IsDefined) throw new FieldAccessException(string.Format("Feature {0} not defined", FeatureType));
                return _backValue;
            }
            private set
            {
                _backValue = value;
            } 
        }
        private bool _isDefined;
        public bool IsDefined 
        { 
            get
            {
                return _isDefined;
            } 
            private set
            {
                _isDefined = value;
            } 
        }

        /// <summary>
        /// The value is stored even when isDefined is false. Every setter is private, so all three
        /// properties stay as given here.
        /// </summary>
        public Feature(FeatureType featureType, object value, bool isDefined)
        {
            FeatureType = featureType;
            Value = value;
            IsDefined = isDefined;
        }
    }
}
