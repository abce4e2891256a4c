/*
 * Defines a shared base for patient-scoped events and a set of events built on it. The base holds
 * a publicly settable PatientId. Events with only parameterless constructors get their patient
 * through that setter. PatientProfileChangedEvent instead takes the id and the changed profile
 * data in its constructor. PatientRecordCheckStatusLoadedEvent also carries error and warning
 * counts.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    /// <summary>
    /// The protected constructor lets only subclasses create instances, and PatientId stays null
    /// unless something assigns it.
    /// </summary>
    public abstract class PatientIdEvent : ICompositeEvent
    {
        public string PatientId { get; set; }

        protected PatientIdEvent() { }
    }

    public class PatientBenefitCasesChangedEvent : PatientIdEvent
    {
        public PatientBenefitCasesChangedEvent() { }
    }

    public class PatientPriorAuthorizationChangedEvent : PatientIdEvent
    {
        public PatientPriorAuthorizationChangedEvent() { }
    }

    public class PatientAlternateResourcesActiveChangedEvent : PatientIdEvent
    {
        public PatientAlternateResourcesActiveChangedEvent() { }
    }

    public class PatientWorkspaceLoadingEvent : PatientIdEvent
    {
        public PatientWorkspaceLoadingEvent() { }
    }

    public class PatientProfileLoadingEvent : PatientIdEvent
    {
        public PatientProfileLoadingEvent() { }
    }

    public class PatientBenefitsLoadingEvent : PatientIdEvent
    {
        public PatientBenefitsLoadingEvent() { }
    }
    public class PatientNotesChangedEvent : PatientIdEvent
    {
        public PatientNotesChangedEvent() { }
    }

    public class PatientRecordCheckStatusChangedEvent : PatientIdEvent
    {
        public PatientRecordCheckStatusChangedEvent() { }
    }

    public class PatientIncompleteChartChangedEvent : PatientIdEvent
    {
        public PatientIncompleteChartChangedEvent() { }
    }

    public class PatientRecordFlagsChangedEvent : PatientIdEvent
    {
        public PatientRecordFlagsChangedEvent() { }
    }

    public class PatientMigrantHomelessStatusChangedEvent : PatientIdEvent
    {
        public PatientMigrantHomelessStatusChangedEvent() { }
    }

    public class PatientProfileChangedEvent : PatientIdEvent
    {
        public PatientProfileChangedEvent(string patientId, ProfileData dataChanged)
        {
            PatientId = patientId;
            DataChanged = dataChanged;
        }

        public ProfileData DataChanged { get; private set; }
    }

    public class PatientRecordCheckStatusLoadedEvent : PatientIdEvent
    {
        /// <summary>
        /// Public fields that stay 0 until the publisher assigns them.
        /// </summary>
        public int ErrorCount;
        public int WarningCount;

        public PatientRecordCheckStatusLoadedEvent() { }
    }

    
}
