/*
 * Serializable, freely settable details of a run: its start date, three optional labels each with
 * a title, and two notes, with no checks or defaults applied.
 */
using System;

namespace BelteTix.NIR.Controller.Common {
    [Serializable]
	public class CurrentRunInfo {
        public virtual DateTime StartDate { get; set; }

        public virtual string OptLabel1Title { get; set; }

        public virtual string OptLabel2Title { get; set; }

        public virtual string OptLabel3Title { get; set; }

        public virtual string OptLabel1 { get; set; }

        public virtual string OptLabel2 { get; set; }

        public virtual string OptLabel3 { get; set; }

        public virtual string Note1 { get; set; }

        public virtual string Note2 { get; set; }
    }
}
