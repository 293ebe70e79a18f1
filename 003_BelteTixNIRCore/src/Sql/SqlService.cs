/*
 * NHibernate data access: generic saves plus paged, filtered and sorted reads of RunData. Each
 * call opens and closes its own session and transaction, so calls share no session state.
 * ReadRunRecords and GetPageCount build their query through CreateCriteria, so the page count
 * matches the rows a read can return. FieldName drives both sorting and filtering, so set it,
 * along with Filter and IsAscending, before reading. HibernateExceptions are logged and rethrown.
 */
using BelteTix.NIR.Core.Entities;
using NHibernate;
using NHibernate.Criterion;
using NLog;
using System;
using System.Collections.Generic;

namespace BelteTix.NIR.Core.Sql
{
    public class SqlService
    {
        private static readonly Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sort direction for ReadRunRecords; true means ascending.
        /// </summary>
        public bool IsAscending { get; set; } = true;

        public SqlService(ISessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
        }


        public ISessionFactory SessionFactory { get; set; }

        /// <summary>
        /// A null or empty filter applies no restriction.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Names the RunData property used for ordering and for the filter. Every read orders by
        /// it.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Saves all items in one transaction and commits only after every Save. If a save throws,
        /// the transaction is disposed without a commit, so nothing is committed.
        /// </summary>
        public void SaveAllToDb<T>(IList<T> items) where T: class
        {
            try
            {
                using (var session = SessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    foreach (var item in items)
                    {
                        session.Save(item);
                    }

                    transaction.Commit();
                }
            }
            catch (HibernateException ex)
            {
                Log.Error(ex, "Exception occurred save item to the repository: {0}");
                throw;
            }
        }

        public void SaveToDb<T>(T entity) where T: class
        {
            try
            {
                using (var session = SessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    session.Save(entity);
                    transaction.Commit();
                }
            }
            catch (HibernateException ex)
            {
                Log.Error(ex, "Exception occurred saving item to the repository: {0}");
                throw;
            }
        }

        /// <summary>
        /// pageIndex is 1-based: page 3 at size 10 starts at row 20. A pageSize of zero or less
        /// sets no limit.
        /// </summary>
        public IList<RunData> ReadRunRecords(int pageIndex, int pageSize)
        {
            try
            {
                Log.Debug("Query run reports from repository.");
                using (var session = SessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    var criteria = CreateCriteria(session);

                    criteria.AddOrder(new Order(FieldName, IsAscending)).SetFirstResult((pageIndex - 1) * pageSize); 
                    if (pageSize>0)
                        criteria.SetMaxResults(pageSize);

                    // The results are read while the session is still open, before the return.
                    var runs = criteria.List<RunData>();
                    transaction.Commit();

                    return runs;
                }
            }
            catch (HibernateException ex)
            {
                Log.Error(ex, "Unable to query runs from repository.");
                throw;
            }
        }

        public int GetPageCount(int pageSize)
        {
            try
            {
                using (var session = SessionFactory.OpenSession())
                using (var transaction = session.BeginTransaction())
                {
                    var criteria = CreateCriteria(session);
                    criteria.SetProjection(Projections.RowCountInt64());
                    // A row-count projection returns one long, in the first element.
                    var count = (long)criteria.List()[0];

                    // An empty list is one page, and so is every row at a page size of zero or less,
                    // which ReadRunRecords reads as all rows.
                    if (count == 0 || pageSize <= 0)
                        return 1;

                    var pages = (int)(count / pageSize);
                    transaction.Commit();
                    // Rounds up, e.g. 25 rows at size 10 gives 3 pages.
                    return count % pageSize == 0 ? pages : pages + 1;
                }
            }
            catch (HibernateException ex)
            {
                Log.Error(ex, "Exception occurred counting logs from repository: {0}");
                throw;
            }
        }

        /// <summary>
        /// MatchMode.Anywhere matches the filter text at any position in FieldName's value.
        /// </summary>
        private ICriteria CreateCriteria(ISession session)
        {
            var criteria = session.CreateCriteria<RunData>();
            if (!string.IsNullOrEmpty(Filter))
                criteria.Add(new LikeExpression(FieldName, Filter, MatchMode.Anywhere));

            return criteria;
        }
    }
}
