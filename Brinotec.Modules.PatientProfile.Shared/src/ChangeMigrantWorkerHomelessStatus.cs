/*
 * Message setting the patient's migrant worker and homeless status, each given as a status id, a
 * type id and the date the question was asked.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Migrant Worker and Homeless Status")]
    public class ChangeMigrantWorkerHomelessStatus : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string MigrantWorkerStatusId { get; set; }

        public string MigrantWorkerTypeId { get; set; }

        /// <summary>
        /// Both question dates are non-nullable, so an omitted one arrives as DateTime.MinValue.
        /// </summary>
        public DateTime MigrantWorkerQuestionDate { get; set; }

        public string HomelessStatusId { get; set; }

        public string HomelessTypeId { get; set; }

        public DateTime HomelessStatusQuestionDate { get; set; }
    }
}
