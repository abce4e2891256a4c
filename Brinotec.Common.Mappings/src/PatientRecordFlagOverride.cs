/*
 * Maps PatientRecordFlag onto PRF_ASSIGNMENT. It links each row to its patient, reads local and
 * national flag names from separate columns, and converts status and review date through custom
 * types.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Common.Mappings.Overrides
{
    public class PatientRecordFlagOverride : IAutoMappingOverride<PatientRecordFlag>
    {
        public void Override(AutoMapping<PatientRecordFlag> mapping)
        {
            mapping.Table("PRF_ASSIGNMENT");
            // This reference has no NotFound.Ignore, so a PATIENT_NAME key with no matching row is
            // not silently turned into null.
            mapping.References(x => x.Patient).Column("PATIENT_NAME");
            mapping.Map(x => x.LocalFlagName).Column("FLAG_NAME_Local_Flag_NAME");
            mapping.Map(x => x.NationalFlagName).Column("FLAG_NAME_National_Flag_NAME");
            // STATUS surfaces as Active through ZeroOneType. REVIEW_DATE on the next line uses
            // CacheDateTimeType.
            mapping.Map(x => x.Active).Column("STATUS").CustomType(typeof(ZeroOneType));
            mapping.Map(x => x.ReviewDate).Column("REVIEW_DATE").CustomType(typeof(CacheDateTimeType));
        }
    }
}
