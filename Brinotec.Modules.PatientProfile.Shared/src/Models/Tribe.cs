/*
 * Tribe keyed by a string id, with code, name, display name, a nullable TribeUnused flag and a
 * keyword list that starts empty, so a new Tribe has no keywords rather than null.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A tribe with its code, name and search keywords.
    /// </summary>
    public class Tribe : Model<string>
    {
        private IList<string> keyword = new List<string>();

        public string Code { get; set; }

        public string Name { get; set; }

        public IList<string> Keyword
        {
            get { return keyword; }
            set { keyword = value; }
        }

        public bool? TribeUnused { get; set; }

        public string DisplayName { get; set; }
    }
}
