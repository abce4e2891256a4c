/*
 * Points the Code and Name properties of PatientRecordDisposition at the short and long
 * description columns and leaves the rest to the automapper.
 */
using Brinotec.Common.Models;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientRecordDispositionOverride : IAutoMappingOverride<PatientRecordDisposition>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PatientRecordDisposition> mapping)
        {
            mapping.Map(x => x.Code).Column("DESCRIPTION_SHORT");
            mapping.Map(x => x.Name).Column("DESCRIPTION_LONG");
        }
    }
}
