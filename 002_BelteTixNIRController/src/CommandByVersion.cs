/*
 * Pairs a controller command with a version range so that the command can be stored and looked up
 * by version. IsInRange, Min and Max are passed on to that range, and the public constructor takes
 * the range from the command's own Version.
 */
using System;

namespace BelteTix.NIR.Controller
{
    public class CommandByVersion : IVersionRange
    {
        public CommandByVersion(IControllerCommand command)
          : this(command, command.Version)
        {
        }

        private CommandByVersion(IControllerCommand command, IVersionRange versionRange)
        {
            // The range is checked before the command. So a null command given to the public
            // constructor fails with NullReferenceException when command.Version is read, not with
            // ArgumentNullException.
            if (versionRange == null)
            {
                throw new ArgumentNullException("versionRange");
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            VersionRange = versionRange;
            Command = command;
        }

        public IVersionRange VersionRange { get; private set; }

        public IControllerCommand Command { get; set; }

        public bool IsInRange(double version)
        {
            return VersionRange.IsInRange(version);
        }

        public double Min
        {
            get
            {
                return VersionRange.Min;
            }
        }

        public double Max
        {
            get
            {
                return VersionRange.Max;
            }
        }
    }
}
