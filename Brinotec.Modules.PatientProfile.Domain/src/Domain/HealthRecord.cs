using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// The health record number of a patient at one facility; its id is "patientId||facilityId".
    /// </summary>
    public class HealthRecord : Entity<string>
    {
        public virtual string Ien { get; set; }

        public virtual string Number { get; set; }

        public virtual DateTime? InactivationDate { get; set; }

        public virtual Facility Facility { get; set; }

        public virtual Patient Patient { get; set; }

        /// <summary>
        /// Null while the record is active.
        /// </summary>
        public virtual HealthRecordStatus Status { get; set; }

        public virtual PatientRecordDisposition RecordDisposition { get; set; }

        /// <summary>
        /// Sets the number and disposition. Outside registration, whose handler has checked already, a
        /// number held by another patient at the facility raises DuplicateHRNFound and changes nothing.
        /// A disposition of registered in error, sent to archives or inactive record deactivates the record;
        /// any other disposition leaves it active.
        /// </summary>
        public virtual HealthRecord ChangeNumber(IPatientProfileService patientProfileService, string number, PatientRecordDisposition disposition, bool isRegistration)
        {
            if (!isRegistration && patientProfileService.IsHRNDuplicate(number, Facility.Id, Id))
            {
                DomainEvents.Raise(new DuplicateHRNFound());
                return this;
            }

            Number = number;
            RecordDisposition = disposition;
            if (disposition != null && (disposition.Id == RecordDispositionTypes.RegisteredInError || disposition.Id == RecordDispositionTypes.SentToArchives || disposition.Id == RecordDispositionTypes.InactiveRecord))
            {
                Status = patientProfileService.DeactiveStatus();
                InactivationDate = DateTime.Today;
            }
            else
            {
                Status = null;
                InactivationDate = null;
            }

            return this;
        }
    }
}
