/*
 * Holds one x/y pair of doubles. Both values are set by the constructor and can be changed
 * afterwards.
 */
namespace BelteTix.WpfUserControls.Models
{
    public class MeasureModel
    {
        public MeasureModel(double xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }
        public double XValue { get; set; }
        public double YValue { get; set; }
    }
}
