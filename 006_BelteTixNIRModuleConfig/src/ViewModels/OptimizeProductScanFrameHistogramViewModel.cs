/*
 * Keeps a histogram chart for the running product in step with live tally data. InitializeModel
 * handles each product-change payload. It sets the axis titles, the visibility of each alarm line,
 * the x-axis labels taken from the product's scaled range, and the fractional bin position of each
 * setpoint. UpdateSensorChart copies each tally's histogram into the chart values on the series'
 * UI thread, and re-invokes itself there when called from another thread. If no x-axis labels
 * exist yet, CreateXaxisLabels builds them from the tally's own range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LiveCharts.Wpf;
using Prism.Commands;
using Prism.Events;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.PubSubEvents;
// ReSharper disable EmptyNamespace

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    /// <summary>
    /// Class provides a view model for the optimize product scan frame histogram sensor data
    /// </summary>
    /// <remarks>
    /// Provides a class with view for histogram tally data
    /// and model functions for a product
    /// </remarks>
    /// <seealso href="OptimizeProductScanFrameHistogramView.xaml.cs"/>
    /// <seealso href="../../../BelteTix.NIR.UnitTests.ModuleConfigTest/ViewModels/OptimizeProductScanFrameHistogramViewModelTests.cs"/>
    /// <seealso href="OptimizeProductHistogramViewModelBase.cs" />
    /// <seealso href="OptimizeProductPCAScatterPlotViewModel.cs"/>
    /// <seealso href="OptimizeProductPCALoadingPlotViewModel.cs"/>
    public class OptimizeProductScanFrameHistogramViewModel : OptimizeProductHistogramViewModelBase
    {        
        /// <summary>
        /// Both label builders emit exactly this many labels, and the setpoint bin positions are
        /// measured in these units.
        /// </summary>
        private const int BinCount = 100;

        #region constructor and initializors
        /// <summary>
        /// Initializes a new instance of the <see cref="OptimizeProductScanFrameHistogramViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        public OptimizeProductScanFrameHistogramViewModel(IEventAggregator eventAggregator) :base(eventAggregator)
        {
        }

        /// <summary>
        /// Initializes the model.
        /// </summary>
        /// <param name="payload">The payload.</param>
        protected override void InitializeModel(ProductChangedPayload payload)
        {
            // OrigProduct is replaced only when the payload resets all fields; otherwise the
            // earlier value is kept.
            if (payload.ResetAllFields)
                OrigProduct = Core.Helpers.Copy.DeepClone(payload.Product);
            // Set the Model values
            ProductData = payload.Product;
            // Do not enable fields if ProductData is null
            if (ProductData == null) return;
            XaxisLabel = "Position (mm)";
            YaxisLabel = ProductData.UnitOfMeasureLabel;
            ColSeriesSensor.Title = "Counts";
            ProductName = ProductData.ProductLabel;
            YaxisFormatter = x => x.ToString("N3");
            HighHighVisibility = ProductData.EnableHighHighAlarm ? Visibility.Visible : Visibility.Collapsed;
            HighVisibility = ProductData.EnableHighAlarm ? Visibility.Visible : Visibility.Collapsed;
            LowVisibility = ProductData.EnableLowAlarm ? Visibility.Visible : Visibility.Collapsed;
            LowLowVisibility = ProductData.EnableLowLowAlarm ? Visibility.Visible : Visibility.Collapsed;
            // Bin width in scaled units; for example, min 0 and max 50 give 0.5, so the labels run
            // "0.00", "0.50" … "49.50", each marking the start of a bin rather than the maximum.
            double deltaX = (ProductData.MaxScaledValue - ProductData.MinScaledValue) / BinCount;
            List<string> myXlabels = new List<string>();
            for (int i = 0; i < BinCount; i++)
            { 
                double newX = ProductData.MinScaledValue + i * deltaX; 
                myXlabels.Add(newX.ToString("N2")); 
            }
            XaxisLabels = myXlabels.ToArray();

            // Converts a setpoint to a fractional bin index, for example setpoint 30 with min 0
            // and width 0.5 gives 60; a bin width of .01 or less, such as a range of 1 or less or
            // a reversed range, yields NaN.
            HighHighSetpointBin = deltaX > .01 ? (ProductData.HighHighSetpoint - ProductData.MinScaledValue) / deltaX : double.NaN;
            HighSetpointBin = deltaX > .01 ? (ProductData.HighSetpoint - ProductData.MinScaledValue) / deltaX : double.NaN;
            LowSetpointBin = deltaX > .01 ? (ProductData.LowSetpoint - ProductData.MinScaledValue) / deltaX : double.NaN;
            LowLowSetpointBin = deltaX > .01 ? (ProductData.LowLowSetpoint - ProductData.MinScaledValue) / deltaX : double.NaN;

        }
        #endregion


        #region Update Live Data
        /// <summary>
        /// Updates the sensor chart.
        /// </summary>
        /// <param name="tallyData">The tally data.</param>
        protected override void UpdateSensorChart(TallyData tallyData)
        {

            if(ColSeriesSensor == null) return;
            if(ColSeriesSensor.Dispatcher == null) return;
            // When the caller is off the dispatcher's thread, Invoke runs this same method
            // synchronously on that thread.
            if (ColSeriesSensor.Dispatcher.CheckAccess())
            {
                if (XaxisLabels == null)
                    CreateXaxisLabels(tallyData);
                // Taking the shorter length lets a histogram of any size be used; extra counts are
                // dropped, and values it doesn't reach keep their old contents.
                int size = Math.Min(ChartValues.Count, tallyData.Histogram.Length);
                for (int i = 0; i < size; i++)
                    ChartValues[i].Value = tallyData.Histogram[i] / 1000.0;
            }
            else
                ColSeriesSensor.Dispatcher.Invoke(() => UpdateSensorChart(tallyData));
        }

        /// <summary>
        /// Labels here are the tally's range multiplied by 1000 and shown as whole numbers.
        /// </summary>
        private void CreateXaxisLabels(TallyData tallyData)
        {
            // For example, min 0.2 and max 0.7 give a width of 5, so the labels read "200", "205"
            // … "695".
            double deltaX = (tallyData.MaxScaledValue - tallyData.MinScaledValue) / BinCount * 1000.0;
            List<string> myXlabels = new List<string>();
            for (int i = 0; i < BinCount; i++)
            {
                double newX = tallyData.MinScaledValue * 1000.0 + i * deltaX;
                myXlabels.Add(newX.ToString("N0"));
            }
            XaxisLabels = myXlabels.ToArray();
        }
        #endregion

    }
}
