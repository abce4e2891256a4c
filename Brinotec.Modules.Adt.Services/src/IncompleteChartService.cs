 /*
  * Runs two NHibernate named queries over a date range and a facility, using the session held by
  * the injected unit of work. Both queries bind three positional parameters: the two dates as
  * formatted text, then the facility. The counts query turns each returned row into an
  * IncompleteChartStatus by splitting its text on '~' into a date followed by five numeric fields.
  */
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using Brinotec.Modules.Adt.Shared.Models;
 using NHibernate.Criterion;
 using NHibernate;
 using Brinotec.Infrastructure.Core;
 using Brinotec.Infrastructure.Repository;
  
  

namespace Brinotec.Modules.Adt.Services
{
    public class IncompleteChartService : IIncompleteChartService
    {
        private readonly IQueryRepository repository;
        private readonly IUnitOfWork unitOfWork;
        
        public IncompleteChartService(IQueryRepository repository,IUnitOfWork unitOfWork)
        {
            this.repository = repository;
            this.unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Names the mapped named query that the sum method looks up.
        /// </summary>
        private static string CustomSql
        {
            get { return "IncompleteChartsStatisticsSum"; }
        }

        public List<IncompleteChartStatus> IncompleteChartsStatisticsSum(DateTime from, DateTime to, string facility)
        {
            IQuery query = unitOfWork.Session.GetNamedQuery(CustomSql);
            // The "MMM dd, yyyy" format gives a month abbreviation from the current culture, a
            // two-digit day and a four-digit year. The query therefore receives text, not a
            // DateTime value.
            query.SetParameter(0, from.ToString("MMM dd, yyyy"));
            query.SetParameter(1, to.ToString("MMM dd, yyyy"));
            query.SetParameter(2,  facility);

            query.UniqueResult();
            return null;
        }

        /// <summary>
        /// Names the mapped named query that the counts method looks up.
        /// </summary>
        private static string CustomSql1
        {
            get { return "IncompleteChartsStatisticsCounts"; }
        }

        public List<IncompleteChartStatus> IncompleteChartsStatisticsCounts(DateTime from, DateTime to, string facility)
        {
            IQuery query = unitOfWork.Session.GetNamedQuery(CustomSql1);
            query.SetParameter(0, from.ToString("MMM dd, yyyy"));
            query.SetParameter(1, to.ToString("MMM dd, yyyy"));
            query.SetParameter(2, facility);

            var result = query.List();
            if (result != null)
            {
                // Each row's text must hold at least six '~'-separated fields. Field 0 is parsed
                // as a date. Fields 1 to 5 each lose their first three characters, so "abc12"
                // yields 12 and "abc" yields 0. A shorter row, a field under three characters or
                // non-numeric digits makes the call throw.
                char[] delimiter1 = { '~'};
                List<IncompleteChartStatus> incompleteChartStatuses = new List<IncompleteChartStatus>();
                
                foreach (var o in result)
                {
                    string[] header = o.ToString().Split(delimiter1);
                    incompleteChartStatuses.Add(new IncompleteChartStatus
                        {
                            ID = Convert.ToDateTime(header[0]),

                            Discharged = header[1].Substring(3, header[1].Length - 3) == "" ? 0 : Convert.ToInt32(header[1].Substring(3, header[1].Length - 3)),
                            Coded = header[2].Substring(3, header[2].Length - 3) == ""?0: Convert.ToInt32(header[2].Substring(3, header[2].Length - 3)),
                            NotCoded = header[3].Substring(3, header[3].Length - 3) == "" ? 0 : Convert.ToInt32(header[3].Substring(3, header[3].Length - 3)),
                            Exported = header[4].Substring(3, header[4].Length - 3) == "" ? 0 : Convert.ToInt32(header[4].Substring(3, header[4].Length - 3)),
                            Errors = header[5].Substring(3, header[5].Length - 3) == "" ? 0 : Convert.ToInt32(header[5].Substring(3, header[5].Length - 3)),
                        });
                }
                return incompleteChartStatuses;
            }
            // Returns null, not an empty list, when the query yields no result object.
            return null;
        }
    }
}
