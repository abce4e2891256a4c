/*
 * Maps the OtherTribes entity to an explicitly named table and links each row to the tribe record
 * it names, leaving all other mappings to automapping.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;


namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class OtherTribeOverride : IAutoMappingOverride<OtherTribes>
    {
        public void Override(AutoMapping<OtherTribes> mapping)
        {
            mapping.Table("OTHER_TRIBE_9000001C9000001_43");
            // A missing tribe row yields null instead of an exception. The tribe is loaded with a
            // separate select, and NHibernate never writes this column through the reference.
            mapping.References(x => x.OtherTribe).Column("OTHER_TRIBE").NotFound.Ignore().Fetch.Select().ReadOnly();
        }
    }
}
