using System;
using System.Collections.Generic;
using System.Linq;
using BelteTix.NIR.Core.Entities;
using NHibernate;
using NHibernate.Criterion;
using NLog;

namespace BelteTix.NIR.Service
{
    /// <summary>
    /// Keeps the controller's alarm events in the AlarmEvents table. The instance stored with
    /// <see cref="SetAlarmServiceInstance"/> is the one the controller service saves through.
    /// </summary>
    public class AlarmEventRepositoryService
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly Func<ISessionFactory> _sessionFactory;

        public AlarmEventRepositoryService(Func<ISessionFactory> sessionFactory)
        {
            _sessionFactory = sessionFactory;
        }

        internal static AlarmEventRepositoryService Instance { get; private set; }

        public static void SetAlarmServiceInstance(AlarmEventRepositoryService instance) => Instance = instance;

        /// <summary>
        /// Saves the alarms newer than the newest one stored, so alarms the controller still lists
        /// are not stored twice.
        /// </summary>
        public void SaveNewAlarms(IEnumerable<AlarmEventEntity> alarms)
        {
            using (var session = _sessionFactory().OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                var newest = session.QueryOver<AlarmEventEntity>()
                    .Select(Projections.Max<AlarmEventEntity>(a => a.TimestampUtc))
                    .SingleOrDefault<DateTime?>();
                var newAlarms = alarms.Where(a => newest == null || a.TimestampUtc > newest).ToList();
                newAlarms.ForEach(a => session.Save(a));
                transaction.Commit();
                Log.Debug("Stored {0} new alarm events.", newAlarms.Count);
            }
        }
    }
}
