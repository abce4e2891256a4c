/*
 * Maps MandatoryFieldsSite to its table and attaches its RequiredFieldName child collection.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class MandatoryFieldsSiteOverride : IAutoMappingOverride<MandatoryFieldsSite>
    {
        public void Override(AutoMapping<MandatoryFieldsSite> mapping)
        {
            mapping.Table("MANDATORY_FIELDS_SITE_9009061C9009061_11");

            // Facility is a plain value read from REGISTRATION_PARAMETERS, not a reference to
            // another entity.
            mapping.Map(x => x.Facility).Column("REGISTRATION_PARAMETERS");

            // Children point back to their site through a column with the same name as this table.
            // The collection lives in the camel-case backing field and is loaded by a separate
            // SELECT.
            mapping.HasMany(x => x.RequiredFieldName)
                .KeyColumn("MANDATORY_FIELDS_SITE_9009061C9009061_11")
                .Access.CamelCaseField()
                .Fetch.Select();
        }
    }
}
