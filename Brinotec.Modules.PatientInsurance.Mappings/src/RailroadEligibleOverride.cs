/*
 * Maps the read-only RailroadEligible record: card-on-file details, beneficiary, prefix and
 * insurer lookups, and its eligibility rows.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class RailroadEligibleOverride : IAutoMappingOverride<RailroadEligible>
    {
        public void Override(AutoMapping<RailroadEligible> mapping) {
            mapping.ReadOnly();

            mapping.Map(x => x.RailroadCardCopyOnFile).Column("RR_CARD_COPY_ON_FILE");
            mapping.Map(x => x.DateRailroadCcWasObtained).Column("DATE_RR_CC_WAS_OBTAINED");
            // Beneficiary comes from QMBSLMB and loads as null if that code matches no row.
            mapping.References(x => x.Beneficiary).Column("QMBSLMB").NotFound.Ignore();
            // Prefix uses a convention-derived column.
            mapping.References(x => x.Prefix).NotFound.Ignore();
            mapping.References<Insurer>(x => x.Insurer).Column("INSURER_POINTER").NotFound.Ignore();

            // Eligibilities are child rows keyed by RAILROAD_ELIGIBLE; NHibernate fills the
            // camel-cased backing field instead of calling the property.
            mapping.HasMany(x => x.Eligibilities).KeyColumn("RAILROAD_ELIGIBLE").Access.CamelCaseField();
        }
    }
}
