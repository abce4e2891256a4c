/*
 * Maps GuarantorInsurer onto AG_GUARANTOR_INSURER_VIEW in the BMW_BSF_VW schema and reports that
 * view's name and version through IViewDefinition. Every property other than the two references
 * keeps its automapped column.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure;
    using Brinotec.Modules.PatientInsurance.Models;

    public class GuarantorInsurerOverride : IAutoMappingOverride<GuarantorInsurer>,
                                            IViewDefinition
    {
        public const string ViewName = "AG_GUARANTOR_INSURER_VIEW";

        public void Override(AutoMapping<GuarantorInsurer> mapping)
        {
            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");

            // A State or Sex code that matches no row loads as null instead of failing the load of
            // the guarantor insurer.
            mapping.References(x => x.State)
                   .NotFound.Ignore();

            mapping.References(x => x.Sex)
                   .NotFound.Ignore();
        }

        public string Name
        {
            get
            {
                return ViewName;
            }
        }

        public Version Version
        {
            get
            {
                return new Version(3, 0, 0);
            }
        }
    }
}
