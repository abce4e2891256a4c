/*
 * Points AdtPatient at VA_PATIENT and lets its current-admission and current-room references load
 * as null when the referenced row is missing.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdtPatientOverride : IAutoMappingOverride<AdtPatient>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdtPatient> mapping)
        {
			mapping.Table("VA_PATIENT");
            
			mapping.References(x => x.CurrentAdmission).NotFound.Ignore();
			mapping.References(x => x.CurrentRoom).NotFound.Ignore();
       }
    }
}
