using System;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// The sexual orientation and gender identity section: legal sex entries, gender identity,
    /// sexual orientation and pronouns as ProfileViewModelBase builds their display texts. Each
    /// command opens the SOGI editor on one part, named by the navigation parameter the editor
    /// reads.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SogiViewModel : ProfileViewModelBase
    {
        public SogiViewModel()
        {
            AddSogiCommand = new DelegateCommand<object>(o => OpenSogiEdit("PatientAddSogi", "true"));
            EditPronounsCommand = new DelegateCommand<object>(o => OpenSogiEdit("PatientPronounsId", Demographics.Pronouns != null ? Demographics.Pronouns.Id : "0"));
            EditLegalSexCommand = new DelegateCommand<LegalSexDetails>(x => OpenSogiEdit("PatientLegalSexId", x != null ? x.ID : null));
            EditGenderIdentityCommand = new DelegateCommand<object>(o => OpenSogiEdit("PatientGenderIdentityId", LatestId(Demographics.GenderIdentities == null ? null : Demographics.GenderIdentities.OrderByDescending(x => x.DateEntered).FirstOrDefault())));
            EditSexualOrientationCommand = new DelegateCommand<object>(o => OpenSogiEdit("PatientSexualOrientationId", LatestId(Demographics.SexualOrientations == null ? null : Demographics.SexualOrientations.OrderByDescending(x => x.DateEntered).FirstOrDefault())));
        }

        public DelegateCommand<object> AddSogiCommand { get; private set; }

        public DelegateCommand<object> EditPronounsCommand { get; private set; }

        public DelegateCommand<LegalSexDetails> EditLegalSexCommand { get; private set; }

        public DelegateCommand<object> EditGenderIdentityCommand { get; private set; }

        public DelegateCommand<object> EditSexualOrientationCommand { get; private set; }

        private static string LatestId(Brinotec.Common.Model<string> entry)
        {
            return entry != null ? entry.ID : null;
        }

        /// <summary>
        /// Opens the editor when the profile is loaded, the patient may be edited and the part
        /// has an entry to edit.
        /// </summary>
        private void OpenSogiEdit(string parameter, string value)
        {
            if (CanEditPatient && Demographics != null && !string.IsNullOrEmpty(value))
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "SogiEditView", new UriQuery { { parameter, value } });
            }
        }

        /// <summary>
        /// The SOGI editor reports its saves as PatientDetails; the base reloads on the legal
        /// sex, gender identity and sexual orientation kinds.
        /// </summary>
        public override void OnPatientProfileChanged(PatientProfileChangedEvent args)
        {
            base.OnPatientProfileChanged(args);
            if (args.DataChanged == ProfileData.PatientDetails || args.DataChanged == ProfileData.SOGI)
            {
                DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
            }
        }

        public override string ToString()
        {
            return "SOGI";
        }
    }
}
