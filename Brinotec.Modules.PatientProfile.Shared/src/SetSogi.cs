/*
 * Message that sets pronouns, legal sex, gender identity and sexual orientation at once for the
 * patient named by PatientId, each chosen by a reference id. Each item carries its own extra
 * fields: pronouns and gender identity get an Other text, and the fields beside LegalSexId add a
 * document id and an optional effective date. Legal sex, gender identity and sexual orientation
 * each carry a non-nullable entry date that defaults to DateTime.MinValue.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Setting Patient's Pronouns, Legal Sex, Gender Identity and Sexual Orientation")]
    public class SetSogi : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string PronounsId { get; set; }

        public string PronounsOther { get; set; }

        public string LegalSexId { get; set; }

        public string LegalDocumentId { get; set; }

        public DateTime? EffectiveDateLS { get; set; }

        public DateTime DateEnteredLS { get; set; }

        public string GenderIdentityId { get; set; }

        public string GIOther { get; set; }

        public DateTime DateEnteredGI { get; set; }

        public string SexualOrientationId { get; set; }

        public string SOOther { get; set; }

        public DateTime DateEnteredSO { get; set; }
    }
}
