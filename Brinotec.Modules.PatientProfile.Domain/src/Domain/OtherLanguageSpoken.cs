using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// A language the patient speaks besides the primary one; its id is "languagesEntryId||languageId".
    /// </summary>
    public class OtherLanguageSpoken : Entity<string>
    {
        public virtual PatientLanguagesEntry PatientLanguagesEntry { get; set; }

        public virtual Languages OtherLanguage { get; set; }
    }
}
