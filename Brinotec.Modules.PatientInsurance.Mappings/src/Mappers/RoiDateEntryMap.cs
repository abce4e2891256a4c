namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using Domain.Domain;
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;

    public sealed class RoiDateEntryMap : ClassMap<RoiDateEntry>
    {
        public RoiDateEntryMap()
        {
            // Ids come from CompositeIncrementGenerator, keyed on the Patient property with IEN as
            // the max column.
            Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy.Custom(typeof(CompositeIncrementGenerator), m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Patient"));

            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();               
            Map(x => x.ReleaseOfInformationDate).Column("RELEASE_OF_INFORMATION").CustomType<CacheDateType>();

            Table("RELEASE_OF_INFORMATION_9000001C9000001_03601");
        }
    }
}
