using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.CCS.Common.Data.Enumeration
{
    /// <summary>
    /// A Help class which encapsulates the Help returned from the server, or none, 
    /// with the use of a flag.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Help
    {
        String helpString;
        bool defined;

        /// <summary>
        /// Help String
        /// </summary>
        public String Value
        {
            get { return helpString; }
            // Both members are fixed by the constructor.
            private set
            {
                helpString = value;
            }
        }

        /// <summary>
        /// Defined flag - indicates whether or not the Help object is valid.
        /// </summary>
        public bool IsDefined
        {
            get { return defined; }
            private set
            {
                defined = value;
            }
        }

        /// <summary>
        /// Constructor for Help
        /// </summary>
        /// <param name="value">value of the help, maybe null</param>
        /// <param name="isDefined">if the help is not defined, then value is undefined.</param>
        public Help(String value, bool isDefined)
        {
            // The string is kept even when isDefined is false. Readers should check IsDefined
            // first, because the string carries no meaning then and may be null.
            Value = value;
            IsDefined = isDefined;
        }
    }
}
