/*
 * Runs the named query "BusaAuditLog" with six positional parameters, in the order user, facility,
 * patient, controller name, controller description and action. Each call opens its own session,
 * sets manual flush and disposes the session on return. A call with an empty user, a user of zero
 * or less, or an empty controller name or description returns before the query is built.
 */
using System;
using NHibernate;

namespace Brinotec.Infrastructure.Service
{
	/// <summary>
	/// This service handles all BUSA tracking needs.
	/// </summary>
	public class BusaTrackingService : IBusaTrackingService
	{
		private readonly ISessionFactory sessionFactory;

		public BusaTrackingService(ISessionFactory sessionFactory)
		{
			this.sessionFactory = sessionFactory;
		}         

		private static string CustomSql
		{
			get { return "BusaAuditLog"; }
		}

		public void SetBusaTracking(string userIen, string facilityIen, string patientIen, string controllerName, string controllerDescription, string action)
		{
			using (var session = sessionFactory.OpenSession())
			{
				session.FlushMode = FlushMode.Manual;
				// long.Parse throws FormatException for text like "12a" and OverflowException
				// beyond the long range; only a null or empty value short-circuits before it.
				if (String.IsNullOrEmpty(userIen) || long.Parse(userIen) <= 0)
				{
					return;
				}

				if (String.IsNullOrEmpty(controllerName))
				{
					return;
				}

				if (String.IsNullOrEmpty(controllerDescription))
				{
					return;
				}

				var query = session.GetNamedQuery(CustomSql);
				query.SetParameter(0, userIen);
				query.SetParameter(1, facilityIen);
				query.SetParameter(2, patientIen);
				query.SetParameter(3, controllerName);
				query.SetParameter(4, controllerDescription);
				query.SetParameter(5, action);
				// UniqueResult executes the query and throws if it returns more than one row; the
				// result itself is discarded.
				query.UniqueResult();
			}
		}
	}

	public class BusaActions
	{
		public const string Additions = "A";
		public const string Changes = "E";
		public const string Deletions = "D";
		public const string Queries = @"Q";
	}

	public class BusaTrackingToDo
	{
		public string UserIen { get; set; }
		public string FacilityIen { get; set; }
		public string PatientIen { get; set; }
		public string ControllerName { get; set; }
		public string ControllerDescription { get; set; }
		public string Action { get; set; }
	}
}
