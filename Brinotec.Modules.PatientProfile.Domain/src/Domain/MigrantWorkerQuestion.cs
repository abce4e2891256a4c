/*
 * Records one answer about a patient's migrant worker situation, dated by
 * MigrantWorkerQuestionDate and carrying a status and a type. It is a string-keyed aggregate root
 * with only settable properties and no behavior of its own.
 */
using System;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class MigrantWorkerQuestion : AggregateRoot<string>
    {
        public MigrantWorkerQuestion()
        {
        }

        #region object properties

        public virtual Patient Patient { get; set; }
        public virtual DateTime MigrantWorkerQuestionDate { get; set; }
        public virtual MigrantWorkerStatus MigrantWorkerStatus { get; set; }
        public virtual MigrantWorkerType MigrantWorkerType { get; set; }

        #endregion

    }
}
