/*
 * Shows the patient's notes read-only and reloads them whenever the notes editor saves for this
 * patient. A change event from the editor runs DataLoadCommand with a cache refresh.
 * ExecuteLoadCommand queries the notes and reports back through the optional OnCompleted callback.
 * The edit command opens the notes editor in the patient workspace.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// The notes section of the patient profile: the patient's notes as one text, and the command
    /// that opens the notes editor.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NotesViewModel : PatientScopedViewModel
    {
        private string notes;

        public NotesViewModel()
        {
            EditNotesCommand = new DelegateCommand<object>(OnEditNotes);
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                notes = value;
                RaisePropertyChanged(() => Notes);
            }
        }

        public DelegateCommand<object> EditNotesCommand { get; private set; }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // The editor publishes this event after a save; only this patient's events pass.
            EventAggregator.Subscribe<PatientNotesChangedEvent>(OnPatientNotesChanged, ThreadOption.UIThread, false, PatientEventPredicate);
        }

        /// <summary>
        /// The refresh makes the load read the saved notes instead of a cached copy.
        /// </summary>
        private void OnPatientNotesChanged(PatientNotesChangedEvent args)
        {
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        private void OnEditNotes(object obj)
        {
            // Unlike the family section, this needs only edit rights, not loaded demographics.
            if (CanEditPatient)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "NotesEditView");
            }
        }

        /// <summary>
        /// Notes takes each delivered item's text as is, keeping any trailing carriage returns that
        /// the editor strips. IsBusy is cleared and OnCompleted is called only when the query
        /// completes, and a null callback is skipped.
        /// </summary>
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            IsBusy = true;
            DataQueryService.GetDataItem<PatientsNotes>("PatientsNotes", PatientId, loadParams.RefreshCache, 5)
                .Subscribe(x => Notes = x.Notes,
                           () =>
                           {
                               IsBusy = false;
                               if (loadParams.OnCompleted != null)
                               {
                                   loadParams.OnCompleted();
                               }
                           });
        }

        public override string ToString()
        {
            return "Notes";
        }
    }
}
