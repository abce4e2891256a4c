/*
 * Maps ward locations to WARD_LOCATION, with a key that the database generates, scalar columns and
 * several many-to-one lookups. The location's one-to-one WardDefinition cascades saves, so a new
 * location and its definition can be saved together, and the definition then takes this location's
 * key. Beds is stored in the same link table that WardsWhichCanAssignEntityMap maps as an entity.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Infrastructure.NHIbernateExtensions;
using NHibernate.Type;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    public class WardLocationEntityMap : ClassMap<WardLocationEntity>
    {
        public WardLocationEntityMap()
        {
            Table(@"WARD_LOCATION");
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.Name).Column("NAME");
            Map(x => x.BedSection).Column("BEDSECTION");
            Map(x => x.RaiMdsWard).Column("RAIMDS_WARD").CustomType(typeof(ZeroOneType));
            // NHibernate's YesNoType stores this boolean as a Y or N character, unlike the
            // ZeroOneType columns around it.
            Map(x => x.PrintWardOnWristband).Column("PRINT_WARD_ON_WRISTBAND").CustomType(typeof(YesNoType));
            Map(x => x.FyTarget).Column("FY_TARGET");
            Map(x => x.Terminal).Column("TERMINAL");
            Map(x => x.PrimaryLocation).Column("PRIMARY_LOCATION");
            Map(x => x.IntermediateMedicine).Column("INTERMEDIATE_MEDICINE__LTC").CustomType(typeof(ZeroOneType));
            Map(x => x.GlHeader).Column("GL_HEADER");
            Map(x => x.NodeHeader).Column("NODE_HEADER");
            Map(x => x.PrintOrder).Column("GL_ORDER");

            // ReadOnly leaves these columns out of inserts and updates, so values set on the
            // entity are loaded but never written back.
            Map(x => x.CurrentlyOutOfService).Column("CURRENTLY_OUTOFSERVICE").CustomType(typeof(ZeroOneType)).ReadOnly();
            Map(x => x.BedsOutOfService).Column("BEDS_OUTOFSERVICE").ReadOnly();
            Map(x => x.AuthorizedBeds).Column("AUTHORIZED_BEDS").ReadOnly();
            Map(x => x.OperatingBeds).Column("OPERATING_BEDS").ReadOnly();

            Map(x => x.AcuityClass).Column("ACUITY_CLASS").ReadOnly();

            HasOne(x => x.WardDefinition).ForeignKey("WARD_NAME").Cascade.SaveUpdate();
            
            References(x => x.Specialty).Column("SPECIALTY").NotFound.Ignore();
            References(x => x.Division).Column("DIVISION").NotFound.Ignore();
            References(x => x.Service).Column("SERVICE").NotFound.Ignore();
            References(x => x.SeriouslyIll).Column("SERIOUSLY_ILL").NotFound.Ignore();
            // Only this reference cascades saves, so a new HospitalLocation is saved along with
            // the ward. The other lookups must already be persisted.
            References(x => x.HospitalLocation).Column("HOSPITAL_LOCATION_FILE_POINTER").Cascade.SaveUpdate().NotFound.Ignore();
            References(x => x.NServ).Column("NSERV").NotFound.Ignore();

            HasManyToMany(x => x.Beds).Table("WARDS_WHICH_CAN_ASSIGN_405_4C405_41").ParentKeyColumn("WARDS_WHICH_CAN_ASSIGN").ChildKeyColumn("ROOMBED").Cascade.SaveUpdate().LazyLoad().AsBag();
        }
    }
}
