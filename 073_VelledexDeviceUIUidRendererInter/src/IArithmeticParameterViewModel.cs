using Velledex.CCS.Common.Data;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Interface for Arithmetic IParameterViewModels.
    /// </summary>
    public interface  IArithmeticParameterViewModel : IParameterViewModel, IDisplayParameterViewModel, ISourceParameter
    {
        /// <summary>
        /// Attribute DisplayFormat
        /// Data.  string containing the mask definition for the display format.
        /// </summary>
        IAttributeViewModel DisplayFormat { get; set; }

        /// <summary>
        /// Attribute EditFormat
        /// Data: string containing the mask definition for edit format.
        /// </summary>
        IAttributeViewModel EditFormat {get; set; }

        /// <summary>
        /// Attribute ListOfRanges
        /// Data: List of the ranges
        /// </summary>
        IAttributeViewModel ListOfRanges { get; set; }
        
        /// <summary>
        /// Attribute Units
        /// Data: Units string
        /// </summary>
        IAttributeViewModel Units { get; set; }

        /// <summary>
        /// The union type from Uid
        /// </summary>
        ArithmeticValueType ArithmeticValueType { get; set; }

        /// <summary>
        /// The  VariableType as in <see cref="VariableTypeEnum"/>
        /// </summary>
        VariableTypeEnum VariableType { get; }

        /// <summary>
        /// Get/Set the min/max of the parameter
        /// </summary>
        MinMaxPair MinMax { get; set; }

        /// <summary>
        /// Get he mask format for display formatting
        /// Conditionally defaulted, pick formatted value first else constructed from min/max data type
        /// </summary>
        string DisplayMaskFormat { get; }

        /// <summary>
        /// Get he mask format for display formatting
        ///  Conditionally defaulted, pick unformatted value first else constructed from min/max data type
        /// </summary>
        string EditMaskFormat { get; }
        /// <summary>
        /// Validates whether the element is a logical descendant of a given element.Mouse over the control
        /// </summary>
        bool IsKeyboardFocusWithin { get; set; }
    }
}
