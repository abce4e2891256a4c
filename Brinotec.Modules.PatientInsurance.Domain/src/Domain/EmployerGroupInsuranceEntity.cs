/*
 * Represents an employer group insurance with a name, a number and a list of visit-type-specific
 * entries. The entries are added or replaced in place by AddOrUpdateVisitType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class EmployerGroupInsuranceEntity : AggregateRoot<long>
    {
        public EmployerGroupInsuranceEntity()
        {
            VisitTypes = new List<EmployerGroupInsuranceVisitTypeEntity>();
        }
        public virtual string GroupName { get; set; }
        public virtual string GroupNumber { get; set; }
 

        public virtual IList<EmployerGroupInsuranceVisitTypeEntity> VisitTypes { get; set; }

        public virtual void ChangeEmployerGroupInsurance(string groupName, string groupNumber)
        {
            GroupName = groupName;
            GroupNumber = groupNumber;
        }

        /// <summary>
        /// Matching uses Contains and IndexOf, which rely on the entity's Equals. An entry that is
        /// equal to an existing one replaces it and keeps its position.
        /// </summary>
        public virtual void AddOrUpdateVisitType(EmployerGroupInsuranceVisitTypeEntity visitType)
        {
            if (!VisitTypes.Contains(visitType))
            {
                VisitTypes.Add(visitType);
            }
            else
            {
                // Example: with [A, B, C] and a visitType equal to B, index is 1. B is removed and
                // the new value is inserted at 1, giving [A, B', C].
                var index = VisitTypes.IndexOf(visitType);
                VisitTypes.RemoveAt(index);
                VisitTypes.Insert(index, visitType);
            }
            
        }
    }
}
