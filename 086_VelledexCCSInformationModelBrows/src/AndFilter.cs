/*
 * Combines several filters so a reference passes only when each one accepts it. Validate calls the
 * filters in order and returns at the first rejection, so the filters after it are not evaluated.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class AndFilter : IFilter
    {
        private IEnumerable<IFilter> _filters;
        public IEnumerable<IFilter> Filters
        {
            get => _filters;
            set => _filters = value;
        }

        public AndFilter()
        {
        }

        public AndFilter(IEnumerable<IFilter> filters)
        {
            if(filters == null)
            {
                throw new ArgumentNullException("filters", "Filters cannot be null");
            }
            Filters = filters;
        }

        public bool Validate(ReferenceInfo referenceInfo)
        {
            // Starting at false makes an empty filter list reject every reference.
            bool result = false;

            foreach (IFilter filter in Filters)
            {
                result = filter.Validate(referenceInfo);
                if (result == false)
                {
                    return false;
                }
            }

            return result;
        }
    }
}
