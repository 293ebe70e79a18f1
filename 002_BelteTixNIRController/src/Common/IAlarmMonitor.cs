/*
 * Exposes a single flag that tells callers whether an alarm is present.
 */
namespace BelteTix.NIR.Controller.Common
{
	public interface IAlarmMonitor
	{
		bool HasAlarm { get; }
	}
}
