/*
 * Base for controller contexts that send commands through an IRabbitClient and turn the replies
 * into objects. A derived class supplies the command locator. Reads call GetByteStreamData and
 * then ComposeObject on the same command. Writes go through ExecuteCommand, which checks the first
 * reply byte. The firmware version is read once and then cached.
 */
using System;

namespace BelteTix.NIR.Controller.ContextTargets
{
    public abstract class ControllerContextGeneric<TCommands>: ControllerContextAbstract
        where TCommands : NirCommandLocator
    {
        protected readonly IRabbitClient RabbitClient;

        /// <summary>
        /// Construct the controller communication context.
        /// </summary>
        /// <param name="rabbitClient">Communication link to the controller.</param>
        protected ControllerContextGeneric(IRabbitClient rabbitClient)
        {
            RabbitClient = rabbitClient ?? throw new ArgumentNullException(nameof(rabbitClient));
        }

        internal abstract TCommands ControllerCommands { get; set; }

        public virtual ControllerVersion Version
        {
            get
            {
                var data = GetByteStreamData(ControllerCommands.ReadVersionCmd);
                return ControllerCommands.ReadVersionCmd.ComposeObject<ControllerVersion>(data);
            }
        }

        public virtual bool TestConnection() { return RabbitClient.IsValid(); }

        private const int SuccessValue = 65;
        protected void ExecuteCommand(IControllerCommand command)
        {
            var data = GetByteStreamData(command);
            // An empty reply counts as success. Otherwise the first byte must equal SuccessValue,
            // or a ControllerException is thrown.
            if (data.Length != 0 && data[0] != SuccessValue)
            {
                throw new ControllerException();
            }
        }

        protected byte[] GetByteStreamData(params IControllerCommand[] commands)
        {
            return RabbitClient.ExecuteCommand(commands);
        }

        private double _currentVersion = double.NaN;

        /// <summary>
        /// Reads Version once and caches it. Any failure returns 0 and leaves the cache at NaN, so
        /// the next call tries again.
        /// </summary>
        protected double GetVersion()
        {
            try
            {
                if (double.IsNaN(_currentVersion))
                {
                    _currentVersion = Version.Version;
                }
                return _currentVersion;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
