/*
 * Bulk-deletes old log and alarm history through NHibernate. Each public method works out a cutoff
 * from the day count, using the clock that its table is stamped in, and hands an HQL delete to
 * Purge. Purge runs that delete in its own session and transaction.
 */
using NHibernate;
using NLog;
using System;

namespace BelteTix.NIR.Database
{
    /// <summary>
    /// Deletes history rows older than a number of days. Log times are local (NLog's date),
    /// alarm times are UTC.
    /// </summary>
    public static class SqlDatabaseHelpers
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static void PurgeLogRecordsOlderThan(ISessionFactory sessionFactory, int days)
        {
            // With days = 30, every row stamped more than 30 days before this moment is deleted;
            // with days = 0, every row stamped before now is deleted.
            Purge(sessionFactory, "delete from LogMsg where TimeStamp < :cutoff", DateTime.Now.AddDays(-days));
        }

        public static void PurgeAlarmRecordsOlderThan(ISessionFactory sessionFactory, int days)
        {
            Purge(sessionFactory, "delete from AlarmEventEntity where TimestampUtc < :cutoff", DateTime.UtcNow.AddDays(-days));
        }

        private static void Purge(ISessionFactory sessionFactory, string hql, DateTime cutoff)
        {
            try
            {
                using (var session = sessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    // ExecuteUpdate sends one delete statement straight to the database; if it
                    // throws, Commit is skipped and the disposed transaction rolls back.
                    session.CreateQuery(hql).SetParameter("cutoff", cutoff).ExecuteUpdate();
                    transaction.Commit();
                }
            }
            catch (HibernateException ex)
            {
                Log.Error(ex, "Unable to purge old rows from the repository.");
                // The exception is rethrown after logging, so the caller still sees the failure.
                throw;
            }
        }
    }
}
