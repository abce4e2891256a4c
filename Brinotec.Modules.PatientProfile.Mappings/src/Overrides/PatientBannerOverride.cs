/*
 * Maps PatientBanner onto the AG_PATIENT_SEARCH_VIEW view and adds flags computed by correlated
 * SQL subqueries that match on the view's RowId. Each formula runs inside the select that loads
 * the banner, so those properties are only read, never written. Health record numbers load eagerly
 * with the banner, and four properties are kept out of the mapping. Name and Version supply the
 * view name and a version for IViewDefinition.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientBannerOverride : IAutoMappingOverride<PatientBanner>, IViewDefinition
    {

        public void Override(AutoMapping<PatientBanner> mapping)
        {
            mapping.Table("AG_PATIENT_SEARCH_VIEW");
            mapping.Schema("BMW_BSF_VW");

            mapping.IgnoreProperty(x => x.HealthRecordNumber);
            mapping.IgnoreProperty(x => x.HealthRecordStatus);
            mapping.IgnoreProperty(x => x.MbiNumber);
            mapping.IgnoreProperty(x => x.DisplayName);

            mapping.Map(x => x.Sensitive).Formula("(select dg.SECURITY_LEVEL from BMW.DG_SECURITY_LOG dg where dg.PATIENT_NAME=RowId)").CustomType<ZeroOneType>();
            // The subquery counts this patient's rows with STATUS_CODE 'A'; two such rows give 2.
            // With none, the grouped query returns no row, so the value is NULL.
            mapping.Map(x => x.Rhi)
            .Formula("( select count(1) from BMW.restricted_health_information rhi where rhi.Patient=RowId and rhi.STATUS_CODE = 'A' group by rhi.Patient )")
            .CustomType<ZeroOneType>();
            mapping.Map(x => x.HasFlags).Formula("(select prf.HAS_FLAGS from BMW_BSF_VW.AG_PATIENT_FLAG_VIEW prf where prf.PATIENT=RowId)").CustomType<ZeroOneType>();

            mapping.References(x => x.PrimaryCareProvider)
                .NotFound.Ignore();

            // NHibernate fills this collection through its camel-case backing field, for example
            // healthRecordNumbers, instead of through the property.
            mapping.HasMany(x => x.HealthRecordNumbers)
                .KeyColumn("PATIENT")
                .Access.CamelCaseField().Not
                .LazyLoad();

            mapping.Map(x => x.DateOfBirth).CustomType<CacheDateType>();
            mapping.Map(x => x.ResidencePhone).Column("RESIDENCE_PHONE");
            mapping.Map(x => x.CurrentAdmissionId).Column("CURRENT_ADMISSION");

            mapping.References(x => x.EligibilityStatus)
                .NotFound.Ignore();

            mapping.Map(x => x.WardLocation).CustomType<NullStringType>();
            mapping.Map(x => x.DateOfLastUpdate).Column("DATE_OF_LAST_REG__UPDATE");
        }

        public string Name { get { return "AG_PATIENT_SEARCH_VIEW"; } }

        public Version Version { get { return new Version(3, 0, 0); } }
    }
}
