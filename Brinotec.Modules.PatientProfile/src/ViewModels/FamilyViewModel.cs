/*
 * Shows the family section read-only and sends edits to separate editors. Two flags, copied from
 * the registration parameters, decide whether the next of kin and the household number and income
 * are shown. The two edit commands open the matching editor in the patient workspace. When a
 * Family or NextOfKin profile change is announced, the section reloads its data with a cache
 * refresh, which is how edits made in those editors come back here.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// The family section of the patient profile: parents, spouse's employer, household and next
    /// of kin, from the profile's Family and NextOfKin parts.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FamilyViewModel : ProfileViewModelBase
    {
        private bool displayNextOfKin;
        private bool displayHouseholdNumberAndIncome;

        public FamilyViewModel()
        {
            EditFamilyCommand = new DelegateCommand<object>(OnEditFamily);
            EditNextOfKinCommand = new DelegateCommand<object>(OnEditNextOfKin);
        }

        public DelegateCommand<object> EditFamilyCommand { get; private set; }

        public DelegateCommand<object> EditNextOfKinCommand { get; private set; }

        /// <summary>
        /// Follows the division's registration parameter that asks for the next of kin.
        /// </summary>
        public bool DisplayNextOfKin
        {
            get { return displayNextOfKin; }
            set
            {
                displayNextOfKin = value;
                RaisePropertyChanged(() => DisplayNextOfKin);
            }
        }

        public bool DisplayHouseholdNumberAndIncome
        {
            get { return displayHouseholdNumberAndIncome; }
            set
            {
                displayHouseholdNumberAndIncome = value;
                RaisePropertyChanged(() => DisplayHouseholdNumberAndIncome);
            }
        }

        /// <summary>
        /// If no registration parameters are loaded, both flags keep their current values, which
        /// are false on a new instance.
        /// </summary>
        public override void RegistrationParametersLoaded()
        {
            if (RegistrationParameters != null)
            {
                DisplayNextOfKin = RegistrationParameters.AskForNextOfKin;
                DisplayHouseholdNumberAndIncome = RegistrationParameters.DisplayHouseholdNumberAndIncome;
            }
        }

        /// <summary>
        /// The command is created without a can-execute check, so it is always enabled and the
        /// guard lives here: it does nothing unless the patient may be edited and demographics are
        /// loaded.
        /// </summary>
        private void OnEditFamily(object obj)
        {
            if (CanEditPatient && Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "FamilyEditView");
            }
        }

        private void OnEditNextOfKin(object obj)
        {
            if (CanEditPatient && Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "NextOfKinEditView");
            }
        }

        /// <summary>
        /// Changes to other profile parts, such as the notice of privacy practices, cause no reload
        /// here; RefreshCache asks the load not to reuse cached data.
        /// </summary>
        public override void OnPatientProfileChanged(PatientProfileChangedEvent args)
        {
            base.OnPatientProfileChanged(args);
            if (args.DataChanged == ProfileData.Family || args.DataChanged == ProfileData.NextOfKin)
            {
                DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
            }
        }

        public override string ToString()
        {
            return "Family";
        }
    }
}
