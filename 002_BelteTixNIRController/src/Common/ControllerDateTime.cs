using System;

namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Keeps date parts in the form the device sends them: a two-digit year based at 2000 and byte
    /// fields. Each setter rebuilds the whole DateTime from the current parts.
    /// </summary>
    public class ControllerDateTime
    {
        public ControllerDateTime()
        {
            // MinValue is year 1, so Year reads back as (byte)(1 - 2000), which wraps to 209 until
            // it is set.
            DateTime = DateTime.MinValue;
        }
        
		/// <summary>
        /// DateTime.
        /// </summary>
        public virtual DateTime DateTime { get; private set; }
        
		/// <summary>
        /// Gets/sets the year portion of this date.
        /// 
        /// </summary>
        public virtual Byte Year
        {
            get
            {
                // A two-digit year offset from 2000. For example, 2024 gives 24. Years outside
                // 2000 to 2255 wrap when cast to a byte.
                return (Byte)(DateTime.Year - 2000);
            }
            set
            {
                // Each setter throws ArgumentOutOfRangeException if the combined parts form an
                // invalid date. For example, setting Month to 2 while Day is 31 fails, so the
                // order in which parts are set matters. Milliseconds are dropped on every set.
                DateTime = new DateTime(value + 2000, DateTime.Month, DateTime.Day, DateTime.Hour, DateTime.Minute, DateTime.Second);
            }
        }

        /// <summary>
        /// Gets/sets the month portion of this date.
        /// </summary>
        public virtual Byte Month
        {
            get
            {
                return (Byte)DateTime.Month;
            }
            set
            {
                DateTime = new DateTime(DateTime.Year, value, DateTime.Day, DateTime.Hour, DateTime.Minute, DateTime.Second);
            }
        }

        /// <summary>
        /// Gets/sets the day portion of this date.
        /// </summary>
        public virtual Byte Day
        {
            get
            {
                return (Byte)DateTime.Day;
            }
            set
            {
                // Setting Day to 31 while the month is shorter throws, so set Month before Day.
                DateTime = new DateTime(DateTime.Year, DateTime.Month, value, DateTime.Hour, DateTime.Minute, DateTime.Second);
            }
        }

        /// <summary>
        /// Gets/sets the hour portion of this date.
        /// </summary>
        public virtual Byte Hour
        {
            get
            {
                return (Byte)DateTime.Hour;
            }
            set
            {
                DateTime = new DateTime(DateTime.Year, DateTime.Month, DateTime.Day, value, DateTime.Minute, DateTime.Second);
            }
        }

        /// <summary>
        /// Gets/sets the minute portion of this date.
        /// </summary>
        public virtual Byte Minute
        {
            get
            {
                return (Byte)DateTime.Minute;
            }
            set
            {
                DateTime = new DateTime(DateTime.Year, DateTime.Month, DateTime.Day, DateTime.Hour, value, DateTime.Second);
            }
        }

        /// <summary>
        /// Gets/sets the second portion of this date.
        /// 
        /// </summary>
        public virtual Byte Second
        {
            get
            {
                return (Byte)DateTime.Second;
            }
            set
            {
                DateTime = new DateTime(DateTime.Year, DateTime.Month, DateTime.Day, DateTime.Hour, DateTime.Minute, value);
            }
        }
    }

}
