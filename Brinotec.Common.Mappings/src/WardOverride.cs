/*
 * Maps Ward onto WARD_LOCATION keyed by ROWID, and fills two extra properties from a ward
 * definition table through SQL subqueries rather than through columns.
 */
namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.NHIbernateExtensions;

    /// <summary>
    /// The ward override.
    /// </summary>
    public class WardOverride : IAutoMappingOverride<Ward>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapper">
        /// The mapper.
        /// </param>
        public void Override(AutoMapping<Ward> mapper)
        {
            mapper.Table("WARD_LOCATION");
            mapper.Id(x => x.ID).Column("ROWID");
            mapper.Map(x => x.HospitalLocation).Column("HOSPITAL_LOCATION_FILE_POINTER");
            mapper.References(x => x.Division).Column("DIVISION").NotFound.Ignore();

            // Formula properties are read-only: each load runs the subquery matching this ward's
            // ROWID to wd.WARD_NAME, gives null when no definition row exists, and never writes
            // the value back.
            mapper.Map(x => x.Abbreviation).Formula("(select wd.ABBREVIATION from bmw.GARRALIN_WARD_DEFINITION wd where ROWID = wd.WARD_NAME)").CustomType<string>();
            mapper.Map(x => x.CurrentlyOutOfService).Formula("(select wd.INACTIVE from bmw.GARRALIN_WARD_DEFINITION wd where ROWID = wd.WARD_NAME)")
                .CustomType<InactiveActiveType>();
        }
    }
}
