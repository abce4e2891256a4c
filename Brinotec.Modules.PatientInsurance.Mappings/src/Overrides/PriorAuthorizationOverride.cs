/*
 * Adjusts the automapping of PriorAuthorization to read from a view in the BMW_BSF_VW schema, and
 * reports that view's name and version through IViewDefinition.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class PriorAuthorizationOverride : IAutoMappingOverride<PriorAuthorization>, IViewDefinition
    {
        public const string ViewName = "AG_PRIOR_AUTHORIZATIONS_VIEW";
        public void Override(AutoMapping<PriorAuthorization> mapping)
        {
            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");

            // PatientId exposes the raw PATIENT value, and ReadOnly keeps NHibernate from writing
            // it.
            mapping.Map(x => x.PatientId).Column("PATIENT").ReadOnly();
            mapping.References(x => x.Patient).NotFound.Ignore();

            mapping.References(x => x.AuthorizationType).NotFound.Ignore();
            mapping.References(x => x.InsuranceCompany).NotFound.Ignore();
            mapping.References(x => x.AuthorizationStatus).NotFound.Ignore();
            // Contacts and additional days use the same ENCOUNTER_DATE key column as
            // AdditionalDaysAuthorizedEntityMap. They are read through camel-case backing fields
            // and loaded with separate selects.
            mapping.HasMany(x => x.AuthorizationContacts).KeyColumn("ENCOUNTER_DATE_9000046C9000046_11")
                .Access.CamelCaseField()
                .Fetch.Select();
            mapping.HasMany(x => x.AdditionalDaysAuthorized).KeyColumn("ENCOUNTER_DATE_9000046C9000046_11")
                .Access.CamelCaseField()
                .Fetch.Select();
        }

        public string Name => ViewName;
        /// <summary>
        /// Each read returns a new 3.0.0 instance.
        /// </summary>
        public Version Version => new Version (3, 0, 0);
    }
}
