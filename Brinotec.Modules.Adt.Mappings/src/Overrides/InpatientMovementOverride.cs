/*
 * Maps the inpatient movement entity onto the PATIENT_MOVEMENT table, replacing the automapped
 * column names with explicit ones. Fluent NHibernate passes the entity's automapping to Override,
 * which sets the table and the RowId key, maps the scalar columns, and links eleven lookup or
 * person entities as many-to-one references.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class InpatientMovementOverride : IAutoMappingOverride<InpatientMovement>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<InpatientMovement> mapper)
        {
            mapper.Table("PATIENT_MOVEMENT");

            mapper.Id(x => x.ID).Column("RowId");
            // The two date columns are read and written through custom user types from the
            // infrastructure extensions, so their conversion comes from those types and not from
            // the default mapping for the property's type.
            mapper.Map(x => x.Datetime).Column("DATETIME").CustomType(typeof(CacheDateTimeType));
            mapper.Map(x => x.LengthOfStay).Column("LENGTH_OF_STAY");
            mapper.Map(x => x.EnteredOn).Column("ENTERED_ON").CustomType(typeof(CacheDateType));
            mapper.Map(x => x.ReferringProvider).Column("REFERRING_PROVIDER");
            mapper.Map(x => x.AdmissionOrCheckinMovement).Column("ADMISSIONCHECKIN_MOVEMENT");
            mapper.Map(x=>x.Diagnosis).Column("DIAGNOSIS");
            mapper.Map(x=>x.WardAtDischarge).Column("WARD_AT_DISCHARGE");
            mapper.Map(x=>x.RoomBed).Column("ROOMBED");
            mapper.Map(x=>x.RoomBedName).Column("ROOMBED_NAME");
            
            
            // Each reference keeps a foreign key in the named column. NotFound.Ignore makes
            // NHibernate load the property as null when that key matches no existing row, instead
            // of throwing an exception while loading the movement.
            mapper.References(x => x.TransactionType).Column("Transaction_02").NotFound.Ignore();
            mapper.References(x => x.TypeOfMovement).Column("TYPE_OF_MOVEMENT").NotFound.Ignore();
            mapper.References(x => x.TransferFacility).Column("TRANSFER_FACILITY").NotFound.Ignore();
            mapper.References(x => x.WardLocation).Column("WARD_LOCATION").NotFound.Ignore();       
            mapper.References(x => x.FacilityTreatingSpecialty).Column("FACILITY_TREATING_SPECIALTY").NotFound.Ignore();
            mapper.References(x => x.PrimaryPhysician).Column("PRIMARY_PHYSICIAN").NotFound.Ignore();
            mapper.References(x => x.AdmittingProvider).Column("ADMITTING_PROVIDER").NotFound.Ignore();
            mapper.References(x => x.AttendingPhysician).Column("ATTENDING_PHYSICIAN").NotFound.Ignore();
            mapper.References(x => x.EnteredBy).Column("ENTERED_BY").NotFound.Ignore();
            mapper.References(x => x.LastEditedBy).Column("LAST_EDITED_BY").NotFound.Ignore();
            mapper.References(x => x.Disposition).Column("DISPOSITION").NotFound.Ignore();
        }
    }
}
