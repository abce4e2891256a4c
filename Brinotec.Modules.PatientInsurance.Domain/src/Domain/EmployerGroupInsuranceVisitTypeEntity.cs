/*
 * Links one employer group insurance to one visit type and stores a group number that applies only
 * to that visit type.
 */
using System;
using JetBrains.Annotations;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class EmployerGroupInsuranceVisitTypeEntity : Entity<string>
    {
        public EmployerGroupInsuranceVisitTypeEntity(EmployerGroupInsuranceEntity groupInsurance, VisitType visitType)
        {
            // Both arguments are required. The exception is thrown without a parameter name.
            if (groupInsurance == null || visitType == null)
                throw new ArgumentNullException();

            // The key joins the two ids with "||". For example, group Id 12 and visit type ID 7
            // give "12||7", and Ien becomes "7".
            Id = groupInsurance.Id + "||" + visitType.ID;
            Ien = visitType.ID.ToString();
            GroupInsurance = groupInsurance;
            VisitType = visitType;
        }

        /// <summary>
        /// Leaves every property unset, including Id.
        /// </summary>
        public EmployerGroupInsuranceVisitTypeEntity()
        {
        }

        public virtual EmployerGroupInsuranceEntity GroupInsurance { get; set; }

        public virtual VisitType VisitType { get; set; }

        public virtual string GroupNumberVisitSpecific { get; set; }
        public virtual string Ien { get; set; }

        public virtual void UpdateGroupInsuranceVisitType(string groupNumberVisitSpecific)
        {
            GroupNumberVisitSpecific = groupNumberVisitSpecific;
        }
    }
}
