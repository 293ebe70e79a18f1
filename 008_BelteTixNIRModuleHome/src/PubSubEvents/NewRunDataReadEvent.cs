using BelteTix.NIR.Core.Entities;
using Prism.Events;

namespace BelteTix.NIR.ModuleHome.PubSubEvents
{
    /// <summary>
    /// Published for each run uploaded from the controller into the history database.
    /// </summary>
    public class NewRunDataReadEvent : PubSubEvent<NewRunDataReadEventArgs>
    {
    }

    public class NewRunDataReadEventArgs
    {
        public NewRunDataReadEventArgs(RunData runData)
        {
            RunData = runData;
        }

        public RunData RunData { get; }
    }
}
