/*
 * Copies a log message's time stamp, priority, category and message into a read-only row for the
 * application log.
 */
using System;
using BelteTix.NIR.Core.Logs;

namespace BelteTix.NIR.ModuleDiagnostics.Models
{
    /// <summary>
    /// One row of the application log.
    /// </summary>
    public class AppLogModel
    {
        /// <summary>
        /// A null logMsg throws NullReferenceException at the first read.
        /// </summary>
        public AppLogModel(LogMsg logMsg)
        {
            TimeStamp = logMsg.TimeStamp;
            Priority = logMsg.Priority;
            Category = logMsg.Category;
            Message = logMsg.Message;
        }

        public DateTime? TimeStamp { get; }
        public string Priority { get; }
        public string Category { get; }
        public string Message { get; }
    }
}
