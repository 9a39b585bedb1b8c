using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.CCS.Common.Data.Enumeration
{
    /// <summary>
    /// The base class for enumeration responses.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EnumeratedItem 
    {
		uint itemValue;
		String description;
		Help help;

		/// <summary>
		/// Value for this enumeration item
		/// </summary>
		public UInt32 Value
		{
			get { return itemValue; }
			// All three members are set only by the constructor, so the item cannot be changed
			// once built.
			private set
			{
			    itemValue = value;
			}
		}

		/// <summary>
		/// Description of the enumeration item
		/// </summary>
		public String Description 
		{
			get { return description;  }
			private set
			{
			    description = value; 
			}
		}

		/// <summary>
		/// The Help object for this enumerated item, 
		/// it will always be defined, but it may say that it is
		/// undefined.
		/// </summary>
		public Help Help
		{
			get { return help; }
			private set
			{
			    help = value; 
			}
		}

        /// <summary>
        /// Constructor for enumerated item, the help object must be defined but
        /// may indicate that it is not defined.
        /// </summary>
        /// <param name="value">enumeration value</param>
        /// <param name="description">enumeration description, this is the numenclature</param>
        /// <param name="help">Help object for this enumeration - this object should be defined with a valid value and a flag indicating whether or not it is valid - it must not be null.</param>
        public EnumeratedItem(uint value, String description, Help help)
        {
            Value = value;
            Description = description;
            // Help is stored as given with no null check, so the rule that it is never null rests
            // on the caller. A missing help is meant to arrive as a Help with IsDefined false.
            this.Help = help;
        }
    }
}
