using NLog;

namespace BelteTix.NIR.Controller.Helper
{
    /// <summary> Class configuration abstraction.</summary>
    public abstract class ClassConfigurationAbstract
    {
        /// <summary> Default constructor.</summary>
        protected ClassConfigurationAbstract()
        {
        }

        /// <summary>
        /// Class wide log object
        /// </summary>
        protected static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
