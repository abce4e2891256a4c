/*
 * Maps Insurer onto the INSURER table, naming every column explicitly rather than leaving it to
 * the automapping convention. Text columns go through the custom NullStringType. Lookup values are
 * many-to-one references that tolerate missing rows, and the four requirement flags are stored as
 * Y/N characters.
 */
namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.NHIbernateExtensions;

    using NHibernate.Type;

    /// <summary>
    /// The insurer override.
    /// </summary>
    public class InsurerOverride : IAutoMappingOverride<Insurer>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<Insurer> mapping)
        {
            mapping.Table("INSURER");

            // The IEN key is assigned by the database identity column, so NHibernate must issue
            // the INSERT as soon as a new insurer is saved in order to learn its key.
            mapping.Id(x => x.ID).Column("IEN").GeneratedBy.Identity();
            mapping.Map(x => x.Name).Column("NAME").CustomType<NullStringType>();
            mapping.Map(x => x.LongName).Column("LONG_NAME").CustomType<NullStringType>();
            mapping.Map(x => x.Phone).Column("PHONE").CustomType<NullStringType>();
            mapping.Map(x => x.ContactPerson).Column("CONTACT_PERSON").CustomType<NullStringType>();
            // Each NotFound.Ignore reference yields null when its code has no row in the lookup
            // table, so a stale code does not stop the insurer from loading.
            mapping.References(x => x.InsurerType).Column("INSURER_TYPE").NotFound.Ignore();
            mapping.Map(x => x.Street).Column("STREET").CustomType<NullStringType>();
            mapping.Map( x => x.City).Column("CITY").CustomType<NullStringType>();
            mapping.References(x => x.State).Column("STATE").NotFound.Ignore();
            mapping.Map(x => x.Zip).Column("ZIP").CustomType<NullStringType>();
            mapping.Map(x => x.BillingOffice).Column("BILLING_OFFICE").CustomType<NullStringType>();
            mapping.Map(x => x.BillingStreet).Column("BILLING_STREET").CustomType<NullStringType>();
            mapping.Map(x => x.BillingCity).Column("BILLING_CITY").CustomType<NullStringType>();
            mapping.References(x => x.BillingState).Column("BILLING_STATE").NotFound.Ignore();
            mapping.Map(x => x.BillingZip).Column("BILLING_ZIP").CustomType<NullStringType>();
            mapping.References(x => x.Status).Column("STATUS").NotFound.Ignore();
            mapping.References(x => x.ScreenDisplay).Column("SCREEN_DISPLAY").NotFound.Ignore();
            // YesNoType stores true as 'Y' and false as 'N', so these flag columns must hold those
            // characters.
            mapping.Map(x => x.NetworkProvider).CustomType<YesNoType>().Column("NETWORK_PROVIDER");
            mapping.Map(x => x.MedicaidCoverageRequired).CustomType<YesNoType>().Column("MEDICAID_COVERAGE_REQUIRED");
            mapping.Map(x => x.MedicaidRateCodeRequired).CustomType<YesNoType>().Column("MEDICAID_RATE_CODE_REQUIRED");
            mapping.Map(x => x.PlanNameRequired).CustomType<YesNoType>().Column("PLAN_NAME_REQUIRED");
            mapping.References(x => x.RxBillingStatus).Column("RX_BILLING_STATUS").NotFound.Ignore();
            mapping.References(x => x.TypeOfInsurer).Column("TYPE_OF_INSURER").NotFound.Ignore();
            mapping.Map(x => x.Mnemonic).Column("MNEMONIC").CustomType<NullStringType>();
            // The trailing underscore is part of the column name and must match the table exactly.
            mapping.Map(x => x.FederalTaxId).Column("FEDERAL_TAX_ID_").CustomType<NullStringType>();
            // DisplayName has no column and is left out of every select, insert and update.
            mapping.IgnoreProperty(x => x.DisplayName);
        }
    }
}
