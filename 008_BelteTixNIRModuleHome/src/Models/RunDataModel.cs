using BelteTix.NIR.Core.Entities;

namespace BelteTix.NIR.ModuleHome.Models
{
    /// <summary>
    /// One row of the run report list: the stored run it shows.
    /// </summary>
    public class RunDataModel
    {
        public RunDataModel(RunData runData)
        {
            RunDataEntity = runData;
        }

        public RunData RunDataEntity { get; }
    }
}
