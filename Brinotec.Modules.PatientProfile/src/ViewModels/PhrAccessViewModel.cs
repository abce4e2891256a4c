/*
 * Edits a patient's PHR access and handout records. Initialize loads the patient's demographics
 * and shows both histories newest first. The two remove commands take entries out of those
 * histories and collect them in separate removed lists. ExecuteDefaultCommand then turns the
 * removed lists and the edited answer and dates into one batch of messages. Initialize must run
 * first: it fills the histories the commands edit and starts dirty tracking only once they are
 * loaded.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Microsoft.Practices.Prism.Commands;
    using Brinotec.Client.Infrastructure;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientProfile.Messages;
    using Brinotec.Modules.PatientProfile.Models;
    using Brinotec.Modules.PatientProfile.Validators;
    using FluentValidation;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure.Extensions;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PhrAccessViewModel : PatientWorkspaceEditViewModel
    {
        #region data

        /// <summary>
        /// Set to true by either remove command and never cleared here; its setter raises a
        /// property change notification.
        /// </summary>
        bool dirtyTrackingForRemoval;
        DateTime minDate;
        DateTime todayDate;
        string phrAccessId;
        DateTime? phrAccessDate;
        DateTime? phrHandoutDate;

        /// <summary>
        /// Choices for the access answer: each entry's Code is "true" or "false", the form
        /// Convert.ToBoolean expects in ExecuteDefaultCommand.
        /// </summary>
        List<ReferenceData> yesNoList;

        List<PhrAccess> phrAccessHistory;
        List<PhrHandout> phrHandoutHistory;

        List<PhrAccess> removedAccessHistory;
        List<PhrHandout> removedHandoutHistory;

        #endregion

        #region constructor

        public PhrAccessViewModel()
        {
          
            Validator = new PhrAccessViewModelValidator();
           
            // Convert.ToBoolean accepts the Code strings "true" and "false" but throws on the Id
            // strings "1" and "0", so PhrAccessId must hold a Code value.
            YesNoList = new List<ReferenceData>()
            {
                new ReferenceData { Id = "1", Code = "true", Name = "YES" },
                new ReferenceData { Id = "0", Code = "false", Name = "NO" }
            };
            
            PhrAccessDate = null;
            PhrHandoutDate = null;
            // Both bounds are set only here; TodayDate is fixed when the view model is built and
            // does not advance while it stays open.
            MinDate = new DateTime(1870, 12, 31);
            TodayDate = DateTime.Today;

            // Start empty so the remove commands can add to them and the Any checks on save find
            // nothing when no rows were removed.
            RemovedAccessHistory = new List<PhrAccess>();
            RemovedHandoutHistory = new List<PhrHandout>();


            RemovePhrAccess = new DelegateCommand<PhrAccess>(ExecuteRemovePhrAccess);
            RemovePhrHandout = new DelegateCommand<PhrHandout>(ExecuteRemovePhrHandout);
        }

        #endregion


        #region event handling/overrides

        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // Stays true until the query's completion callback runs.
            IsBusy = true;

            DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId)
                .Subscribe(x =>
                {
                    var e = x;
                    if (e != null)
                    {
                        // Sorting by descending date puts the most recent record first in each
                        // history.
                        PhrAccessHistory = e.PhrAccessHistory.OrderByDescending(y => y.PhrAccessDate).ToList();
                        PhrHandoutHistory = e.PhrHandoutHistory.OrderByDescending(y => y.PhrHandoutDate).ToList();
                    }
                },

                () =>
                {
                    // Runs only after both histories have been assigned, so tracking starts from
                    // the loaded data.
                    BeginDirtyTracking();
                    IsBusy = false;
                });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            
            // With no changes, saving closes the workspace without validating or sending any
            // messages.
            if (!this.IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }
       

            // Validation failure sends nothing and keeps the workspace open.
            if (!Validate())
            {
                return;
            }

            // Messages go out in this order: access removals, handout removals, then the update
            // last.
            var m = new List<IMessage>();

            //add delete request here for removal of records
            if (this.RemovedAccessHistory.Any())
            {
                foreach (var p in this.RemovedAccessHistory)
                {
                    // Each removed access row is identified only by patient and access date; the
                    // handout date is left unset.
                    m.Add(new RemovePhrAccessAndHandout
                        { 
                            PatientId = PatientId,
                            PhrAccessDate =  p.PhrAccessDate
                        });
                }
            }

            if (this.RemovedHandoutHistory.Any())
            {
                foreach (var p in this.RemovedHandoutHistory)
                {
                    // Each removed handout row is identified only by patient and handout date; the
                    // access date is left unset.
                    m.Add(new RemovePhrAccessAndHandout
                        { 
                            PatientId = PatientId,
                            PhrHandoutDate = p.PhrHandoutDate
                        });
                }
            }

            // PhrAccess stays null when no answer was chosen, so an empty PhrAccessId sends no
            // access value.
            var updateMessage = new ChangePhrAccessAndReminderInfo()
            {
                PatientId = PatientId,
                PhrAccess = null,
                PhrAccessDate = PhrAccessDate,
                PhrHandoutDate = PhrHandoutDate
            };

            if(!string.IsNullOrEmpty(PhrAccessId))
            {
                updateMessage.PhrAccess = Convert.ToBoolean(PhrAccessId);
            }

            m.Add(updateMessage);


            // The whole batch goes in one Execute call, and each reply in the result is checked
            // together.
            MessageService.Execute(m.ToArray())
                .Subscribe(res =>
                    {
                        // Every response must succeed, the removal replies as well as the reply to
                        // the update.
                        if (res.All(r => r.ResponseType == ResponseType.Success))
                        {
                            // Other listeners are told the profile changed before this workspace
                            // is reset.
                            EventAggregator.Publish<PatientProfileChangedEvent>(new PatientProfileChangedEvent(PatientId, ProfileData.Debtor));

                            KeepAlive = false;
                            PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                        }
                        else
                        {
                            // Only the first failing response is reported; its ResponseCode is
                            // looked up as a key in the module's error string resources.
                            RaiseErrorNotification(
                                this.ToString(),
                                Resources.PatientProfileErrorStrings.ResourceManager.GetString(res.First(r => r.ResponseType != ResponseType.Success).ResponseCode)
                                );

                        }
                    }
                    ,
                    () =>
                    {
                        // Runs on completion whether the batch succeeded or failed, so whoever
                        // waits on the default command is released in both cases.
                        if (DefaultCommandCompletedObserver != null)
                        {
                            DefaultCommandCompletedObserver.OnCompleted();
                        }
                    }
                 );


        }

        #endregion

        public ICommand RemovePhrAccess { get; set; }
        public ICommand RemovePhrHandout { get; set; }

        /// <summary>
        /// Ignores null. The row leaves the list shown on screen and is queued in
        /// RemovedAccessHistory; nothing is deleted on the server until the next save.
        /// </summary>
        void ExecuteRemovePhrAccess(PhrAccess access)
        {
            if (access == null)
                return;

            PhrAccessHistory.Remove(access);
            // List<T> raises no change notifications, so assigning a fresh copy through the setter
            // is what makes bound views refresh after the Remove.
            PhrAccessHistory = new List<PhrAccess>(phrAccessHistory);

            RemovedAccessHistory.Add(access);

            DirtyTrackingForRemoval = true;

        }

        /// <summary>
        /// Same as ExecuteRemovePhrAccess, for handout rows: the row is hidden now and its deletion
        /// is sent on save.
        /// </summary>
        void ExecuteRemovePhrHandout(PhrHandout handout)
        {
            if (handout == null)
                return;

            PhrHandoutHistory.Remove(handout);
            // A fresh copy goes through the setter so that bound views refresh.
            PhrHandoutHistory = new List<PhrHandout>(phrHandoutHistory);

            RemovedHandoutHistory.Add(handout);

            DirtyTrackingForRemoval = true;

        }

        #region properties
        public bool DirtyTrackingForRemoval
        {
            get { return dirtyTrackingForRemoval; }
            set
            {
                dirtyTrackingForRemoval = value;
                RaisePropertyChanged(() => DirtyTrackingForRemoval);
            }
        }

        public DateTime MinDate
        {
            get
            {
                return minDate;
            }
            set
            {
                minDate = value;
                RaisePropertyChanged(() => MinDate);
            }
        }

        public DateTime TodayDate
        {
            get
            {
                return todayDate;
            }
            set
            {
                todayDate = value;
                RaisePropertyChanged(() => TodayDate);
            }
        }


        /// <summary>
        /// Holds a Code from YesNoList, or is empty when no answer was chosen; each change
        /// revalidates at once.
        /// </summary>
        public string PhrAccessId
        {
            get
            {
                return phrAccessId;
            }
            set
            {
                phrAccessId = value;
                RaisePropertyChanged(() => PhrAccessId);
                Validate();
            }
        }

        /// <summary>
        /// Each change triggers a full Validate pass, so errors update as the user edits.
        /// </summary>
        public DateTime? PhrAccessDate
        {
            get
            {
                return phrAccessDate;
            }
            set
            {
                phrAccessDate = value;
                RaisePropertyChanged(() => PhrAccessDate);
                Validate();
            }
        }

        /// <summary>
        /// Like PhrAccessDate, each assignment revalidates immediately.
        /// </summary>
        public DateTime? PhrHandoutDate
        {
            get
            {
                return phrHandoutDate;
            }
            set
            {
                phrHandoutDate = value;
                RaisePropertyChanged(() => PhrHandoutDate);
                Validate();
            }
        }



        public List<ReferenceData> YesNoList
        {
            get { return yesNoList; }
            set
            {
                yesNoList = value;
                RaisePropertyChanged(() => YesNoList);
            }
        }

        /// <summary>
        /// Replaced, not mutated, whenever the view must refresh; the setter's notification is the
        /// only change signal.
        /// </summary>
        public List<PhrAccess> PhrAccessHistory
        {
            get { return phrAccessHistory; }
            set
            {
                phrAccessHistory = value;
                RaisePropertyChanged(() => PhrAccessHistory);
            }
        }

        public List<PhrHandout> PhrHandoutHistory
        {
            get { return phrHandoutHistory; }
            set
            {
                phrHandoutHistory = value;
                RaisePropertyChanged(() => PhrHandoutHistory);
            }
        }

        /// <summary>
        /// Rows staged for deletion; ExecuteDefaultCommand sends one removal message per entry.
        /// </summary>
        public List<PhrAccess> RemovedAccessHistory
        {
            get { return removedAccessHistory; }
            set
            {
                removedAccessHistory = value;
                RaisePropertyChanged(() => RemovedAccessHistory);
            }
        }

        public List<PhrHandout> RemovedHandoutHistory
        {
            get { return removedHandoutHistory; }
            set
            {
                removedHandoutHistory = value;
                RaisePropertyChanged(() => RemovedHandoutHistory);
            }
        }
        #endregion
    }
}
