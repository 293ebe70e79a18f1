/*
 * Maps each RunData to one row of the RunData table through FluentNHibernate, with Id as the key
 * and each other listed property in a column named after it by default.
 */
using BelteTix.NIR.Core.Entities;
using FluentNHibernate.Mapping;

namespace BelteTix.NIR.Core.Mappings
{
    /// <summary>
    /// The histogram is stored in the run's own row: Floor and Ceiling go to HistogramMin and
    /// HistogramMax, beside the bin counts or raw values as text.
    /// </summary>
    public sealed class RunDataMap : ClassMap<RunData>
    {
        public RunDataMap()
        {
            // The table name is given explicitly, so renaming the RunData class leaves the stored
            // table unchanged.
            Table("RunData");

            Id(x => x.Id);
            Map(x => x.SequenceId);
            Map(x => x.ControllerName);
            Map(x => x.ProductName);
            Map(x => x.DateStart);
            Map(x => x.DateEnd);
            Map(x => x.HighHighSp);
            Map(x => x.HighSp);
            Map(x => x.LowSp);
            Map(x => x.LowLowSp);
            Map(x => x.LopLowSp);
            Map(x => x.LopHighSp);
            Map(x => x.HighHighCount);
            Map(x => x.HighCount);
            Map(x => x.LowCount);
            Map(x => x.LowLowCount);
            Map(x => x.LopCount);
            Map(x => x.HistogramDeltaTime);
            // The Histogram has no table or key of its own; NHibernate loads a null Histogram when
            // all four of its columns are null.
            Component(x => x.Histogram, h =>
            {
                h.Map(x => x.Floor).Column("HistogramMin");
                h.Map(x => x.Ceiling).Column("HistogramMax");
                h.Map(x => x.HistogramBins);
                h.Map(x => x.HistogramValueStr);
            });
            Map(x => x.UnitOfMeasure);
            Map(x => x.Note1);
            Map(x => x.Note2);
            Map(x => x.Optional1Label);
            Map(x => x.Optional2Label);
            Map(x => x.Optional3Label);
        }
    }
}
