using BelteTix.NIR.Core.Entities;

namespace BelteTix.NIR.ModuleConfig.Models
{
    /// <summary>
    /// A stored backup of the backup list.
    /// </summary>
    public class BackupLogModel
    {
        public BackupLogModel(ControllerBackupLog log)
        {
            Log = log;
        }

        public ControllerBackupLog Log { get; }
    }
}
