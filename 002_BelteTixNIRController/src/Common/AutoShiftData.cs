/*
 * Holds an automatic shift schedule as plain settable data. It has ten shift labels with a byte
 * index that selects the current one, plus a count and a weeks-per-rotation value. For every
 * combination of rotation 1–2, shift 1–3 and day 1–7 it stores an enable flag, a start hour, a
 * start minute and a start number, which makes 42 properties in each of those four families. The
 * only logic is in the constructor, which fills the label slots, and in CurrentShift, which reads
 * the selected label and guards against an index past the end of the array; no other value is
 * range-checked or cross-checked here.
 */
using System;
using BelteTix.NIR.Core;

namespace BelteTix.NIR.Controller.Common {
    /// <summary>
    /// Marked serializable so formatter-based serialization picks up the label array and every
    /// auto-property backing field together.
    /// </summary>
    [Serializable]
	public class AutoShiftData {
        // Automatic Shift Sequence
        private const string InvalidSelection = "Unknown";

        /// <summary>
        /// Runs before any property is read, so ShiftLabels is never null on a freshly built
        /// instance and CurrentShift can index it without a null check.
        /// </summary>
        public AutoShiftData() {
            // The length of 10 set here is the bound CurrentShift checks against, so indexes 0–9
            // select a label and 10–255 report the invalid marker.
            ShiftLabels = new string[10];
			for (int i = 0; i < ShiftLabels.Length; i++) {
                // Each slot starts as empty text rather than null, so reading an unassigned label
                // through CurrentShift gives "" instead of null.
                ShiftLabels[i] = string.Empty;
            }
        }
        
        /// <summary>
        /// A byte with no validation on set, so any value 0–255 is accepted; whether it points at a
        /// real label is decided only when CurrentShift is read.
        /// </summary>
        public virtual byte CurrentIndex { get; set; }

        /// <summary>
        /// Stored independently; nothing in this class compares it with CurrentIndex or with the
        /// ten label slots.
        /// </summary>
        public virtual byte Count { get; set; }

        /// <summary>
        /// Computed on every read from CurrentIndex and ShiftLabels, so it changes as soon as
        /// either changes. Example: index 3 returns ShiftLabels[3], and index 12 returns "Unknown".
        /// </summary>
        public virtual string CurrentShift {
            get {
                // A byte can't be negative, so only the upper bound needs checking; with the
                // default ten slots, index 10 is the first that fails this test.
                if (ShiftLabels.Length <= CurrentIndex) {
                    return InvalidSelection;
                }

                // Returns whatever the slot holds; callers can overwrite array elements, so this
                // can be null if someone stored null there.
                return ShiftLabels[CurrentIndex];
			}
        }

        /// <summary>
        /// The private setter keeps the array reference fixed after construction, but the returned
        /// array is the live instance, so writes to its elements change CurrentShift directly.
        /// </summary>
        public virtual string[] ShiftLabels { get; private set; }

        /// <summary>
        /// No range is enforced; any byte value is stored as given.
        /// </summary>
        public virtual byte WeeksPerRotation { get; set; }

        /// <summary>
        /// Enable flags follow the pattern Rotation{1–2}Shift{1–3}Day{1–7}Enabled. The matching
        /// StartHour, StartMinute and StartNumber properties below use the same suffix, so the four
        /// values for one rotation, shift and day are tied together only by that shared naming.
        /// </summary>
        public virtual bool Rotation1Shift1Day1Enabled { get; set; }

        public virtual bool Rotation1Shift1Day2Enabled { get; set; }

        public virtual bool Rotation1Shift1Day3Enabled { get; set; }

        public virtual bool Rotation1Shift1Day4Enabled { get; set; }

        public virtual bool Rotation1Shift1Day5Enabled { get; set; }

        public virtual bool Rotation1Shift1Day6Enabled { get; set; }

        public virtual bool Rotation1Shift1Day7Enabled { get; set; }

        /// <summary>
        /// Rotation 1, shift 2 flags for days 1–7.
        /// </summary>
        public virtual bool Rotation1Shift2Day1Enabled { get; set; }

        public virtual bool Rotation1Shift2Day2Enabled { get; set; }

        public virtual bool Rotation1Shift2Day3Enabled { get; set; }

        public virtual bool Rotation1Shift2Day4Enabled { get; set; }

        public virtual bool Rotation1Shift2Day5Enabled { get; set; }

