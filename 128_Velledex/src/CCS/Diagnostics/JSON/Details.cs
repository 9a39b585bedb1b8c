/*
 * Carries a type string and a data string nested under Data.Details in each serialized event; both
 * start null and are not checked.
 */
using System;

namespace Velledex.CCS.Diagnostics.JSON
{
    public class Details
    {
        private String _type;
        private String _data;

        public String Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// This is a plain string, unlike Event.Data, which is a Data object.
        /// </summary>
        public String Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }
    }
}
