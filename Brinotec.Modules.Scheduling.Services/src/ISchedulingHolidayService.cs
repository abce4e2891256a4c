/*
 * Contract for adding and removing scheduling holidays; the implementation here returns the
 * backing query's result as text, or null.
 */
using System; 
using Brinotec.Common;
using Brinotec.Infrastructure.Attributes;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.Scheduling.Services
{
   	public interface ISchedulingHolidayService
	{
        string AddHoliday(DateTime holidayDate, string holidayName);

        string RemoveHoliday(string rowId);
	}
}
