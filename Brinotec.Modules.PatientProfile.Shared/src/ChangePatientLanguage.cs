/*
 * Message setting the patient's languages: entry date, primary and preferred language, English
 * proficiency, interpreter requirement and a list of other languages.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Languages")]
    public class ChangePatientLanguage : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public DateTime? LanguagesEntryDate { get; set; }

        public string PrimaryLanguageId { get; set; }

        public string PreferredLanguageId { get; set; }

        public string EnglishProficiencyId { get; set; }

        public string InterpreterRequiredId { get; set; }

        /// <summary>
        /// A list, so any number of other languages can be sent; null and an empty list are
        /// distinct values.
        /// </summary>
        public List<string> OtherLanguageList { get; set; }
    }
}
