/*
 * Maps GarralinPatient onto VA_PATIENT as a read-only entity and renames its address and zip
 * columns.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class GarralinPatientOverride : IAutoMappingOverride<GarralinPatient>
    {
        public void Override(AutoMapping<GarralinPatient> mapping)
        {
            // Marks the class immutable, so NHibernate issues no UPDATE for changes made to loaded
            // instances.
            mapping.ReadOnly();
            mapping.Map(x => x.Street1).Column("STREET_ADDRESS_LINE_1");
            mapping.Map(x => x.Street2).Column("STREET_ADDRESS_LINE_2");
            mapping.Map(x => x.Street3).Column("STREET_ADDRESS_LINE_3");
            // ZipCode reads ZIP4, not a column named after the property.
            mapping.Map(x => x.ZipCode).Column("ZIP4");

            mapping.Table("VA_PATIENT");
        }
    }
}
