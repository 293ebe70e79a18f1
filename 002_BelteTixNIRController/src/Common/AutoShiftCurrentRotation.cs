namespace BelteTix.NIR.Controller.Common
{
    /// <summary>
    /// Contains Data for current Auto-Shift-Table rotation.
    /// </summary>
    public class AutoShiftCurrentRotation
    {
        /// <summary>
        /// Both fields are each marked Legacy in the AutoShiftCurrentRotation property docs.
        /// </summary>
        public virtual byte Week { get; set; }
        public virtual byte Rotation { get; set; }
    }
}
