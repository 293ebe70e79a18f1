namespace BelteTix.NIR.ModuleDiagnostics.Models
{
    /// <summary>
    /// One log level or category name in the application log filter, ticked or not: the same
    /// choice as an alarm filter entry.
    /// </summary>
    public class AppLogsFilterModel : AlarmFilterModel
    {
    }
}
