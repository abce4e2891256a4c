/*
 * Maps PreviousCommunityModel to its own table and links each row to the community of residence it
 * records.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PreviousCommunityOverride : IAutoMappingOverride<PreviousCommunityModel>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PreviousCommunityModel> mapping)
        {
            mapping.Table("PREVIOUS_COMMUNITY_9000001C9000001_51");
            // A community key with no matching row leaves Community null rather than raising an
            // error.
            mapping.References(x => x.Community).Column("COMMUNITY_OF_RESIDENCE").NotFound.Ignore();
        }
    }
}
