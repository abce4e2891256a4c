using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.EventHandlers
{
    /// <summary>
    /// Tells the database that a patient was updated, through the patient update routine.
    /// </summary>
    public class PatientUpdatedEventHandler : IEventHandler<PatientUpdatedEvent>
    {
        private readonly IPatientUpdateService patientUpdateService;

        public PatientUpdatedEventHandler(IPatientUpdateService patientUpdateService)
        {
            this.patientUpdateService = patientUpdateService;
        }

        public void Handle(PatientUpdatedEvent args)
        {
            patientUpdateService.PatientUpdate(args.PatientId);
        }
    }

    /// <summary>
    /// Tells the database that a patient was registered, through the patient register routine.
    /// </summary>
    public class PatientRegisteredEventHandler : IEventHandler<PatientRegisteredEvent>
    {
        private readonly IPatientUpdateService patientUpdateService;

        public PatientRegisteredEventHandler(IPatientUpdateService patientUpdateService)
        {
            this.patientUpdateService = patientUpdateService;
        }

        public void Handle(PatientRegisteredEvent args)
        {
            patientUpdateService.PatientRegister(args.PatientId);
        }
    }

    /// <summary>
    /// Brings the patient's sex into step in the database once it changed.
    /// </summary>
    public class PatientGenderChangedEventHandler : IEventHandler<PatientGenderChanged>
    {
        private readonly IPatientProfileService patientProfileService;

        public PatientGenderChangedEventHandler(IPatientProfileService patientProfileService)
        {
            this.patientProfileService = patientProfileService;
        }

        public void Handle(PatientGenderChanged args)
        {
            patientProfileService.ChangePatientGender(args.PatientId);
        }
    }
}
