using System;
using JetBrains.Annotations;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.CCS.Common.Data.Command
{
    /// <summary>
    /// The command data item which encapsulates a parameter reference.
    /// </summary>
    [PublicAPI]
    [ExcludeFromCodeCoverage]
    public class ReferenceItem : CommandDataItem
    {
        ReferenceFlag flag;
        UInt32 mask;
        UInt16 width;
        IdedValueItemReferenceIdentifier referenceIdentifier;

        /// <summary>
        /// Reference Flag indicates the use of the other parameters in the ReferenceItem
        /// </summary>
        public ReferenceFlag Flag
        {
            get { return flag; }
            set
            {
                flag = value;
            }
        }

        /// <summary>
        /// Mask indicates if the value being written reflects particular bits within a parameter.
        /// The convention is that bits that are set to 1 reflect the value within the parameter.
        /// </summary>
        public uint Mask
        {
            get { return mask; }
            set
            {
                // Bits set to 1 mark where the value sits. For example, a mask of 0x0000FF00
                // places the value in bits 8 to 15 of the parameter.
                mask = value;
            }
        }

        /// <summary>
        /// The width indicates the size of the integer that should be 
        /// used to encoded the parameter into the buffer.
        /// </summary>
        public UInt16 Width
        {
            get { return width; }
            set
            {
                // Stored as given. No range is enforced here.
                width = value;
            }
        }

        /// <summary>
        /// Reference identifier defines the reference within the UIF file
        /// of the parameter to be used.
        /// </summary>
        public IdedValueItemReferenceIdentifier ReferenceIdentifier
        {
            get { return referenceIdentifier; }
            set
            {
                referenceIdentifier = value;
            }
        }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public ReferenceItem()
        {
            // The parameterless form leaves the item unset: no reference, flag NotDefined, width
            // and mask 0. The other constructor refuses a null reference, so a null here means the
            // item was built this way or cleared through the setter.
            ReferenceIdentifier = null;
            Flag = ReferenceFlag.NotDefined;
            Width = 0;
            Mask = 0;
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="refId">reference identifier</param>
        /// <param name="flag">reference flag</param>
        /// <param name="width">reference width</param>
        /// <param name="mask">reference mask</param>
        public ReferenceItem(
            IdedValueItemReferenceIdentifier refId,
            ReferenceFlag flag,
            UInt16 width,
            UInt32 mask)
        {
            // Only the reference is validated. Flag, width and mask are stored as given.
            if (refId == null)
                throw new ArgumentNullException("refId");
            ReferenceIdentifier = refId;
            Flag = flag;
            Width = width;
            Mask = mask;
        }
    }
}
