using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// An eligibility modifier; it also names the kinds of legal documents, advance directives and name-change proofs. It is master data, changed through the query repository.
    /// </summary>
    public class EligibilityModifiers : Model<long>, IReferenceData, IMasterData
    {
        public string Name { get; set; }

        public string Code { get; set; }

        string IReferenceData.Id
        {
            get { return ID.ToString(); }
            set { ID = long.Parse(value); }
        }

        bool IReferenceData.Inactive { get; set; }

        /// <summary>
        /// Sets the description and the type of the modifier.
        /// </summary>
        public void ChangeModifier(string description, string type)
        {
            Name = description;
            Code = type;
        }
    }
}
