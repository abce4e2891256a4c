/*
 * Each method runs one stored procedure through the stored procedure service, passing the patient
 * id as its only argument. The two methods differ only in which procedure they name.
 */
using Brinotec.Infrastructure.Constants;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Infrastructure.Service
{
    /// <summary>
    /// Raises the database's patient update and patient registration events.
    /// </summary>
    public class PatientUpdateService : IPatientUpdateService
    {
        /// <summary>
        /// All database work goes through this service.
        /// </summary>
        private readonly IStoredProcedureService storedProcedureService;

        public PatientUpdateService(IStoredProcedureService storedProcedureService)
        {
            this.storedProcedureService = storedProcedureService;
        }

        public void PatientUpdate(string patientId)
        {
            storedProcedureService.Execute(StoreProcedures.AgSPPatientUpdateEventQ, patientId);
        }

        public void PatientRegister(string patientId)
        {
            storedProcedureService.Execute(StoreProcedures.AgSPPatientRegisterEventQ, patientId);
        }
    }
}
