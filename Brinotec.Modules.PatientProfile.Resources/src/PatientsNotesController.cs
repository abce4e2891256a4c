/*
 * Returns a patient together with all of that patient's notes joined into one string.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientsNotesController : ApiController
    {
        readonly IQueryRepository repository;

        public PatientsNotesController(IQueryRepository repository)
        {
            this.repository = repository;
        }     

        [ApiDoc("Gets patient notes by id from the BMW.PATIENT table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        [PatientLogging]
        public PatientsNotes Get(string id)
        {
            var collectionNote = repository.Query<PatientNotes>().Where(x => x.Patient.ID == id);
            var patientNote = collectionNote.FirstOrDefault(x => x.Patient.ID == id);
            // The patient comes from the first note when one exists; otherwise it comes from a
            // direct load by id.
            Patient patient = patientNote != null ? patientNote.Patient : repository.GetById<Patient>(id);
            string notes = null;
            // Each note is followed by a carriage return, e.g. notes "A" and "B" give "A\rB\r".
            // With no notes the text stays null.
            foreach (PatientNotes pn in collectionNote)
            {
                notes = notes + pn.Notes + "\r";
            }

            return new PatientsNotes { Patient = patient, Notes = notes };
        }
    }
}
