using NLog;

namespace BelteTix.NIR.Core.Logs;

/// <summary>
/// Logs a message with its LogClassification. The classification name travels with the event
/// in the property named <see cref="ClassificationProperty"/>, so a target can write it out.
/// </summary>
public static class LoggerExtensions
{
    public const string ClassificationProperty = "Classification";

    public static void LogInfoWithClassification(this Logger log, LogClassification classification, string message)
        => LogWithClassification(log, LogLevel.Info, classification, message);

    public static void LogWarnWithClassification(this Logger log, LogClassification classification, string message)
        => LogWithClassification(log, LogLevel.Warn, classification, message);

    private static void LogWithClassification(Logger log, LogLevel level, LogClassification classification, string message)
    {
        var logEvent = new LogEventInfo(level, log.Name, message);
        logEvent.Properties[ClassificationProperty] = classification.ToString();
        log.Log(typeof(LoggerExtensions), logEvent);
    }
}
