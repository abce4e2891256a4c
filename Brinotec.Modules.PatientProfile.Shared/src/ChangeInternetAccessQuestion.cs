/*
 * Message updating the patient's internet access answers: email, whether the patient can access
 * the internet, the question date, access methods, preferred reminder method and an optional
 * generic-information flag.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Internet Access")]
    public class ChangeInternetAccessQuestion : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string EmailAddress { get; set; }

        public bool InternetAccessQuestionCanYouAccessTheInternet { get; set; }

        public DateTime InternetAccessQuestionInternetAccessQuestionDate { get; set; }

        /// <summary>
        /// A list, so several access methods can be sent at once; null and an empty list are
        /// distinct values.
        /// </summary>
        public List<string> InternetAccessQuestionInternetAccessMethod { get; set; }

        public string PreferredReminderMethodId { get; set; }

        public bool? SendGenericInformation { get; set; }
    }
}
