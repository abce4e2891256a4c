/*
 * Keeps the automapped SexualOrientation entity unchanged, except that Name is stored in the
 * SEXUAL_ORIENTATION column instead of a column named after the property.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class SexualOrientationOverride : IAutoMappingOverride<SexualOrientation>
    {
        public void Override(AutoMapping<SexualOrientation> mapping)
        {
            mapping.Map(x => x.Name)
                .Column("SEXUAL_ORIENTATION");
        }
    }
}
