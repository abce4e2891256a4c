/*
 * Record keyed by a long id for face sheet data: chart number, facility, county, subscriber,
 * policy number and insurance name as plain strings, plus a list of health record numbers.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The face sheet data of a patient.
    /// </summary>
    public class PatientFaceSheet : Model<long>
    {
        /// <summary>
        /// Starts empty, so a new face sheet exposes an empty list of health record numbers rather
        /// than null.
        /// </summary>
        private IList<HealthRecordNumber> healthRecordNumbers = new List<HealthRecordNumber>();

        public IList<HealthRecordNumber> HealthRecordNumbers
        {
            get { return healthRecordNumbers; }
            set { healthRecordNumbers = value; }
        }

        public string ChartNumber { get; set; }

        public string Facility { get; set; }

        public string County { get; set; }

        public string Subscriber { get; set; }

        public string PolicyNumber { get; set; }

        public string InsuranceName { get; set; }
    }
}
