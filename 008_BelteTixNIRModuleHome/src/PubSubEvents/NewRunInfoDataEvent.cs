using BelteTix.NIR.Controller.Common;
using Prism.Events;

namespace BelteTix.NIR.ModuleHome.PubSubEvents
{
    public class NewRunInfoDataEvent : PubSubEvent<RunInfoChangedPayload>
    {
    }

    /// <summary>
    /// Carries the run info read from the controller and the object that published it, so a
    /// subscriber can skip its own publication.
    /// </summary>
    public class RunInfoChangedPayload
    {
        public RunInfoChangedPayload(CurrentRunInfo runInfo, object publisher)
        {
            RunInfo = runInfo;
            Publisher = publisher;
        }

        public CurrentRunInfo RunInfo { get; }

        public object Publisher { get; }
    }
}
