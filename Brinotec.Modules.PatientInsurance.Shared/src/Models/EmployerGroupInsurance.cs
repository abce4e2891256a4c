using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// An employer group insurance plan (EMPLOYER_GROUP_INSURANCE) with its group numbers by visit type.
    /// </summary>
    public class EmployerGroupInsurance : Model<long>
    {
        public string GroupName { get; set; }

        public string GroupNumber { get; set; }

        private IList<EmployerGroupInsuranceVisitType> visitTypes = new List<EmployerGroupInsuranceVisitType>();

        public IList<EmployerGroupInsuranceVisitType> VisitTypes
        {
            get { return visitTypes; }
            set { visitTypes = value; }
        }
    }
}
