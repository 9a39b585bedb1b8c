/*
 * Builds the values where major tick labels appear on a linear gauge scale. When the data context
 * is an axis view model, it reads the range, interval count and log flag from the base scale;
 * otherwise it uses 0 to 100 with 10 intervals. It then produces evenly spaced values or
 * successive tenfold values, each passed through the helper's FormatValue.
 */
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Converters.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
	public class LinearTickMarkMajorLabel : LinearTickLabelMajor
	{
		private MeterChartTickMarkHelper helper = new MeterChartTickMarkHelper();

		/// <summary>
		///   Overrides GetValues
		/// </summary>
		protected override DoubleCollection GetValues()
		{
			DoubleCollection doubleCollection = new DoubleCollection();
			double intervalCount = 10.0;
			double minValue = 0.0;
			double maxValue = 100.0;
			bool isLog = false;
			try
			{
				if (base.DataContext is IAxisViewModel axisViewModel)
				{
					minValue = base.Minimum;
					maxValue = base.Maximum;
					// A tick count of zero falls back to 10, so the step below is never divided by
					// zero.
					intervalCount = axisViewModel.TickMarks == 0 ? 10.0 : axisViewModel.TickMarks;
					isLog = base.IsLogarithmic;
				}

				// An all-zero range is widened to 0 to 100 so that labels still appear.
				if (minValue == 0 && maxValue == 0)
				{
					maxValue = 100.0;
				}

				//Put linear or Log ticks base on Logarithmic value
				if (!isLog)
				{
					// An equal or reversed range adds nothing and returns an empty collection.
					if (maxValue > minValue)
					{
						minValue = helper.FormatValue(minValue);
						maxValue = helper.FormatValue(maxValue);
						// For example, 0 to 100 with 10 intervals gives a step of 10 and intervalCount+1
						// labels: 0, 10, …, 100.
						double step = (maxValue - minValue) / intervalCount;
						doubleCollection.Add(helper.FormatValue(minValue));

						for (int i = 1; (double)i <= intervalCount; i++)
						{
							doubleCollection.Add(helper.FormatValue(minValue + step * (double)i));
						}
					}
				}
				else
				{
					double logFactor = 10.0;
					// A zero or negative minimum becomes 1, since repeated multiplication from it would
					// never grow.
					double labelValue = helper.FormatValue(minValue <= 0 ? 1.0 : minValue);
					doubleCollection.Add(labelValue);
					maxValue = helper.FormatValue(maxValue);
					// The loop stops once the value passes the formatted maximum, so 1 to 1000
					// reaches 1000 and stops at 10000.
					for (; labelValue <= maxValue; labelValue *= logFactor)
					{
						doubleCollection.Add(helper.FormatValue(labelValue));
					}
				}
			}
			catch (Exception)
			{
			}
			// If any step throws, the values added before the failure are returned.
			return doubleCollection;
		}
	}
}
