using NLog;
using NLog.Config;
using NLog.Targets;

namespace BelteTix.NIR.Core.Logs;

/// <summary>
/// Passes each log event from the given level up to a public static method
/// <c>methodName(string level, string message)</c> of the class named by its assembly-qualified
/// name.
/// </summary>
public static class MethodCallLogHelper
{
    public static void AddTarget(LogLevel minLevel, string className, string methodName)
    {
        var target = new MethodCallTarget(methodName) { ClassName = className, MethodName = methodName };
        target.Parameters.Add(new MethodCallParameter("${level}"));
        target.Parameters.Add(new MethodCallParameter("${message}"));

        var config = LogManager.Configuration ?? new LoggingConfiguration();
        config.AddRule(minLevel, LogLevel.Fatal, target);
        LogManager.Configuration = config;
    }
}
