namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using System;
    using Common.Models;
    using Domain.Domain;
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using Models;

    public class PatientRailroadEligibleMap : ClassMap<PatientRailroadEligible>
    {
        public PatientRailroadEligibleMap()
        {
            // The id is copied from the Patient reference's id, so Patient must be set before the
            // object is saved.
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Patient");

            Map(x => x.Number).Column("RAILROAD_NUMBER");
            Map(x => x.Updated).Column("DATE_OF_LAST_UPDATE").CustomType<CacheDateType>();
            Map(x => x.PrimaryCareProvider).Column("PRIMARY_CARE_PROVIDER");
            Map(x => x.CardOnFile).Column("RR_CARD_COPY_ON_FILE").CustomType<NHibernate.Type.YesNoType>();
            Map(x => x.CardFilingDate).Column("DATE_RR_CC_WAS_OBTAINED").CustomType<CacheDateType>();
            Map(x => x.RailroadName).Column("RAILROAD_NAME");
            Map(x => x.RailroadDateOfBirth).Column("RAILROAD_DATE_OF_BIRTH").CustomType<CacheDateType>();

            References(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();
            References(x => x.Insurer).Column("INSURER_POINTER").Fetch.Select().NotFound.Ignore();
            References(x => x.Prefix).Column("PREFIX").Fetch.Select().NotFound.Ignore();
            References(x => x.Beneficiary).Column("QMBSLMB").Fetch.Select().NotFound.Ignore();

            // Children load on first access with the newest ELIG__DATE first. The link is held in
            // the child's RAILROAD_ELIGIBLE column, and a child dropped from the bag has its row
            // deleted.
            HasMany(x => x.RailroadEligiblities).AsBag().KeyColumn("RAILROAD_ELIGIBLE")
                .LazyLoad()
                .Inverse()
                .Cascade.AllDeleteOrphan()
                .OrderBy("ELIG__DATE DESC");

            
            Table("RAILROAD_ELIGIBLE");
        }
    }
}
