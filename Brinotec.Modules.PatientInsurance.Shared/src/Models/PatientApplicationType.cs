using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A type of patient application, keyed by its row id held in Code.
    /// </summary>
    public class PatientApplicationType : IReferenceData
    {
        /// <summary>
        /// The row id, as Code holds it.
        /// </summary>
        public string Id
        {
            get { return Code; }
            set { Code = value; }
        }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
