using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Velledex.CCS.Common.Data.Enumeration
{
    /// <summary>
    /// Current enumerated item
    /// </summary>
    [PublicAPI]
    [ExcludeFromCodeCoverage]
    public class CurrentEnumeratedItem : EnumeratedItem
    {
		bool isDefault;

        /// <summary>
        /// Indicates if it is the default value
        /// </summary>
        public bool IsDefault
        {
            get { return isDefault; }
            // Private setter: the default flag is fixed by the constructor and cannot change
            // afterwards.
            private set
            {
                isDefault = value;
            }
        }

        /// <summary>
        /// Creates a result item with the given values.
        /// </summary>
        /// <param name="value">value of this item</param>
        /// <param name="description">description that goes with the value</param>
        /// <param name="help">help object which describes this item</param>
        /// <param name="isDefault">is this the default enumeration state</param>
        public CurrentEnumeratedItem(uint value, String description, Help help, bool isDefault)
            : base(value, description, help)
        {
            // The value, description and help are stored by the base constructor before this flag
            // is set.
            IsDefault = isDefault;
        }


    }
}
