/*
 * Edits a patient's tribal membership inside the patient workspace. Initialize loads the patient's
 * profile, and the Demographics setter maps it onto these fields and seeds TribeList with the
 * current tribe. Dirty tracking starts only after that load completes, and OnTribeSearch feeds the
 * tribe box. The default command closes without sending when nothing changed. Otherwise it
 * validates, maps the fields into a ChangePatientTribe message and sends it; on success it
 * publishes a profile-changed event and resets the workspace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// Edits the patient's tribe of membership (held in OtherTribe, as the maps name it), the
    /// blood and tribe quantums and the tribal enrollment number.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class TribalEditViewModel : PatientWorkspaceEditViewModel
    {
        private ObservableCollection<Tribe> tribeList;

        public TribalEditViewModel()
        {
            // Assigned before anything can call Validate(), since every setter below does.
            Validator = new TribalEditViewModelValidator();
            // Created here so the Demographics setter and the tribe search always have a non-null
            // collection to fill.
            TribeList = new ObservableCollection<Tribe>();
            TribeSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnTribeSearch);
        }

        /// <summary>
        /// Holds the last message sent, so it stays reachable after the send.
        /// </summary>
        public ChangePatientTribe ChangeMessage { get; set; }

        /// <summary>
        /// Write-only; copies the profile's tribal membership onto this view model. A null value
        /// is ignored.
        /// </summary>
        public PatientsProfile Demographics
        {
            set
            {
                // A null profile maps nothing, and the fields keep their values.
                if (value != null)
                {
                    Mapper.Map(value, this);
                    // The current tribe becomes TribeList's only item, replacing earlier search
                    // results, so the list holds the selected value before any search runs. With
                    // no tribe, TribeList is left as it was.
                    if (OtherTribe != null)
                    {
                        TribeList.Clear();
                        TribeList.Add(OtherTribe);
                    }
                }
            }
        }

        public ObservableCollection<Tribe> TribeList
        {
            get { return tribeList; }
            set
            {
                tribeList = value;
                RaisePropertyChanged(() => TribeList);
            }
        }

        public ICommand TribeSearchCommand { get; private set; }

        private void OnTribeSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Tribe>("Tribe", "Search", args.SearchText), args, TribeList);
        }

        public override string ToString()
        {
            return "Tribal";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            // Loads this patient's profile; the two trailing arguments are passed as they stand.
            DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", PatientId, false, 5)
                .Subscribe(x => Demographics = x,
                           () =>
                           {
                               // Loaded values do not count as user edits.
                               BeginDirtyTracking();
                               IsBusy = false;
                           });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Nothing edited: the screen closes and the workspace resets, with no validation and
            // no message sent.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            if (!Validate()) return;

            ChangeMessage = new ChangePatientTribe();
            // Mapped at send time, so the message carries the current field values.
            Mapper.Map(this, ChangeMessage);
            MessageService.Execute(new IMessage[] { ChangeMessage }).Subscribe(res =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // Published before the reset, so listeners learn that this patient's tribal
                    // membership changed.
                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.TribalMembership));
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    // On failure the screen stays open, and the response code is used as a
                    // resource name for the message text.
                    RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
                // Signalled on both branches, so whatever waits on the default command learns it
                // has finished.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        /// <summary>
        /// Each field below stores its value, raises change notice and re-runs Validate(). Mapping
        /// a loaded profile in Demographics therefore validates once per mapped field.
        /// </summary>
        private string _MessageId;
        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }

        private Tribe _OtherTribe;
        public Tribe OtherTribe
        {
            get { return _OtherTribe; }
            set
            {
                _OtherTribe = value;
                RaisePropertyChanged(() => OtherTribe);
                Validate();
            }
        }

        private string _TribeQuantum;
        public string TribeQuantum
        {
            get { return _TribeQuantum; }
            set
            {
                _TribeQuantum = value;
                RaisePropertyChanged(() => TribeQuantum);
                Validate();
            }
        }

        private string _IndianBloodQuantum;
        public string IndianBloodQuantum
        {
            get { return _IndianBloodQuantum; }
            set
            {
                _IndianBloodQuantum = value;
                RaisePropertyChanged(() => IndianBloodQuantum);
                Validate();
            }
        }

        private string _TribalEnrollmentNo;
        public string TribalEnrollmentNo
        {
            get { return _TribalEnrollmentNo; }
            set
            {
                _TribalEnrollmentNo = value;
                RaisePropertyChanged(() => TribalEnrollmentNo);
                Validate();
            }
        }
    }
}
