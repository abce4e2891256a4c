using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// The fields of one file that a facility marks as required.
    /// </summary>
    public class MandatoryFieldsSite : Model<string>
    {
        private IList<RequiredFieldName> requiredFieldName;

        public MandatoryFieldsSite()
        {
            requiredFieldName = new List<RequiredFieldName>();
        }

        /// <summary>
        /// The facility whose registration parameters hold this entry.
        /// </summary>
        public string Facility { get; set; }

        public string SiteRequiredFileName { get; set; }

        public List<RequiredFieldName> RequiredFieldName
        {
            get { return requiredFieldName.ToList(); }
            set { requiredFieldName = value; }
        }

        /// <summary>
        /// The entry of the named field; a field the site does not list is not required.
        /// </summary>
        public RequiredFieldName this[string field]
        {
            get
            {
                return requiredFieldName.FirstOrDefault(x => x.RequiredField == field) ?? new RequiredFieldName { RequiredField = field };
            }
        }
    }
}
