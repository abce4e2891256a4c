/*
 * Record keyed by a long id for a local flag definition with a name, a Status flag, a PrfType,
 * review and notification intervals counted in days, and a description.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A local patient record flag.
    /// </summary>
    public class PrfLocalFlag : Model<long>
    {
        public string Name { get; set; }

        public bool Status { get; set; }

        public PrfType Type { get; set; }

        public int ReviewFrequencyDays { get; set; }

        public int NotificationDays { get; set; }

        public string Description { get; set; }
    }
}
