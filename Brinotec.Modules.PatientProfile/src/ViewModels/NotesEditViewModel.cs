/*
 * Loads the patient's notes into Notes, lets the user edit them and saves them back. The load
 * strips trailing carriage returns and starts dirty tracking only when the query completes, so the
 * loaded text is the baseline for edits. The default command closes without sending when nothing
 * changed. Otherwise it validates, sends a ChangePatientNotes message built from the properties,
 * and on success publishes PatientNotesChangedEvent, which NotesViewModel listens for to reload.
 */
using System;
using System.ComponentModel.Composition;
using AutoMapper;
using Microsoft.Practices.Prism.Regions;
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
    /// Edits the patient's notes as one text; a save replaces the stored notes with it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class NotesEditViewModel : PatientWorkspaceEditViewModel
    {
        private string _MessageId;
        private string _Notes;

        public NotesEditViewModel()
        {
            Validator = new NotesEditViewModelValidator();
        }

        /// <summary>
        /// Replaced on each save that passes the dirty and validation checks.
        /// </summary>
        public ChangePatientNotes ChangeMessage { get; set; }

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

        public string Notes
        {
            get { return _Notes; }
            set
            {
                _Notes = value;
                RaisePropertyChanged(() => Notes);
                Validate();
            }
        }

        public override string ToString()
        {
            return "Notes";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            // The true argument sits where NotesViewModel passes its RefreshCache flag, so the
            // editor always asks for fresh notes rather than a cached copy.
            DataQueryService.GetDataItem<PatientsNotes>("PatientsNotes", PatientId, true, 5)
                .Subscribe(x =>
                           {
                               Mapper.Map(x, this);
                               // The server ends every stored line with a carriage return; the
                               // last one is not part of the text being edited.
                               if (Notes != null)
                               {
                                   // TrimEnd removes every trailing carriage return, not just one:
                                   // "a\rb\r\r" becomes "a\rb".
                                   Notes = Notes.TrimEnd('\r');
                               }
                           },
                           () =>
                           {
                               // Loaded values do not count as user edits.
                               BeginDirtyTracking();
                               IsBusy = false;
                           });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits the screen closes without sending anything.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            if (!Validate()) return;

            ChangeMessage = new ChangePatientNotes();
            Mapper.Map(this, ChangeMessage);
            // Sent as a one-element array, so res[0] is the reply to this message. On failure, its
            // ResponseCode keys the error text and the editor stays open.
            MessageService.Execute(new IMessage[] { ChangeMessage }).Subscribe(res =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // Only the NotesViewModel of the same patient reloads, because its
                    // subscription filters on the patient.
                    EventAggregator.Publish(new PatientNotesChangedEvent { PatientId = PatientId });
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }
    }
}
