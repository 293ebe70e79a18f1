/*
 * Fills the shared 100-bin histogram chart with incoming tally counts and relabels it whenever a
 * new product runs. On a full reset InitializeModel keeps a deep copy of the product, and
 * otherwise it only tracks the live product. UpdateSensorChart compares the two scaled ranges.
 * When they differ, it rebins the counts from the copy's range onto the live range before writing
 * them into the chart values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Helpers;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
using LiveCharts.Wpf;
using Prism.Events;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// Manages product sensor chart.
    /// </summary>
    public class OptimizeProductHistogramViewModel : OptimizeProductHistogramViewModelBase
    {
        public OptimizeProductHistogramViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        { }

        protected override void UpdateSensorChart(TallyData tallyData)
        {
            if (ColSeriesSensor == null)
            {
                return;
            }

            if (ColSeriesSensor.Dispatcher == null)
            {
                return;
            }

            //// Update the chart on its own thread
            if (!ColSeriesSensor.Dispatcher.CheckAccess())
            {
                // Tallies can arrive off the UI thread, so the same call is run again
                // synchronously on the chart's dispatcher.
                ColSeriesSensor.Dispatcher.Invoke(() => UpdateSensorChart(tallyData));
                return;
            }

            //// First check min and max values - if different, we need to rebin the histogram
            //// Tallies that arrive before a product and its original copy are shown as they come.
            var calIsModified = OrigProduct != null && ProductData != null &&
                                (Math.Abs(OrigProduct.MinScaledValue - ProductData.MinScaledValue) > 0.01 ||
                                 Math.Abs(OrigProduct.MaxScaledValue - ProductData.MaxScaledValue) > 0.01);

            var histogram = calIsModified ? AdjustForScaling(tallyData.Histogram) : tallyData.Histogram;

            // Writes only as many bins as both sides have; extra chart slots keep their last
            // values and extra histogram bins are ignored.
            var minIndex = Math.Min(ChartValues.Count, histogram.Length);

            for (var i = 0; i < minIndex; i++)
            {
                ChartValues[i].Value = histogram[i];
            }
        }

        private double[] AdjustForScaling(double[] sourceHistogram)
        {
            // The output always has 100 bins to match the chart, whatever the source length.
            var destHist = new double[100];
            // Source bin i is taken to sit at the original minimum plus i steps of one hundredth
            // of the original range.
            var origStep = (OrigProduct.MaxScaledValue - OrigProduct.MinScaledValue) / 100d;
            var outStep = (ProductData.MaxScaledValue - ProductData.MinScaledValue) / 100d;
            for (var i = 0; i < sourceHistogram.Length; i++)
            {
                if (sourceHistogram[i] == 0d)
                {
                    continue;
                }

                //// Solve by converting scaled value back to its raw value
                var origEngsVal = OrigProduct.MinScaledValue + i * origStep;
                // Counts whose value falls outside the live range are dropped.
                if (origEngsVal < ProductData.MinScaledValue || origEngsVal > ProductData.MaxScaledValue)
                {
                    continue;
                }

                // E.g. 5.0 with new min 2 and step 0.3 gives 10 bins. Source bins that land on the
                // same target add up.
                var newBin = (int)Math.Round((origEngsVal - ProductData.MinScaledValue) / outStep, MidpointRounding.AwayFromZero);
                // A value equal to the new maximum maps to bin 100, one past the last slot, so
                // this check drops it as well.
                if (newBin >= 0 && newBin <= destHist.Length - 1)
                {
                    destHist[newBin] += sourceHistogram[i];
                }
            }

            return destHist;
        }

        protected override void InitializeModel(ProductChangedPayload payload)
        {
            if (payload.ResetAllFields)
            {
                // The copy is taken only on a full reset, so later payloads without that flag are
                // compared against the range in force at the last reset.
                OrigProduct = payload.Product.DeepClone();
            }

            ProductData = payload.Product;
            if (ProductData == null)
            {
                return;
            }

            ColSeriesSensor.Title = "Counts";
            ProductName = ProductData.ProductLabel;
            // Counts are shown as whole numbers with group separators.
            YaxisFormatter = x => x.ToString("N0");
            XaxisLabel = ProductData.UnitOfMeasureLabel;
            YaxisLabel = "Count";

            HighHighVisibility = ProductData.EnableHighHighAlarm ? Visibility.Visible : Visibility.Collapsed;
            HighVisibility = ProductData.EnableHighAlarm ? Visibility.Visible : Visibility.Collapsed;
            LowVisibility = ProductData.EnableLowAlarm ? Visibility.Visible : Visibility.Collapsed;
            LowLowVisibility = ProductData.EnableLowLowAlarm ? Visibility.Visible : Visibility.Collapsed;

            //// Set x-axis label
            var engRange = ProductData.MaxScaledValue - ProductData.MinScaledValue;
            // Label i is the bin's lower edge; e.g. a range of 0 to 50 gives a step of 0.5 and
            // labels 0.00, 0.50 up to 49.50.
            var engStep = engRange / 100d;
            var labels = new List<string>();
            for (var i = 0; i < 100; i++)
            {
                var binVal = ProductData.MinScaledValue + (i * engStep);
                labels.Add(binVal.ToString("N2"));
            }

            XaxisLabels = labels.ToArray();

            // Setpoints become fractional bin positions on the same axis, e.g. a high setpoint of
            // 40 on 0 to 50 lands at bin 80. A range of 1 or less gives a step of at most 0.01 and
            // sets every marker to NaN.
            HighHighSetpointBin = engStep > 0.01 ? (ProductData.HighHighSetpoint - ProductData.MinScaledValue) / engStep : double.NaN;
            HighSetpointBin = engStep > 0.01 ? (ProductData.HighSetpoint - ProductData.MinScaledValue) / engStep : double.NaN;
            LowSetpointBin = engStep > 0.01 ? (ProductData.LowSetpoint - ProductData.MinScaledValue) / engStep : double.NaN;
            LowLowSetpointBin = engStep > 0.01 ? (ProductData.LowLowSetpoint - ProductData.MinScaledValue) / engStep : double.NaN;
        }
    }
}