        public virtual bool Rotation1Shift2Day6Enabled { get; set; }

        public virtual bool Rotation1Shift2Day7Enabled { get; set; }

        /// <summary>
        /// Rotation 1, shift 3 flags for days 1–7.
        /// </summary>
        public virtual bool Rotation1Shift3Day1Enabled { get; set; }

        public virtual bool Rotation1Shift3Day2Enabled { get; set; }

        public virtual bool Rotation1Shift3Day3Enabled { get; set; }

        public virtual bool Rotation1Shift3Day4Enabled { get; set; }

        public virtual bool Rotation1Shift3Day5Enabled { get; set; }

        public virtual bool Rotation1Shift3Day6Enabled { get; set; }

        public virtual bool Rotation1Shift3Day7Enabled { get; set; }

        /// <summary>
        /// Rotation 2 repeats the same three-shift, seven-day layout as rotation 1.
        /// </summary>
        public virtual bool Rotation2Shift1Day1Enabled { get; set; }

        public virtual bool Rotation2Shift1Day2Enabled { get; set; }

        public virtual bool Rotation2Shift1Day3Enabled { get; set; }

        public virtual bool Rotation2Shift1Day4Enabled { get; set; }

        public virtual bool Rotation2Shift1Day5Enabled { get; set; }

        public virtual bool Rotation2Shift1Day6Enabled { get; set; }

        public virtual bool Rotation2Shift1Day7Enabled { get; set; }

        public virtual bool Rotation2Shift2Day1Enabled { get; set; }

        public virtual bool Rotation2Shift2Day2Enabled { get; set; }

        public virtual bool Rotation2Shift2Day3Enabled { get; set; }

        public virtual bool Rotation2Shift2Day4Enabled { get; set; }

        public virtual bool Rotation2Shift2Day5Enabled { get; set; }

        public virtual bool Rotation2Shift2Day6Enabled { get; set; }

        public virtual bool Rotation2Shift2Day7Enabled { get; set; }

        public virtual bool Rotation2Shift3Day1Enabled { get; set; }

        public virtual bool Rotation2Shift3Day2Enabled { get; set; }

        public virtual bool Rotation2Shift3Day3Enabled { get; set; }

        public virtual bool Rotation2Shift3Day4Enabled { get; set; }

        public virtual bool Rotation2Shift3Day5Enabled { get; set; }

        public virtual bool Rotation2Shift3Day6Enabled { get; set; }

        public virtual bool Rotation2Shift3Day7Enabled { get; set; }

        /// <summary>
        /// Start hours use the same rotation/shift/day naming as the flags. Each is a plain byte
        /// with no check, so values above 23 are stored as is.
        /// </summary>
        public virtual byte Rotation1Shift1Day1StartHour { get; set; }

        public virtual byte Rotation1Shift1Day2StartHour { get; set; }

        public virtual byte Rotation1Shift1Day3StartHour { get; set; }

        public virtual byte Rotation1Shift1Day4StartHour { get; set; }

        public virtual byte Rotation1Shift1Day5StartHour { get; set; }

        public virtual byte Rotation1Shift1Day6StartHour { get; set; }

        public virtual byte Rotation1Shift1Day7StartHour { get; set; }

        public virtual byte Rotation1Shift2Day1StartHour { get; set; }

        public virtual byte Rotation1Shift2Day2StartHour { get; set; }

        public virtual byte Rotation1Shift2Day3StartHour { get; set; }

        public virtual byte Rotation1Shift2Day4StartHour { get; set; }

        public virtual byte Rotation1Shift2Day5StartHour { get; set; }

        public virtual byte Rotation1Shift2Day6StartHour { get; set; }

        public virtual byte Rotation1Shift2Day7StartHour { get; set; }

        public virtual byte Rotation1Shift3Day1StartHour { get; set; }

        public virtual byte Rotation1Shift3Day2StartHour { get; set; }

        public virtual byte Rotation1Shift3Day3StartHour { get; set; }

        public virtual byte Rotation1Shift3Day4StartHour { get; set; }

        public virtual byte Rotation1Shift3Day5StartHour { get; set; }

        public virtual byte Rotation1Shift3Day6StartHour { get; set; }

        public virtual byte Rotation1Shift3Day7StartHour { get; set; }

        /// <summary>
        /// Rotation 2 start hours, shifts 1–3.
        /// </summary>
        public virtual byte Rotation2Shift1Day1StartHour { get; set; }

