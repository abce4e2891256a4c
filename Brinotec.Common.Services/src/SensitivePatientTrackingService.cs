/*
 * Wraps three named queries that check access to a sensitive patient record, record that access,
 * or check and silently record it. Each method runs its query in the injected unit of work's
 * session. Each binds patient, menu option, user and facility as positional parameters. The check
 * parses a caret-delimited result into a SensitivePatientRecord, while the other two methods
 * return the raw text.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Common.Services
{
    public class SensitivePatientTrackingService : ISensitivePatientTrackingService
    {
        private readonly IUnitOfWork unitOfWork;
        private readonly IQueryRepository queryRepository;

        public SensitivePatientTrackingService(IUnitOfWork unitOfWork, IQueryRepository queryRepository)
        {
            this.unitOfWork = unitOfWork;
            this.queryRepository = queryRepository;
        }

        /// <summary>
        /// Each value must match a named query in the NHibernate mapping character for character.
        /// </summary>
        private static string CheckCustomSQL => "CheckSensitivePatientRecordAcess";
        private static string TrackCustomSQL => "TrackSensitivePatientRecordAccess";
        private static string CheckAndSilentTrackCustomSQL => "CheckAndSilentTrackSensitivePatientRecordAccess";

        public SensitivePatientRecord CheckSensitivePatientRecordAccess(long patientIen, string menuOption, string facility, string user)
        {
            var queryResult = unitOfWork.Session.GetNamedQuery(CheckCustomSQL);
            queryResult.SetParameter(0, patientIen);
            queryResult.SetParameter(1, menuOption);
            // The method signature takes facility before user, but every query here expects user
            // at index 2 and facility at index 3.
            queryResult.SetParameter(2, user);
            queryResult.SetParameter(3, facility);
            var result = new SensitivePatientRecord();
            // A null query result makes ToString throw, so only an empty string, not null, reaches
            // the null return below.
            var resultStr = queryResult.UniqueResult().ToString();
            if (!string.IsNullOrEmpty(resultStr))
            {
                // Example: "1^Restricted record" gives ResultIdentifier "1" and ResultMessage
                // "Restricted record", while "0" alone leaves ResultMessage unset.
                var splittedResult = resultStr.Split('^');
                if (splittedResult.Length > 1 && !string.IsNullOrEmpty(splittedResult[1]))
                {
                    result.ResultMessage = splittedResult[1];
                }
                result.ResultIdentifier = splittedResult[0];
                return result;
            }
            // Reached only when the query returns an empty string.
            return null;
        }

        public string TrackSensitivePatientRecordAccess(long patientIen, string menuOption, string facility, string user)
        {
            var queryResult = unitOfWork.Session.GetNamedQuery(TrackCustomSQL);
            queryResult.SetParameter(0, patientIen);
            queryResult.SetParameter(1, menuOption);
            queryResult.SetParameter(2, user);
            queryResult.SetParameter(3, facility);

            return queryResult.UniqueResult().ToString();
        }

        public string CheckAndSilentTrackPatientRecordAccess(long patientIen, string menuOption, string facility, string user)
        {
            var queryResult = unitOfWork.Session.GetNamedQuery(CheckAndSilentTrackCustomSQL);
            queryResult.SetParameter(0, patientIen);
            queryResult.SetParameter(1, menuOption);
            queryResult.SetParameter(2, user);
            queryResult.SetParameter(3, facility);
            return queryResult.UniqueResult().ToString();
        }
    }
}
