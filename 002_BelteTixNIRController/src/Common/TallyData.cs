/*
 * Adds a 100-entry Double histogram, zeros at first, to the live data.
 */
using System;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
    public class TallyData : BaseLiveData
    {
        public virtual Double[] Histogram { get; set; } = new Double[100];
    }
}
