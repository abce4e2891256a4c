/*
 * Maps a patient's ethnicity entries, each tying a patient to an ethnicity and a collection
 * method, with a row key from a custom generator that is fed two key properties.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class EthnicityInformationMap : ClassMap<EthnicityInformationEntity>
    {
        public EthnicityInformationMap()
        {
            // The generator receives Patient and Ethnicity as its two key properties; IEN is
            // mapped separately below and is not one of its parameters.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIdentityGenerator>(m =>
            {
                m.AddParam("key1Property", "Patient").AddParam("key2Property", "Ethnicity");
            });
            Map(x => x.IEN).Column("IEN");

            References(x => x.Patient).Column("VA_PATIENT").NotFound.Ignore();
            References(x => x.Ethnicity).Column("ETHNICITY_INFORMATION").NotFound.Ignore().Fetch.Select();
            References(x => x.EthnicityCollectionMethod).Column("METHOD_OF_COLLECTION").NotFound.Ignore().Fetch.Select();
            
            Table("ETHNICITY_INFORMATION_2C2_06");
        }
    }
}
