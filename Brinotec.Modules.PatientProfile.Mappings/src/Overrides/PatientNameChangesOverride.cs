/*
 * Sets the Patient_Name_Changes table for PatientNameChanges and lets a ProofProvided key without
 * a matching row load as null instead of failing.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientNameChangesOverride : IAutoMappingOverride<PatientNameChanges>
    {
        public void Override(AutoMapping<PatientNameChanges> mapping)
        {
            mapping.Table("Patient_Name_Changes");
            mapping.References(x => x.ProofProvided)
                .NotFound.Ignore();
            
        }
    }
}
