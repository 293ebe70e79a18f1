/*
 * Wraps a histogram and its scaled value range in a HistogramEntity, so that the histogram refresh
 * event carries the bin data together with its floor and ceiling.
 */
using BelteTix.NIR.Core.Entities;

namespace BelteTix.WpfUserControls.Models
{
    public class HistogramArgs
    {
        public HistogramArgs(double minScaledValue, double maxScaledValue, double[] histogram)
        {
            HistogramEntity = new HistogramEntity(histogram)
            {
                Floor = minScaledValue,
                Ceiling = maxScaledValue
            };
        }

        /// <summary>
        /// Same as the double overload, but takes integer bin counts.
        /// </summary>
        public HistogramArgs(double minScaledValue, double maxScaledValue, int[] histogram)
        {
            HistogramEntity = new HistogramEntity(histogram)
            {
                Floor = minScaledValue,
                Ceiling = maxScaledValue
            };
        }

        public HistogramEntity HistogramEntity { get; set; } 
    }
}
