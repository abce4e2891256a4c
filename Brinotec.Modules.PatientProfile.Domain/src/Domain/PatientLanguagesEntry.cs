/*
 * Records a patient's primary and preferred languages, interpreter need and English proficiency as
 * of LanguagesEntryDate. Its Patient points to PatientGARRALIN, matching that class's
 * LanguagesEntries list. OtherLanguagesSpoken is not created by the constructor and stays null
 * until set.
 */
using System;
using System.Collections.Generic;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PatientLanguagesEntry : Entity<string>
    {
        public PatientLanguagesEntry()
        {
        }

        #region Object Properties

        public virtual PatientGARRALIN Patient { get; set; }
        public virtual DateTime LanguagesEntryDate { get; set; }
        public virtual Languages PrimaryLanguage { get; set; }
        public virtual Languages PreferredLanguage { get; set; }
        public virtual InterpreterRequired InterpreterRequired { get; set; }
        public virtual EnglishProficiency EnglishProficiency { get; set; }
        public virtual IList<OtherLanguageSpoken> OtherLanguagesSpoken { get; set; }

        #endregion
    }
}
