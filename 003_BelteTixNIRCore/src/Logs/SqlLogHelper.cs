using NLog;
using NLog.Config;
using NLog.Targets;

namespace BelteTix.NIR.Core.Logs;

/// <summary>
/// Writes every log event to the Log table of the history database, with the classification of
/// <see cref="LoggerExtensions"/> as Category.
/// </summary>
public static class SqlLogHelper
{
    private const string TargetName = "SqlLog";

    /// <summary>
    /// The connection the target opens: "sqlserver" is System.Data.SqlClient.
    /// </summary>
    public static string DbProvider { get; set; } = "sqlserver";

    public static void AddDbTarget(string connectionString)
    {
        // Quoted names read the same on SQL Server (QUOTED_IDENTIFIER is on for SqlClient) and
        // elsewhere.
        var target = new DatabaseTarget(TargetName)
        {
            DBProvider = DbProvider,
            ConnectionString = connectionString,
            CommandText = "INSERT INTO \"Log\" (\"Timestamp\", \"Loglevel\", \"Message\", \"Category\", \"Logger\", \"Callsite\", \"Exception\") " +
                          "VALUES (@timestamp, @level, @message, @category, @logger, @callsite, @exception)"
        };
        target.Parameters.Add(new DatabaseParameterInfo("@timestamp", "${date}") { DbType = "DateTime" });
        target.Parameters.Add(new DatabaseParameterInfo("@level", "${level:uppercase=true}"));
        target.Parameters.Add(new DatabaseParameterInfo("@message", "${message}"));
        target.Parameters.Add(new DatabaseParameterInfo("@category", "${event-properties:item=" + LoggerExtensions.ClassificationProperty + "}"));
        target.Parameters.Add(new DatabaseParameterInfo("@logger", "${logger}"));
        target.Parameters.Add(new DatabaseParameterInfo("@callsite", "${callsite}"));
        target.Parameters.Add(new DatabaseParameterInfo("@exception", "${exception:format=tostring}"));

        var config = LogManager.Configuration ?? new LoggingConfiguration();
        config.AddRuleForAllLevels(target);
        LogManager.Configuration = config;
    }

    /// <summary>
    /// Points the target at another database; each write opens its own connection.
    /// </summary>
    public static void ChangeDbTarget(string connectionString)
    {
        var target = LogManager.Configuration?.FindTargetByName<DatabaseTarget>(TargetName);
        if (target != null)
            target.ConnectionString = connectionString;
    }
}