        public virtual byte Rotation2Shift1Day2StartHour { get; set; }

        public virtual byte Rotation2Shift1Day3StartHour { get; set; }

        public virtual byte Rotation2Shift1Day4StartHour { get; set; }

        public virtual byte Rotation2Shift1Day5StartHour { get; set; }

        public virtual byte Rotation2Shift1Day6StartHour { get; set; }

        public virtual byte Rotation2Shift1Day7StartHour { get; set; }

        public virtual byte Rotation2Shift2Day1StartHour { get; set; }

        public virtual byte Rotation2Shift2Day2StartHour { get; set; }

        public virtual byte Rotation2Shift2Day3StartHour { get; set; }

        public virtual byte Rotation2Shift2Day4StartHour { get; set; }

        public virtual byte Rotation2Shift2Day5StartHour { get; set; }

        public virtual byte Rotation2Shift2Day6StartHour { get; set; }

        public virtual byte Rotation2Shift2Day7StartHour { get; set; }

        public virtual byte Rotation2Shift3Day1StartHour { get; set; }

        public virtual byte Rotation2Shift3Day2StartHour { get; set; }

        public virtual byte Rotation2Shift3Day3StartHour { get; set; }

        public virtual byte Rotation2Shift3Day4StartHour { get; set; }

        public virtual byte Rotation2Shift3Day5StartHour { get; set; }

        public virtual byte Rotation2Shift3Day6StartHour { get; set; }

        public virtual byte Rotation2Shift3Day7StartHour { get; set; }

        /// <summary>
        /// Start minutes follow the same layout. Nothing here limits them to 0–59, and nothing
        /// combines them with the hour.
        /// </summary>
        public virtual byte Rotation1Shift1Day1StartMinute { get; set; }

        public virtual byte Rotation1Shift1Day2StartMinute { get; set; }

        public virtual byte Rotation1Shift1Day3StartMinute { get; set; }

        public virtual byte Rotation1Shift1Day4StartMinute { get; set; }

        public virtual byte Rotation1Shift1Day5StartMinute { get; set; }

        public virtual byte Rotation1Shift1Day6StartMinute { get; set; }

        public virtual byte Rotation1Shift1Day7StartMinute { get; set; }

        public virtual byte Rotation1Shift2Day1StartMinute { get; set; }

        public virtual byte Rotation1Shift2Day2StartMinute { get; set; }

        public virtual byte Rotation1Shift2Day3StartMinute { get; set; }

        public virtual byte Rotation1Shift2Day4StartMinute { get; set; }

        public virtual byte Rotation1Shift2Day5StartMinute { get; set; }

        public virtual byte Rotation1Shift2Day6StartMinute { get; set; }

        public virtual byte Rotation1Shift2Day7StartMinute { get; set; }

        public virtual byte Rotation1Shift3Day1StartMinute { get; set; }

        public virtual byte Rotation1Shift3Day2StartMinute { get; set; }

        public virtual byte Rotation1Shift3Day3StartMinute { get; set; }

        public virtual byte Rotation1Shift3Day4StartMinute { get; set; }

        public virtual byte Rotation1Shift3Day5StartMinute { get; set; }

        public virtual byte Rotation1Shift3Day6StartMinute { get; set; }

        public virtual byte Rotation1Shift3Day7StartMinute { get; set; }

        /// <summary>
        /// Rotation 2 start minutes, shifts 1–3.
        /// </summary>
        public virtual byte Rotation2Shift1Day1StartMinute { get; set; }

        public virtual byte Rotation2Shift1Day2StartMinute { get; set; }

        public virtual byte Rotation2Shift1Day3StartMinute { get; set; }

        public virtual byte Rotation2Shift1Day4StartMinute { get; set; }

        public virtual byte Rotation2Shift1Day5StartMinute { get; set; }

        public virtual byte Rotation2Shift1Day6StartMinute { get; set; }

        public virtual byte Rotation2Shift1Day7StartMinute { get; set; }

        public virtual byte Rotation2Shift2Day1StartMinute { get; set; }

        public virtual byte Rotation2Shift2Day2StartMinute { get; set; }

        public virtual byte Rotation2Shift2Day3StartMinute { get; set; }

        public virtual byte Rotation2Shift2Day4StartMinute { get; set; }

        public virtual byte Rotation2Shift2Day5StartMinute { get; set; }

