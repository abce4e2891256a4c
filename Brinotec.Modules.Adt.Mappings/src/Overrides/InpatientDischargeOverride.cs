/*
 * Maps InpatientDischarge onto the same PATIENT_MOVEMENT table as admissions but with no row
 * filter, so any movement row can be loaded by its RowId. Lookups are references whose missing
 * targets load as null.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class InpatientDischargeOverride : IAutoMappingOverride<InpatientDischarge>
    {
        public void Override(AutoMapping<InpatientDischarge> mapper)
        {
            mapper.Table("PATIENT_MOVEMENT");

            mapper.Id(x => x.ID).Column("RowId");

            // DATETIME is converted here through CacheDateType, unlike the CacheDateTimeType used
            // for the same column in the admission mapping.
            mapper.Map(x => x.Datetime)
            .Column("DATETIME")
            .CustomType<CacheDateType>();

            mapper.Map(x => x.LengthOfStay)
            .Column("LENGTH_OF_STAY");

            mapper.Map(x => x.EnteredOn)
            .Column("ENTERED_ON")
            .CustomType<CacheDateType>();

            // Holds the raw id of the stay's admission row rather than a reference, linking back
            // to the row that the admission mapping loads.
            mapper.Map(x => x.AdmissionOrCheckinMovement)
            .Column("ADMISSIONCHECKIN_MOVEMENT");

            mapper.References(x => x.TransferFacility)
            .Column("TRANSFER_FACILITY")
            .NotFound.Ignore();

            mapper.References(x => x.TypeOfMovement)
            .Column("TYPE_OF_MOVEMENT")
            .NotFound.Ignore();

            mapper.References(x => x.WardLocation)
            .Column("WARD_LOCATION")
            .NotFound.Ignore();

            mapper.References(x => x.RoomBed)
            .Column("ROOMBED")
            .NotFound.Ignore();

            mapper.References(x => x.EnteredBy)
            .Column("ENTERED_BY")
            .NotFound.Ignore();

            mapper.References(x => x.LastEditedBy)
            .Column("LAST_EDITED_BY")
            .NotFound.Ignore();
        }
    }
}
