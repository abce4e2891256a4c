/*
 * Maps AdmittedPatient onto a database view in the BMW_BSF_VW schema and also describes that view
 * through IViewDefinition, so one name constant serves both the mapping and the view definition.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using Brinotec.Modules.Adt.Shared.Models;
// ReSharper disable UnusedMember.Global

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdmittedPatientOverride : IAutoMappingOverride<AdmittedPatient>, IViewDefinition
    {
        public  const string ViewName = "BDG_ADMITTED_PATIENTS_VIEW";
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdmittedPatient> mapping)
        {
            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");
            mapping.Id(x => x.ID).Column("IEN");
            // A row whose room-bed reference matches no row loads with RoomBed set to null instead
            // of throwing.
            mapping.References(x => x.RoomBed).NotFound.Ignore();
        }
        public string Name { get { return ViewName; } }
        public Version Version { get { return new Version(3, 0, 0); } }
    }
}
