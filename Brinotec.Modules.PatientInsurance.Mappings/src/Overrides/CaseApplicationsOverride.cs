/*
 * Maps CaseApplication onto the applications view in a separate schema, and reports the view's
 * name and version through IViewDefinition. Every lookup reference tolerates a missing row. Three
 * properties have no column in the view and are excluded from the mapping.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class CaseApplicationsOverride : IAutoMappingOverride<CaseApplication>, IViewDefinition
    {
        public const string ViewName = "AG_PATIENT_APPLICATIONS_VIEW";
        
        public void Override(AutoMapping<CaseApplication> mapping)
        {
            // This is the same view name that PatientApplicationsOverride maps, so both entity
            // types read rows from one view.
            mapping.Table(ViewName);
            mapping.Schema("BMW_QUASALOR_VW");
            // NotFound.Ignore makes a missing lookup row load as null rather than fail the whole
            // query.
            mapping.References(x => x.ApplicationType).NotFound.Ignore();
            mapping.References(x => x.PersonReceivingApplication).NotFound.Ignore();
            mapping.References(x => x.OverallStatusOfApplication).NotFound.Ignore();
            mapping.References(x => x.ApplicationSubmittedVia).NotFound.Ignore();
            mapping.References(x => x.SubmittedBy).NotFound.Ignore();
            // Ignored properties are neither read nor written by NHibernate, so their values exist
            // only in memory.
            mapping.IgnoreProperty(x => x.IsChangeStatus);
            mapping.IgnoreProperty(x => x.StatusDate);
            mapping.IgnoreProperty(x => x.CanChangeStatus);
        }

        public string Name { get { return ViewName; } }
        /// <summary>
        /// A new 3.0.0 value is built on every read.
        /// </summary>
        public Version Version { get { return new Version(3, 0, 0); } }
    }
}
