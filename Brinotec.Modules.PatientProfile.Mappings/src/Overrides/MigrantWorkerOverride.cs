/*
 * Gives MigrantWorker records their table. Both the status and type references load as null when
 * their keys have no matching lookup row.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class MigrantWorkerOverride : IAutoMappingOverride<MigrantWorker>
    {
        public void Override(AutoMapping<MigrantWorker> mapping)
        {
            mapping.Table("MIGRANT_WORKER_QUESTION_DATE_9000001C9000001_84");
            mapping.References(x => x.MigrantWorkerStatus)
                .NotFound.Ignore();

            mapping.References(x => x.MigrantWorkerType)
                .NotFound.Ignore();
        }
    }
}
