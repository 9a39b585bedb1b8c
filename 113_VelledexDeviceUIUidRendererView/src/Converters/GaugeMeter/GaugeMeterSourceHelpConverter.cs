using System;
using System.Diagnostics;
using System.Globalization;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;

namespace Velledex.DeviceUI.UidRenderer.View.Converters.GaugeMeter
{
	/// <summary>
	/// Converter for presentation of a gauge meter source in the meter's heading.
	/// If the source has a label or a help text, converter returns the label and the help text
	/// on separate lines, otherwise it returns null.
	/// </summary>
	public class GaugeMeterSourceHelpConverter : ConverterMarkupExtension<GaugeMeterSourceHelpConverter>
	{
		/// <summary>
		/// Method to convert.
		/// </summary>
		/// <param name="value">Source to use.</param>
		/// <param name="targetType">Dummy.</param>
		/// <param name="parameter">Dummy.</param>
		/// <param name="culture">Dummy.</param>
		/// <returns>Created string.</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string label = null, help = null;
			string retVal;
			ILogger _logger;

			// An unrecognised value yields an empty string, not null; null is returned only for a
			// source with neither label nor help.
			retVal = string.Empty;
			_logger = UidRendererServiceLocator.Instance.Logger;

			try
			{
				if (value is SourceViewModel sourceViewModel)
				{
					// Label precedence: member description, then source label, then first
					// parameter label, then vertical axis label.
					label = !string.IsNullOrEmpty(sourceViewModel.MemberDescription) ? sourceViewModel.MemberDescription : sourceViewModel.Label;
					if ((sourceViewModel.Parameters.Count >= 1) && (string.IsNullOrEmpty(label)))
					{
						label = sourceViewModel.Parameters[0].Label;
					}

					if (string.IsNullOrEmpty(label))
					{
						label = sourceViewModel.VerticalAxis.Label.Data?.ToString();
					}

					// Help follows the same precedence as the label, using the member help first.
					help = !string.IsNullOrEmpty(sourceViewModel.MemberHelp) ? sourceViewModel.MemberHelp : sourceViewModel.Help;
					if ((sourceViewModel.Parameters.Count >= 1) && (string.IsNullOrEmpty(help)) && (sourceViewModel.Parameters[0].Help?.Data != null))
					{
						help = sourceViewModel.Parameters[0].Help.Data.ToString();
					}

					if (string.IsNullOrEmpty(help))
					{
						help = sourceViewModel.VerticalAxis.Help.Data?.ToString();
					}

					// If only one of the two is present, the other line is empty, e.g. label
					// "Flow" with no help gives "Flow\n".
					if (!string.IsNullOrEmpty(label) || !string.IsNullOrEmpty(help))
					{
						retVal = label + "\n" + help;
					}
					else
					{ 
						retVal = null;
					}
				}
				else
				{
					_logger.Log(new UidRendererLogEntry($"GaugeMeterSourceHelpConverter: Could not convert, invalid object ({value})", TraceEventType.Error));
				}
			}
			catch (Exception e)
			{
				// Any exception while reading the source is logged and the converter returns
				// whatever retVal held at that point.
				var uidException = new UidRendererLogEntry(
					"GaugeMeterAxisLabelAndHelpConverter: Exception caught - " + e.Message,
					TraceEventType.Error);
				uidException.ExtendedProperties.Add("Exception", e);
				_logger.Log(uidException);
			}
			
			return retVal;
		}

		/// <summary>
		/// Method to convert back (not implemented).
		/// </summary>
		/// <param name="value">Dummy.</param>
		/// <param name="targetTypes">Dummy.</param>
		/// <param name="parameter">Dummy.</param>
		/// <param name="culture">Dummy.</param>
		/// <returns>Returns null.</returns>
		public override object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			UidRendererServiceLocator.Instance.Logger
				.Log(new UidRendererLogEntry(
						"GaugeMeterAxisLabelAndHelpConverter.ConvertBackis not implemented so it returns null",
						TraceEventType.Information));

			return null;
		}
	}
}
