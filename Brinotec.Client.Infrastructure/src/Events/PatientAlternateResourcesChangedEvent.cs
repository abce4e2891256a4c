/*
 * Defines two patient-scoped events. One carries a changed policy-holder expiration date; the
 * other carries which alternate-resource data changed for a patient.
 */
using System;

namespace Brinotec.Client.Infrastructure.Events
{
    public class PatientPolicyHolderExpirationDateChangedEvent : PatientIdEvent
    {
        /// <summary>
        /// Only the date is taken here, so PatientId from the base stays null until the publisher
        /// sets it.
        /// </summary>
        public PatientPolicyHolderExpirationDateChangedEvent(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; private set; }
    }

    public class PatientAlternateResourcesChangedEvent : PatientIdEvent
    {
        public PatientAlternateResourcesChangedEvent(string patientId, AlternateResourceData dataChanged)
        {
            PatientId = patientId;
            DataChanged = dataChanged;
        }

        public AlternateResourceData DataChanged { get; private set; }
    }
}
