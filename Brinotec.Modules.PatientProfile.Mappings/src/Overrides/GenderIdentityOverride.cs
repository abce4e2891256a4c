/*
 * Adjusts the automapped GenderIdentity so its Name property reads from the GENDER_IDENTITY
 * column; everything else stays as the automapper's conventions set it.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class GenderIdentityOverride : IAutoMappingOverride<GenderIdentity>
    {
        public void Override(AutoMapping<GenderIdentity> mapping)
        {
            mapping.Map(x => x.Name).Column("GENDER_IDENTITY");
        }
    }
}
