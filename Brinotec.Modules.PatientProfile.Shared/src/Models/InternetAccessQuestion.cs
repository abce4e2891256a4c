/*
 * Record keyed by a string id for a yes or no internet access answer, its optional date and a list
 * of access methods; Patient is a plain string, not a Patient object.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The latest answer of a patient to the internet access question.
    /// </summary>
    public class InternetAccessQuestion : Model<string>
    {
        /// <summary>
        /// Starts empty, so a new instance exposes an empty method list rather than null; the
        /// setter still accepts any list.
        /// </summary>
        private IList<string> internetAccessMethod = new List<string>();

        public string Patient { get; set; }

        public bool CanYouAccessTheInternet { get; set; }

        public DateTime? InternetAccessQuestionDate { get; set; }

        public IList<string> InternetAccessMethod
        {
            get { return internetAccessMethod; }
            set { internetAccessMethod = value; }
        }
    }
}
