/*
 * Overrides the automapping of WardLocationConfiguration onto WARD_LOCATION, the same table that
 * WardLocationOverride maps for WardLocation. This mapping covers the full set of ward fields, the
 * two dated child collections and the ward definition. Several bed-count columns are read-only, so
 * NHibernate loads them but never writes them back.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;
using NHibernate.Type;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class WardLocationConfigurationOverride : IAutoMappingOverride<WardLocationConfiguration>
    {
        public void Override(AutoMapping<WardLocationConfiguration> mapper)
        {
            mapper.Table("WARD_LOCATION");
            mapper.Id(x => x.ID).Column("ROWID");

			mapper.Map(x => x.Name).Column("NAME");
			mapper.Map(x => x.BedSection).Column("BEDSECTION");
			mapper.Map(x => x.RaiMdsWard).Column("RAIMDS_WARD").CustomType<ZeroOneType>();
			mapper.Map(x => x.PrintWardOnWristband).Column("PRINT_WARD_ON_WRISTBAND").CustomType<YesNoType>();
			mapper.Map(x => x.FyTarget).Column("FY_TARGET");
			mapper.Map(x => x.Terminal).Column("TERMINAL");
			mapper.Map(x => x.PrimaryLocation).Column("PRIMARY_LOCATION");
			mapper.Map(x => x.IntermediateMedicine).Column("INTERMEDIATE_MEDICINE__LTC").CustomType<ZeroOneType>();
			mapper.Map(x => x.GlOrder).Column("GL_ORDER");
			mapper.Map(x => x.GlHeader).Column("GL_HEADER");
			// ReadOnly keeps this column out of INSERT and UPDATE statements, so its value only
			// ever comes from the database.
			mapper.Map(x => x.CurrentlyOutOfService).Column("CURRENTLY_OUTOFSERVICE").ReadOnly().CustomType<ZeroOneType>();

			// Each reference below resolves to null when its key points at a row that does not
			// exist.
			mapper.References(x => x.Specialty).Column("SPECIALTY").NotFound.Ignore();
            mapper.References(x => x.Division).Column("DIVISION").NotFound.Ignore();
            mapper.References(x => x.Service).Column("SERVICE").NotFound.Ignore();
            mapper.References(x => x.SeriouslyIll).Column("SERIOUSLY_ILL").NotFound.Ignore();
            mapper.References(x => x.HospitalLocationFilePointer).Column("HOSPITAL_LOCATION_FILE_POINTER").NotFound.Ignore();
            mapper.References(x => x.NServ).Column("NSERV").NotFound.Ignore();

			// Both child collections join on WARD_LOCATION in the child table and load eagerly
			// with the ward. They are read and set through the camel-case backing field rather
			// than the property.
			mapper.HasMany(x => x.AuthorizedBedsDate)
				.KeyColumn("WARD_LOCATION")
				.Not.LazyLoad()
				.Access.CamelCaseField();

            mapper.HasMany(x => x.OutOfServiceDate)
                .KeyColumn("WARD_LOCATION")
                .Not.LazyLoad()
                .Access.CamelCaseField();

			mapper.Map(x => x.BedsOutOfService).Column("BEDS_OUTOFSERVICE").ReadOnly();
			mapper.Map(x => x.AuthorizedBeds).Column("AUTHORIZED_BEDS").ReadOnly();
			mapper.Map(x => x.OperatingBeds).Column("OPERATING_BEDS").ReadOnly();

            // Beds is linked through the same join table that WardsWhichCanAssignOverride maps as
            // its own entity, and it stays unloaded until first accessed.
            mapper.HasManyToMany(x => x.Beds)
                .Table("WARDS_WHICH_CAN_ASSIGN_405_4C405_41")
                .ParentKeyColumn("WARDS_WHICH_CAN_ASSIGN")
                .ChildKeyColumn("ROOMBED")
                .Access.CamelCaseField()
                .LazyLoad();

            mapper.HasOne(x => x.WardDefinition);
        }
    }
}
