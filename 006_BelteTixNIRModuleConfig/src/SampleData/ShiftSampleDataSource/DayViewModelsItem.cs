using System;

namespace BelteTix.NIR.ModuleConfig.SampleData.ShiftSampleDataSource
{
    /// <summary>
    /// One design-time shift day: the values a shift day row shows.
    /// </summary>
    public class DayViewModelsItem
    {
        public bool Enabled { get; set; }

        public DateTime? TimeStart { get; set; }
    }
}
