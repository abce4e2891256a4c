/*
 * Maps WardLocation onto WARD_LOCATION as a narrower view than WardLocationConfiguration. It
 * covers the name, the out-of-service flag, the lookup references and the assignable beds, but not
 * the bed counts or the dated collections.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;
using NHibernate.Type;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class WardLocationOverride : IAutoMappingOverride<WardLocation>
    {
        public void Override(AutoMapping<WardLocation> mapper)
        {
            mapper.Table("WARD_LOCATION");
            mapper.Id(x => x.ID).Column("ROWID");
            
            mapper.Map(x => x.Name).Column("NAME");
			// Because this is read-only, saving a WardLocation never writes this flag.
			mapper.Map(x => x.CurrentlyOutOfService).Column("CURRENTLY_OUTOFSERVICE").ReadOnly().CustomType<ZeroOneType>();
            mapper.References(x => x.Specialty).Column("SPECIALTY").NotFound.Ignore();
            mapper.References(x => x.Division).Column("DIVISION").NotFound.Ignore();
            mapper.References(x => x.Service).Column("SERVICE").NotFound.Ignore();
            mapper.References(x => x.SeriouslyIll).Column("SERIOUSLY_ILL").NotFound.Ignore();
            mapper.References(x => x.HospitalLocationFilePointer).Column("HOSPITAL_LOCATION_FILE_POINTER").NotFound.Ignore();

            // Uses the same join table and keys as Beds in the configuration mapping, so both
            // types see the same ward-to-bed rows. The set loads lazily through the backing field.
            mapper.HasManyToMany(x => x.Beds)
                .Table("WARDS_WHICH_CAN_ASSIGN_405_4C405_41")
                .ParentKeyColumn("WARDS_WHICH_CAN_ASSIGN")
                .ChildKeyColumn("ROOMBED")
                .Access.CamelCaseField()
                .LazyLoad();
        }
    }
}
