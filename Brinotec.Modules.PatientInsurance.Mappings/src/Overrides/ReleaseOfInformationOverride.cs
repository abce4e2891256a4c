/*
 * Points the ReleaseOfInformation automapping at its table and stores ReleaseOfInformationDate in
 * the RELEASE_OF_INFORMATION column rather than the conventional name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class ReleaseOfInformationOverride : IAutoMappingOverride<ReleaseOfInformation>
    {
        public void Override(AutoMapping<ReleaseOfInformation> mapping)
        {
            mapping.Table("RELEASE_OF_INFORMATION_9000001C9000001_03601");
            // A missing patient row loads as null.
            mapping.References(x => x.Patient).NotFound.Ignore();
            mapping.Map(a => a.ReleaseOfInformationDate).Column("RELEASE_OF_INFORMATION");
        }
    }
}
