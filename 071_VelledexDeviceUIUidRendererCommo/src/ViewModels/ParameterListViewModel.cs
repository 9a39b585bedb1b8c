namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Equality is by content; the hash changes whenever entries are added, removed or replaced, so
    /// avoid using a list as a dictionary key while it can change.
    /// </summary>
    public class ParameterListViewModel : ObservableCollection<IParameterViewModel>, IEquatable<ParameterListViewModel>
    {
        /// <summary>
        /// Equalses the specified parameter list.
        /// </summary>
        /// <param name="paramList">The parameter list.</param>
        /// <returns>True when the parameters are equal.</returns>
        public bool Equals(ParameterListViewModel paramList)
        {
            // Delegates to operator ==, so a null argument returns false and the same instance
            // returns true without walking the entries.
            return this == paramList;
        }

        /// <summary>
        /// Determines whether the specified other is equal to the current object.
        /// </summary>
        /// <param name="other">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>True when the objects are equal.</returns>
        public override bool Equals(object other)
        {
            return (this.Equals(other as ParameterListViewModel));
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns>Int hash code value.</returns>
        public override int GetHashCode()
        {
            int returnValue = 0;
            foreach (var item in this)
            {
                // XOR ignores order, so lists holding the same entries in a different order hash
                // alike; equal lists still always hash alike. An empty list hashes to 0.
                returnValue ^= EqualityComparer<IParameterViewModel>.Default.GetHashCode(item);
            }

            return returnValue;
        }

        /// <summary>
        /// Implements the operator &#x3D;&#x3D;.
        /// </summary>
        /// <param name="paramList1">The parameter list1.</param>
        /// <param name="paramList2">The parameter list2.</param>
        /// <returns>True when paremters match.</returns>
        public static bool operator ==(ParameterListViewModel paramList1, ParameterListViewModel paramList2)
        {
            // Check for reference equality
            if (object.ReferenceEquals(paramList1, paramList2))
            {
                return true;
            }

            // Check for null
            if (object.ReferenceEquals(paramList1, null) || object.ReferenceEquals(paramList2, null))
            {
                return false;
            }

            // Check for counts being equal
            if (paramList1.Count != paramList2.Count)
            {
                return false;
            }

            bool returnValue = false;

            try
            {
                // Entries are compared by position, so the same parameters in a different order
                // are unequal.
                for (int i = 0; i < paramList1.Count; i++)
                {
                    // Check for matching parameter types
                    if (paramList1[i].GetType() != paramList2[i].GetType())
                    {
                        return false;
                    }

                    // Both entries are already known to share a runtime type, so the element's own
                    // Equals decides, and a null entry in the first list throws here or above.
                    var equalParam = (paramList1[i]).Equals(paramList2[i]);

                    // Identical params
                    if (equalParam == false)
                    {
                        return false;
                    }
                }

                returnValue = true;
            }
            catch (Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Implements the operator &#x21;&#x3D;.
        /// </summary>
        /// <param name="paramList1">The parameter list1.</param>
        /// <param name="paramList2">The parameter list2.</param>
        /// <returns>True when not an exact match.</returns>
        public static bool operator !=(ParameterListViewModel paramList1, ParameterListViewModel paramList2)
        {
            return !(paramList1 == paramList2);
        }
    }
}
