/*
 * Maps RoomBed onto the ROOMBED table. It links each bed to its description, its out-of-service
 * date rows and its wards through a join table.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class RoomBedOverride : IAutoMappingOverride<RoomBed>
    {
        public void Override(AutoMapping<RoomBed> mapping)
        {
            mapping.Table("ROOMBED");
            mapping.Map(x => x.Name).Column("Name");
            // The DESCRIPTION column is a foreign key, and with NotFound.Ignore a value matching
            // no description row loads as null instead of failing.
            mapping.References(x => x.Description).Column("DESCRIPTION").NotFound.Ignore();
            mapping.Map(x => x.CurrentlyOutOfService).Column("CURRENTLY_OUTOFSERVICE").CustomType<ZeroOneType>();
            mapping.Map(x => x.BedPhone).Column("BED_PHONE");
            // Child rows point back to this bed through their ROOMBED column. NHibernate fills the
            // camel-case backing field directly and loads it only on first access.
            mapping.HasMany(x => x.OutOfServiceDates).KeyColumn("ROOMBED").Access.CamelCaseField().LazyLoad();
            // Wards are linked through the named join table, where ROOMBED holds this bed's key
            // and WARDS_WHICH_CAN_ASSIGN holds each ward's key.
            mapping.HasManyToMany(x => x.Wards).Table("WARDS_WHICH_CAN_ASSIGN_405_4C405_41").ParentKeyColumn("ROOMBED").ChildKeyColumn("WARDS_WHICH_CAN_ASSIGN").Access.CamelCaseField().LazyLoad();
        }
    }
}
