/*
 * Adds and removes scheduling holidays by running one of two named queries on the unit of work's
 * session. Each method returns the query's single result as text, or null when it yields no row.
 */
using System; 
using Brinotec.Common;
using Brinotec.Infrastructure.Attributes;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.Scheduling.Services
{
	[Transient]
	public class SchedulingHolidayService : ISchedulingHolidayService
    {
        private readonly IUnitOfWork unitOfWork;
      
        static string SchedulingAddHolidayCustomSql { get { return "SchedulingAddHoliday"; } }

        static string SchedulingRemoveHolidayCustomSql { get { return "SchedulingRemoveHoliday"; } }

		public SchedulingHolidayService(IUnitOfWork unitOfWork)
		{
		    this.unitOfWork = unitOfWork;
		}

        public string AddHoliday(DateTime holidayDate, string holidayName)
        {
            var query = unitOfWork.Session.GetNamedQuery(SchedulingAddHolidayCustomSql);
            // The custom format gives month and day without leading zeros and a four-digit year;
            // the slash becomes the current culture's date separator.
            query.SetParameter<string>(0, holidayDate.ToString("M/d/yyyy"));
            query.SetParameter<string>(1, holidayName);
            // UniqueResult throws if the query returns more than one row.
            var ret = query.UniqueResult();
            return ret == null ? null : ret.ToString();
        }
        

        public string RemoveHoliday(string rowId)
        {
            var query = unitOfWork.Session.GetNamedQuery(SchedulingRemoveHolidayCustomSql);
            query.SetParameter<string>(0, rowId);
            var ret = query.UniqueResult();
            return ret == null ? null : ret.ToString();
        }

        
    }
}
