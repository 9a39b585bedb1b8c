/*
 * Defines a menu item holding a name, a ClassEnum value and an untyped state object, each a plain
 * read-write property over a private field; the name starts empty, not null.
 */
using System;


using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    public class Action : IMenuItem
    {

        private string name;
        public string Name { 
            get => name; 
            set => name = value; }

        private ClassEnum classValue;
        public ClassEnum Class
        {
            get => classValue;
            set => classValue = value;
        }

        /// <summary>
        /// Typed as object, so readers must cast it back to whatever type was stored.
        /// </summary>
        private object state;

        public object State
        {
            get => state;
            set => state = value;
        }

        public Action() {
            Name = string.Empty;
        }
    }
}
