/*
 * Base for named menu items that carry an arbitrary state object. The name starts empty, while the
 * state starts null.
 */
#region Using Directives

using System;

#endregion Using Directives

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    public abstract class Parameter : IMenuItem
    {
        private string name;

        private object state;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public object State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        /// <summary>
        /// Protected, so only subclasses such as Variable can construct one.
        /// </summary>
        protected Parameter() 
        {
            this.Name = String.Empty;
        }
    }
}
