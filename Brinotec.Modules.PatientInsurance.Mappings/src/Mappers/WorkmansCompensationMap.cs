/*
 * Maps a workers' compensation record that takes its key from a patient and owns its injury
 * entries. Also maps a Medicare signature-obtained date row whose id comes from a custom generator
 * keyed by its parent property.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class WorkmansCompensationMap : ClassMap<WorkmansCompensation>
    {
        public WorkmansCompensationMap()
        {
            // The id is copied from Patient, which must be set before saving.
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Patient");
            References(x => x.Patient).Column("NAME").NotFound.Ignore();
            // Entries are saved and updated along with the parent, while the inverse setting
            // leaves the WORKMANS_COMPENSATION key to the entry side.
            HasMany(x => x.WorkmansCompensationInjuryEntries).KeyColumn("WORKMANS_COMPENSATION").Inverse().Cascade.SaveUpdate();
            Table("WORKMANS_COMPENSATION");

        }
    }

    public sealed class ImpMsgFormMcrSigObtainedMap : ClassMap<ImpMsgFormMcrSigObtained>
    {
        public ImpMsgFormMcrSigObtainedMap()
        {
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "PatientMedicareEligible"));
            Map(x => x.SigObtained).Column("IMP_MSG_FORM_MCR_SIG_OBTAINED").CustomType<CacheDateType>();
            // Unlike the other references, this one lacks NotFound.Ignore, so a dangling key is
            // not loaded as null.
            References(x => x.PatientMedicareEligible).Column("Medicare_Eligible");
            Table("IMP_MSG_FORM_MCR_SIG_OBTAINED_9000003C9000003_01201");
        }
    }
}
