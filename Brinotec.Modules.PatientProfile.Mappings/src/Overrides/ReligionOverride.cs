/*
 * Maps the Religion entity's Code property to the ABBREVIATION column; all other columns and the
 * table name follow the automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class ReligionOverride : IAutoMappingOverride<Religion>
    {
        public void Override(AutoMapping<Religion> mapping)
        {
            mapping.Map(x => x.Code).Column("ABBREVIATION");
        }
    }
}
