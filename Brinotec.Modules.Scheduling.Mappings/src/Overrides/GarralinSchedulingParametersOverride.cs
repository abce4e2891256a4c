/*
 * Binds GarralinSchedulingParameters to its table, keyed by IEN. Its nine many-to-one references,
 * including the DefaultFileRoomListSort and DefaultForRoutingSlipPrint lookups mapped alongside,
 * are made tolerant of dangling keys. Their foreign key column names come from the automapping
 * conventions because none is given here.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;


namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class GarralinSchedulingParametersOverride : IAutoMappingOverride<GarralinSchedulingParameters>
    {
        public void Override(AutoMapping<GarralinSchedulingParameters> mapping)
        {
            mapping.Table("GARRALIN_SCHEDULING_PARAMETERS");
            // The key property is ID, not Id, and it reads the IEN column.
            mapping.Id(x => x.ID).Column("IEN");
            // NotFound.Ignore on each reference makes NHibernate set the property to null when the
            // stored key has no matching row, instead of raising an error while loading the
            // entity.
            mapping.References(x => x.Division).NotFound.Ignore();
            mapping.References(x => x.PatientRegistrationEdit).NotFound.Ignore();
            mapping.References(x => x.DefaultFileRoomListSort).NotFound.Ignore();
            mapping.References(x => x.ShortOrLongFormRs).NotFound.Ignore();
            mapping.References(x => x.DefaultHealthSummaryPrinter).NotFound.Ignore();
            mapping.References(x => x.DefaultWalkinPrinter).NotFound.Ignore();
            mapping.References(x => x.DefaultChartRequestPrinter).NotFound.Ignore();
            mapping.References(x => x.AproTerminalType).NotFound.Ignore();
            mapping.References(x => x.DefaultForRoutingSlipPrint).NotFound.Ignore();


        }
    }
}
