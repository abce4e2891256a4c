/*
 * Records a hospitalization entry tied to PatientGARRALIN, with a discharge date, a discharge type
 * and a preliminary cause of death, all set through properties.
 */
using Brinotec.Infrastructure.Domain;
using System;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class VHospitalization : Entity<long>
    {
        public virtual PatientGARRALIN Patient { get; set; }
        public virtual DateTime DateOfDischarge { get; set; }
        public virtual string PreliminaryCauseOfDeath { get; set; }
        public virtual string DischargeType { get; set; }
     
        public VHospitalization()
        {
        }
    }
}
