/*
 * Customizes how FluentNHibernate automapping stores MaritalStatus, and leaves every other
 * convention in place.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class MaritalStatusOverride : IAutoMappingOverride<MaritalStatus>
    {
        public void Override(AutoMapping<MaritalStatus> mapping)
        {
            // Only the column name changes here; the property's type and other settings still come
            // from automapping.
            mapping.Map(x => x.Code).Column("HL7_CODE");
        }
    }
}