        public virtual byte Rotation2Shift2Day6StartMinute { get; set; }

        public virtual byte Rotation2Shift2Day7StartMinute { get; set; }

        public virtual byte Rotation2Shift3Day1StartMinute { get; set; }

        public virtual byte Rotation2Shift3Day2StartMinute { get; set; }

        public virtual byte Rotation2Shift3Day3StartMinute { get; set; }

        public virtual byte Rotation2Shift3Day4StartMinute { get; set; }

        public virtual byte Rotation2Shift3Day5StartMinute { get; set; }

        public virtual byte Rotation2Shift3Day6StartMinute { get; set; }

        public virtual byte Rotation2Shift3Day7StartMinute { get; set; }

        /// <summary>
        /// Start numbers complete the fourth parallel family of 42 bytes. This class stores them
        /// only and attaches no meaning or range to them.
        /// </summary>
        public virtual byte Rotation1Shift1Day1StartNumber { get; set; }

        public virtual byte Rotation1Shift1Day2StartNumber { get; set; }

        public virtual byte Rotation1Shift1Day3StartNumber { get; set; }

        public virtual byte Rotation1Shift1Day4StartNumber { get; set; }

        public virtual byte Rotation1Shift1Day5StartNumber { get; set; }

        public virtual byte Rotation1Shift1Day6StartNumber { get; set; }

        public virtual byte Rotation1Shift1Day7StartNumber { get; set; }

        public virtual byte Rotation1Shift2Day1StartNumber { get; set; }

        public virtual byte Rotation1Shift2Day2StartNumber { get; set; }

        public virtual byte Rotation1Shift2Day3StartNumber { get; set; }

        public virtual byte Rotation1Shift2Day4StartNumber { get; set; }

        public virtual byte Rotation1Shift2Day5StartNumber { get; set; }

        public virtual byte Rotation1Shift2Day6StartNumber { get; set; }

        public virtual byte Rotation1Shift2Day7StartNumber { get; set; }

        public virtual byte Rotation1Shift3Day1StartNumber { get; set; }

        public virtual byte Rotation1Shift3Day2StartNumber { get; set; }

        public virtual byte Rotation1Shift3Day3StartNumber { get; set; }

        public virtual byte Rotation1Shift3Day4StartNumber { get; set; }

        public virtual byte Rotation1Shift3Day5StartNumber { get; set; }

        public virtual byte Rotation1Shift3Day6StartNumber { get; set; }

        public virtual byte Rotation1Shift3Day7StartNumber { get; set; }

        /// <summary>
        /// Rotation 2 start numbers, shifts 1–3.
        /// </summary>
        public virtual byte Rotation2Shift1Day1StartNumber { get; set; }

        public virtual byte Rotation2Shift1Day2StartNumber { get; set; }

        public virtual byte Rotation2Shift1Day3StartNumber { get; set; }

        public virtual byte Rotation2Shift1Day4StartNumber { get; set; }

        public virtual byte Rotation2Shift1Day5StartNumber { get; set; }

        public virtual byte Rotation2Shift1Day6StartNumber { get; set; }

        public virtual byte Rotation2Shift1Day7StartNumber { get; set; }

        public virtual byte Rotation2Shift2Day1StartNumber { get; set; }

        public virtual byte Rotation2Shift2Day2StartNumber { get; set; }

        public virtual byte Rotation2Shift2Day3StartNumber { get; set; }

        public virtual byte Rotation2Shift2Day4StartNumber { get; set; }

        public virtual byte Rotation2Shift2Day5StartNumber { get; set; }

        public virtual byte Rotation2Shift2Day6StartNumber { get; set; }

        public virtual byte Rotation2Shift2Day7StartNumber { get; set; }

        public virtual byte Rotation2Shift3Day1StartNumber { get; set; }

        public virtual byte Rotation2Shift3Day2StartNumber { get; set; }

        public virtual byte Rotation2Shift3Day3StartNumber { get; set; }

        public virtual byte Rotation2Shift3Day4StartNumber { get; set; }

        public virtual byte Rotation2Shift3Day5StartNumber { get; set; }

        public virtual byte Rotation2Shift3Day6StartNumber { get; set; }

        /// <summary>
        /// Last of the 168 per-day values; adding a day, shift or rotation means adding a property
        /// to each of the four families by hand.
        /// </summary>
        public virtual byte Rotation2Shift3Day7StartNumber { get; set; }
    }
}
