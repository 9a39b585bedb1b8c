using System.Collections.Generic;

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    /// <summary>
    /// An object that contains Variables.
    /// </summary>
    public abstract class VariableContainer : Parameter
    {
        /// <summary>
        /// The Variables in this VariableContainer.
        /// </summary>
        public List<Variable> Variables { get; private set; }

        /// <summary>
        /// Whether or not the VariableContainer has been included in the layout.
        /// </summary>
        public bool IncludeInLayout { get; set; }

        /// <summary>
        /// Construct a VariableContainer.
        /// </summary>
        protected VariableContainer()
        {
            // The list is created once here and the setter is private, so callers fill or clear
            // this same list instead of replacing it.
            Variables = new List<Variable>();
            // Containers start out of the layout until a caller sets the flag.
            IncludeInLayout = false;
        }
    }
}
