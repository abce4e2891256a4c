/*
 * Builds the error and warning list for one patient by running every injected record check whose
 * region matches the request, or all of the checks when the region is "ALL". The patient is loaded
 * once inside a read-uncommitted transaction. Its active and eligible flags and its last update
 * time are computed once and passed to each check, so the checks don't reload it. Notifications
 * are gathered in check order and returned after the transaction ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientRecordNotificationController : ApiController
    {
        private readonly IEnumerable<IPatientRecordCheck> patientRecordChecks;
        private readonly ILogger logger;
        private readonly RequestContext context;
        private readonly IUnitOfWork unitOfWork;

        public IDomainRepository Repository { get; set; }

        public PatientRecordNotificationController(IDomainRepository repository, IEnumerable<IPatientRecordCheck> patientRecordChecks, ILogger logger, RequestContext requestContext,
            IUnitOfWork unitOfWork)
        {
            this.patientRecordChecks = patientRecordChecks;
            Repository = repository;
            this.logger = logger;
            this.context = requestContext;
            this.unitOfWork = unitOfWork;
        }

        [ApiDoc("Gets as list of errors and warnings for a patient record")]
        [PatientLogging]
        [Route("PatientRecordNotification/{id}/{region}")]
        public IEnumerable<ErrorWarningNotification> Get(string id, string region)
        {

            // The transaction covers both the patient load and all of the checks; EndTransaction
            // runs only after the loop finishes.
            unitOfWork.BeginTransaction(IsolationLevel.ReadUncommitted);

            // Convert.ToInt64 throws FormatException for a non-numeric id, before any check runs.
            var patientId = Convert.ToInt64(id);
            var patient = Repository.GetById<Patient>(patientId);

            var patientActive = patient.RecordIsActive(context.Facility, 3);
            var patientEligible = patient.IsEligibile();
            var notifications = new List<ErrorWarningNotification>();
            
            foreach (var prc in patientRecordChecks.Where(x => x.Region == region || region == "ALL"))
            {
                // A failing check is logged and skipped, so the other checks still run. None of
                // the failing check's notifications are kept, because AddRange is never reached.
                try
                {
                    var checkNotifications = prc.Verify(patientId, patientActive, patientEligible, patient.UpdatedOn);
                    notifications.AddRange(checkNotifications);
                }
                catch (Exception ex)
                {
                    logger.Error(string.Format("Error in Record Checks -- {0}", ex), ex);
                }
            }

            unitOfWork.EndTransaction();

            return notifications;
        }
    }
}
