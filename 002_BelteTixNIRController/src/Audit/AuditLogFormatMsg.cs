/*
 * For each difference in a CompareNetObjects result, writes one info-level NLog entry tagged with
 * the method config's classification. Info, Inspection and Message entries name the property with
 * its old and new values. Audit entries also put the second object's parent before the property
 * name. Any other classification writes nothing for that difference.
 */
using System;
using BelteTix.NIR.Core.Logs;
using KellermanSoftware.CompareNetObjects;
using NLog;

namespace BelteTix.NIR.Controller.Audit
{
    public static class AuditLogFormatMsg
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static void LogDifferences(IAuditLogMethodConfig logMethodConfig, ComparisonResult diffResult, Object[] invocationArgs)
        {
            // A negative ArrayIndex skips this lookup. Otherwise the argument at that position
            // must exist and convert to Int32, or the call throws before any difference is logged.
            if (logMethodConfig.ArrayIndex >= 0)
            {
                var index = Convert.ToInt32(invocationArgs[logMethodConfig.ArrayIndex]);
            } 

            foreach (var item in diffResult.Differences)
            {
                switch (logMethodConfig.LogClassification)
                {
                    case LogClassification.Info:
                    case LogClassification.Inspection:
                        Log.LogInfoWithClassification(logMethodConfig.LogClassification, "'" + item.PropertyName + "' changed from '" + item.Object1Value + "' to '" + item.Object2Value + "'.");
                        break;
                    case LogClassification.Message:
                        Log.LogInfoWithClassification(logMethodConfig.LogClassification, "'" + item.PropertyName + "' changed from '" + item.Object1Value + "' to '" + item.Object2Value + "'.");
                        break;
                    case LogClassification.Audit:
                        // Example: a parent shown as "P" and property "Rate" going from 1 to 2
                        // gives 'P-Rate' changed from '1' to '2'.
                        Log.LogInfoWithClassification(logMethodConfig.LogClassification, string.Format("'{0}-{1}' changed from '{2}' to '{3}'.", item.ParentObject2, item.PropertyName, item.Object1Value, item.Object2Value));
                        break;
                }
            }
        }
    }
}
