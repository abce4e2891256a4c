/*
 * Adds a Benefits item to the patient workspace, exported through MEF once PatientInsurance is
 * loaded, that opens PatientBenefitsView and places its sub-navigation in the
 * PatientBenefitsRegion region.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientInsurance
{
    [ModuleExport(typeof (IPatientWorkspaceItem),
        DependsOnModuleNamed = "PatientInsurance")]
    public class BenefitsWorkspaceItem : IPatientWorkspaceItem
    {
        public string NavigationView
        {
            get { return "PatientBenefitsView"; }
        }

        public int SortOrder
        {
            get { return 2; }
        }

        public string Name
        {
            get { return "Benefits"; }
        }

        public string SubNavigationRegion
        {
            get { return "PatientBenefitsRegion"; }
        }

        public string Rule
        {
            // Null, so no rule is attached to this item.
            get { return null; }
        }
    }
}
