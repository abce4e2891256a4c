/*
 * Shows the veteran section of a patient profile and opens the veteran edit view when the user may
 * edit. When a veteran change is published, such as by a save in the edit view, it reloads its
 * data with a cache refresh.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// The veteran section of the patient profile; its data is the profile's Veteran part.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VeteranViewModel : ProfileViewModelBase
    {
        public VeteranViewModel()
        {
            EditVeteranCommand = new DelegateCommand<object>(OnEditVeteran);
        }

        public DelegateCommand<object> EditVeteranCommand { get; private set; }

        private void OnEditVeteran(object obj)
        {
            // Without edit rights or loaded demographics the command does nothing.
            if (CanEditPatient && Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "VeteranEditView");
            }
        }

        public override void OnPatientProfileChanged(PatientProfileChangedEvent args)
        {
            base.OnPatientProfileChanged(args);
            // Other kinds of change reach only the base handler.
            if (args.DataChanged == ProfileData.VeteranInfo)
            {
                DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
            }
        }

        public override string ToString()
        {
            return "Veteran";
        }
    }
}
