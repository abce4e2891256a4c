/*
 * Maps PatientFlags onto a database view and also describes that view through IViewDefinition. One
 * constant supplies both the mapped table and the view name, so the two stay in step. Rows are
 * keyed by PATIENT, and HAS_FLAGS is converted by ZeroOneType.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Common.Mappings.Overrides
{
    public class PatientFlagsOverride : IAutoMappingOverride<PatientFlags>, IViewDefinition
    {
        /// <summary>
        /// Serves as both the mapped table and the IViewDefinition Name, so renaming it changes
        /// both together.
        /// </summary>
        public const string ViewName = "AG_PATIENT_FLAG_VIEW";

        #region IAutoMappingOverride<PatientFlags> Members
        public void Override(AutoMapping<PatientFlags> mapping)
        {
            mapping.Table(ViewName);
            // The schema is set explicitly, so the view is looked up in BMW_CC_BMA_VW, not the
            // default schema.
            mapping.Schema("BMW_CC_BMA_VW");

            mapping.Id(x => x.ID).Column("PATIENT");
            mapping.Map(x => x.HasFlags).Column("HAS_FLAGS").CustomType(typeof (ZeroOneType));
        }
        #endregion

        #region IViewDefinition Members
        public string Name
        {
            get { return ViewName; }
        }

        public Version Version
        {
            // Returns a new instance holding 3.0.0 on each read.
            get { return new Version(3, 0, 0); }
        }
        #endregion
    }
}
