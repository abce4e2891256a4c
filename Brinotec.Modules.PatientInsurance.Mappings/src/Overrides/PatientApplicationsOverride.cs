/*
 * Maps PatientApplication onto the applications view in a separate schema, with its name and
 * version reported through IViewDefinition. Three submission-related properties are excluded from
 * the mapping. Patient and lookup references load as null when their rows are missing.
 * Submitted-date records are loaded in a separate query through the owner's key.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class PatientApplicationsOverride : IAutoMappingOverride<PatientApplication>, IViewDefinition
    {
        /// <summary>
        /// This holds the same view name as CaseApplicationsOverride, so both entities read the
        /// same rows.
        /// </summary>
        public const string ViewName = "AG_PATIENT_APPLICATIONS_VIEW";

        public void Override(AutoMapping<PatientApplication> mapping)
        {
            mapping.Table(ViewName);
            mapping.Schema("BMW_QUASALOR_VW");
            // Ignored properties are never loaded or saved and hold only values set in code.
            mapping.IgnoreProperty(x => x.ApplicationSubmitted);
            mapping.IgnoreProperty(x => x.SubmissionStatus);
            mapping.IgnoreProperty(x => x.SubmissionReason);
            // NotFound.Ignore lets an application whose patient row is missing still load, with
            // Patient set to null.
            mapping.References(x => x.Patient).NotFound.Ignore();
            mapping.References(x => x.ApplicationType).NotFound.Ignore();
            mapping.References(x => x.PersonReceivingApplication).NotFound.Ignore();
            mapping.References(x => x.OverallStatusOfApplication).NotFound.Ignore();
            // Each child row links to its application through this key column; Fetch.Select loads
            // the children with a second SELECT, and CamelCaseField writes to the backing field.
            mapping.HasMany(x => x.DateApplicationSubmitted)
                .KeyColumn("DATE_APPLICATION_OBTAINED_9000045C9000045_11")
                .Fetch.Select()
                .Access.CamelCaseField();
        }

        public string Name { get { return ViewName; } }
        public Version Version { get { return new Version(3, 0, 0); } }
    }
}
