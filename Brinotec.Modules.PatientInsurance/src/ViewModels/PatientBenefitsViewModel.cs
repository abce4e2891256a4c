/*
 * Fills a patient's benefits screen by requesting navigation of four patient-scoped views into the
 * shared PatientBenefitsRegion, passing the current PatientId to each as a query parameter.
 * ToString supplies the label "Benefits", and page-view tracking is switched off.
 */
using System;
using System.ComponentModel.Composition;

using System.Windows;

using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;

using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.ViewModel;

using Brinotec.Modules.PatientInsurance.Model;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientBenefitsViewModel : PatientScopedViewModel
    {
        public override void Initialize(NavigationContext navigationContext)
        {
            // All four requests target the same region in a fixed order, and each view receives
            // PatientId only through its navigation query string.
            PatientRegionManager.RequestNavigate("PatientBenefitsRegion", "PatientPriorAuthorizationView?PatientId=" + PatientId);
            PatientRegionManager.RequestNavigate("PatientBenefitsRegion", "PatientCasesView?PatientId=" + PatientId);
            PatientRegionManager.RequestNavigate("PatientBenefitsRegion", "CategoryPriortizingSequenceView?PatientId=" + PatientId);          
            PatientRegionManager.RequestNavigate("PatientBenefitsRegion", "PatientInsuranceView?PatientId=" + PatientId); 
            
        }

        public override string ToString()
        {
            return "Benefits";
        }

        public override Boolean TrackPageView()
        {
            return false;
        }
    }
}
