/*
 * Maps restricted health information records to the Restricted_Health_Information table. Each
 * record points to a patient and a status. It keeps an audit trail for the pending, approved, not
 * approved, revoked and EIE stages: a date, an official where one applies, and the date and user
 * of each entry.
 */
using FluentNHibernate;
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Common.Models;
using System.ComponentModel.Design;
using RestrictedHealthInformation = Brinotec.Modules.PatientProfile.Domain.Domain.RestrictedHealthInformation;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class RestrictedHealthInformationMap : ClassMap<RestrictedHealthInformation>
    {
        public RestrictedHealthInformationMap()
        {
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
            Map(x => x.ReasonForRhi).Column("RESTRICTED_HEALTH_INFORMATION");
            // Fetch.Select loads the referenced row with its own query instead of a join.
            // NotFound.Ignore leaves the property null, rather than throwing, when STATUS_CODE
            // matches no row.
            References(x => x.Status).Column("STATUS_CODE").Fetch.Select().NotFound.Ignore();
            // Patient keeps the default fetch but also ignores a missing row, so a dangling
            // PATIENT value gives a null Patient.
            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            // Every date column here goes through CacheDateType, so that type decides how the
            // dates are stored.
            Map(x => x.PendingDate).Column("PENDING_DATE").CustomType<CacheDateType>();
            Map(x => x.PendingEnterdUpdatedDate).Column("PENDING_ENTEREDUPDATED_DATE").CustomType<CacheDateType>();
            References(x => x.PendingEnterdUpdatedBy).Column("PENDING_ENTEREDUPDATED_BY").Fetch.Select().NotFound.Ignore();
            Map(x => x.ApprovedDate).Column("APPROVED_DATE").CustomType<CacheDateType>();
            // The officials are plain columns and not references, unlike the entered/updated-by
            // users, which resolve to entities.
            Map(x => x.ApprovedOfficial).Column("APPROVING_OFFICIAL");
            Map(x => x.ApprovedEnterdUpdatedDate).Column("APPROVAL_ENTEREDUPDATED_DATE").CustomType<CacheDateType>();
            References(x => x.ApprovedEnterdUpdatedBy).Column("APPROVAL_ENTEREDUPDATED_BY").Fetch.Select().NotFound.Ignore();
            Map(x => x.NotApprovedDate).Column("NOT_APPROVED_DATE").CustomType<CacheDateType>();
            Map(x => x.NotApprovedOfficial).Column("NOT_APPROVED_OFFICIAL");
            Map(x => x.NotApprovedEnterdUpdatedDate).Column("NOT_APPROVED_ENTEREDUPDD_DT").CustomType<CacheDateType>();
            References(x => x.NotApprovedEnterdUpdatedBy).Column("NOT_APPROVED_ENTEREDUPDD_BY").Fetch.Select().NotFound.Ignore();
            Map(x => x.RevokedDate).Column("REVOKED_DATE").CustomType<CacheDateType>();
            Map(x => x.RevokedOfficial).Column("REVOKED_OFFICIAL");
            Map(x => x.RevokedEnterdUpdatedDate).Column("REVOKE_ENTEREDUPDATED_DATE").CustomType<CacheDateType>();
            References(x => x.RevokedEnterdUpdatedBy).Column("REVOKE_ENTEREDUPDATED_BY").Fetch.Select().NotFound.Ignore();
            Map(x => x.EieEnterdUpdatedDate).Column("EIE_ENTEREDUPDATED_DATE").CustomType<CacheDateType>();
            References(x => x.EieEnterdUpdatedBy).Column("EIE_ENTEREDUPDATED_BY").Fetch.Select().NotFound.Ignore();
            Table("Restricted_Health_Information");
        }
    }
}
