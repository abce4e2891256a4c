/*
 * Carries out visit, appointment and cancel-event actions by binding arguments by position to
 * named queries on the unit of work's session and reading back each single result. Each method
 * first checks that the patient and clinic ids parse as whole numbers, returning 0 or null without
 * a query otherwise. The parsed numbers serve only as that check, and the original text is what
 * gets sent. Visit results are read as long ids, appointment results as raw text and cancel events
 * as integers.
 */
using Brinotec.Infrastructure.Attributes;
using Brinotec.Infrastructure.Core;


namespace Brinotec.Modules.Scheduling.Services
{
    [Transient]

    public class VisitService : IVisitService
    {
        private readonly IUnitOfWork unitOfWork;

        /// <summary>
        /// Names of the named queries the methods below run, looked up on the session.
        /// </summary>
        static string CustomSql { get { return "AddVisit"; } }

        static string DeleteVisitCustomSql { get { return "DeleteVisit"; } }

        static string MakeAppointmentCustomSql { get { return "MakeAppointment"; } }

        static string PreCancelAppointmentEventCustomSql { get { return "PreCancelAppointmentEvent"; } }

        static string AfterCancelAppointmentEventCustomSql { get { return "AfterCancelAppointmentEvent"; } }

        public VisitService(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        public long CreateVisit(string patientIen, string visitDateTime, string clinicIen, string providerIen, string appointmentDateTime, string type, string clinicStopCode, out string error)
        {
            // error starts empty so early returns leave it set; after the query it holds the
            // result text, or null when no row came back.
            error = "";

            long patDfn;
            if (!(long.TryParse(patientIen, out patDfn)))
            {
                return 0;
            }

            long clinic;
            if (!(long.TryParse(clinicIen, out clinic)))
            {
                return 0;
            }

            long provider;
            // The provider may be null or empty, but any other value must be numeric.
            if (!string.IsNullOrEmpty(providerIen) && (!(long.TryParse(providerIen, out provider))))
            {
                return 0;
            }

            // Seven positional parameters, whose order must match the AddVisit query.
            var query = unitOfWork.Session.GetNamedQuery(CustomSql);
            query.SetParameter<string>(0, patientIen);
            query.SetParameter<string>(1, visitDateTime);
            query.SetParameter<string>(2, clinicIen);
            query.SetParameter<string>(3, providerIen);
            query.SetParameter<string>(4, appointmentDateTime);
            query.SetParameter<string>(5, type);
            query.SetParameter<string>(6, clinicStopCode);
            var ret = query.UniqueResult();
            error = (ret == null) ? null : ret.ToString();
            if (ret == null)
            {
                return 0;
            }

            long visitId;

            // A non-numeric result such as message text gives 0 while error keeps that text, so
            // callers read error on 0; a result of 123 returns 123, and error is the text 123 too.
            return (long.TryParse(ret.ToString(), out visitId)) ? visitId : 0;
        }

        public long DeleteVisit(string patientIen, string visitDateTime, string appointmentIen, string clinicIen, string appointmentDateTime, out string error)
        {
            error = "";

            long patDfn;
            if (!(long.TryParse(patientIen, out patDfn)))
            {
                return 0;
            }

            long clinic;
            if (!(long.TryParse(clinicIen, out clinic)))
            {
                return 0;
            }


            // Same checks and result handling as CreateVisit; there is no provider, and the
            // appointment id is sent without a numeric check.
            var query = unitOfWork.Session.GetNamedQuery(DeleteVisitCustomSql);
            query.SetParameter<string>(0, patientIen);
            query.SetParameter<string>(1, visitDateTime);
            query.SetParameter<string>(2, appointmentIen);
            query.SetParameter<string>(3, clinicIen);
            query.SetParameter<string>(4, appointmentDateTime);
            var ret = query.UniqueResult();
            error = (ret == null) ? null : ret.ToString();
            if (ret == null)
            {
                return 0;
            }

            long visitId;

            return (long.TryParse(ret.ToString(), out visitId)) ? visitId : 0;
           
        }

        /// <summary>
        /// Returns the query's result text as is, or null for a non-numeric patient or clinic id or
        /// when no row comes back.
        /// </summary>
        public string MakeAppointment(string patientIen, string clinicIen, string appointmentDateTime, int lengthOfAppointment, string otherInfo, 
                                    string walkInOrScheduled, int slots, bool overbook, string userId, string facilityId)
        {
            long patDfn;
            if (!(long.TryParse(patientIen, out patDfn)))
            {
                return null;
            }

            long clinic;
            if (!(long.TryParse(clinicIen, out clinic)))
            {
                return null;
            }

            var query = unitOfWork.Session.GetNamedQuery(MakeAppointmentCustomSql);
            query.SetParameter<string>(0, patientIen);
            query.SetParameter<string>(1, clinicIen);
            query.SetParameter<string>(2, appointmentDateTime);
            // Length and slots are bound as int and overbook as bool, the rest as text.
            query.SetParameter<int>(3, lengthOfAppointment);
            query.SetParameter<string>(4, otherInfo);
            query.SetParameter<string>(5, walkInOrScheduled);
            query.SetParameter<int>(6, slots);
            query.SetParameter<bool>(7, overbook);
            query.SetParameter<string>(8, userId);
            query.SetParameter<string>(9, facilityId);
            var ret = query.UniqueResult();
            return ret == null ? null : ret.ToString();
        }
       
        public int PreCancelEvent(string patientIen, string clinicIen, string appointmentDateTime)
        {
            long patDfn;
            if (!(long.TryParse(patientIen, out patDfn)))
            {
                return 0;
            }

            long clinic;
            if (!(long.TryParse(clinicIen, out clinic)))
            {
                return 0;
            }

            var query = unitOfWork.Session.GetNamedQuery(PreCancelAppointmentEventCustomSql);
            query.SetParameter<string>(0, patientIen);
            query.SetParameter<string>(1, clinicIen);
            query.SetParameter<string>(2, appointmentDateTime);
            var ret = query.UniqueResult();
            // Convert.ToInt32 throws if the result is not numeric; no result gives 0, the same as
            // invalid ids.
            return ret == null ? 0 : System.Convert.ToInt32(ret);
        }

        public int PostCancelEvent(string patientIen, string clinicIen, string appointmentDateTime)
        {
            long patDfn;
            if (!(long.TryParse(patientIen, out patDfn)))
            {
                return 0;
            }

            long clinic;
            if (!(long.TryParse(clinicIen, out clinic)))
            {
                return 0;
            }

            var query = unitOfWork.Session.GetNamedQuery(AfterCancelAppointmentEventCustomSql);
            query.SetParameter<string>(0, patientIen);
            query.SetParameter<string>(1, clinicIen);
            query.SetParameter<string>(2, appointmentDateTime);
            var ret = query.UniqueResult();
            // Same checks and conversion as PreCancelEvent, run against the after-cancel query.
            return ret == null ? 0 : System.Convert.ToInt32(ret);
        }

    }
}
