/*
 * Edits an appointment-letter template in a popup: it creates a new template or changes an
 * existing one for a single letter type. Initialize runs two data queries in parallel, one for
 * letter types and one for letters of the requested type, and fills the selection lists once both
 * have produced results. Selecting a letter through CurrentLetter copies its fields into the
 * editable properties, and each of those properties runs validation whenever it is set.
 * ExecuteDefaultCommand sends an AddLetter or ChangeLetter message. It publishes
 * ClinicLetterChangedEvent on success, shows an error otherwise, and closes the popup when the
 * message call completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using AutoMapper;
using FluentValidation;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// With the NonShared policy, MEF builds a new instance for every import, so each popup keeps
    /// its own list, selection and edit state.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LetterEditViewModel : PopupValidatingViewModel
    {
        private string clinicId;
        private Letter currentLetter;
        private string title;
        private List<LetterType> letterTypeList;
        private List<Letter> letterList;

        private string _MessageId;
        private string _LetterId;
        private string _Name;
        private string _TypeId;
        private string _InitialSectionOfLetter;
        private string _FinalSectionOfLetter;
        private bool _GreetingsToParents;

        public LetterEditViewModel()
        {
            // The validator is set before any property setter runs, because every setter calls
            // Validate.
            Validator = new LetterEditViewModelValidator();
        }

        /// <summary>
        /// The args must hold at least three entries in this order: the letter id (empty or null
        /// means the placeholder is selected), the letter type id, and the clinic id used later in
        /// the change event.
        /// </summary>
        public override void Initialize(params object[] args)
        {
            var letterId = args[0] as string;
            var letterType = args[1] as string;
            clinicId = args[2] as string;

            var letterTypes = DataQueryService.GetDataItems<LetterType>("LetterType", (string)null).Buffered(500);

            // Only letters whose Type.ID equals the requested type id are kept, so LetterList
            // holds templates of a single type.
            var letters =
            (from x in DataQueryService.GetDataItems<Letter>("Letter", (string)null)
             where x.Type.ID == letterType
             select x).Buffered(500);

            // IsBusy is only cleared in the completion callback below, so it stays true until both
            // queries finish.
            IsBusy = true;

            //Fork and combine two queries
            var subscription =
                Observable.CombineLatest(new IObservable<object>[] { letterTypes, letters })
                    .Subscribe(
                    xlist =>
                    {
                        // Only the codes N, A, C and P are kept; these are the same codes that
                        // PrintLetters passes as rpLetterType.
                        this.LetterTypeList =
                            (from x in xlist[0] as List<LetterType>
                             where new[] { "N", "A", "C", "P" }.Contains(x.Code)
                             select x).ToList();
                        var letterList = xlist[1] as List<Letter>;

                        if (letterList != null)
                        {
                            // The requested type is looked up in the filtered type list and gives
                            // both the popup title and the type of the placeholder entry; for
                            // example, a type named "No-Show" gives the title "No-Show LETTER".
                            var letterTypeAdministrative = this.LetterTypeList.FirstOrDefault(x => x.ID == letterType);
                            this.Title = letterTypeAdministrative.Name + " LETTER";

                            // The placeholder with ID "-1" goes at index 0, so "Create New
                            // Template" is always the first choice in the list.
                            letterList.Insert(
                                0,
                                new Letter { ID = "-1", Name = "Create New Template", Type = letterTypeAdministrative });

                            this.LetterList = letterList;

                            // A letter id of "12" selects the letter with that ID, or null if none
                            // matches; an empty letter id selects the "-1" placeholder.
                            this.CurrentLetter =
                                 !string.IsNullOrEmpty(letterId)
                                     ? this.LetterList.FirstOrDefault(x => x.ID == letterId)
                                     : this.LetterList.FirstOrDefault(x => x.ID == "-1");
                        }

                        // Dirty tracking begins only after the lists and the initial letter's
                        // fields have been set, and it also begins when no letter list was
                        // returned.
                        this.BeginDirtyTracking();
                    },
                    () => { IsBusy = false; });
        }

        /// <summary>
        /// This holds the messages built for the current save and is replaced with a new list on
        /// each execution.
        /// </summary>
        private List<IMessage> Messages { get; set; }

        /// <summary>
        /// Nothing is sent unless validation passes; otherwise the popup stays open and no busy
        /// state is set.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!Validate())
            {
                return;
            }

            IsBusy = true;
            Messages = new List<IMessage>();
            // An empty id or the placeholder id "-1" means a new template, so an add message is
            // sent; any other id changes the existing letter.
            if(string.IsNullOrEmpty(LetterId) || LetterId == "-1")
            {
                var msgAdd = new AddLetter();
                
                // Trailing whitespace is removed from both letter sections before mapping, so the
                // message carries the trimmed text and the bound fields show it too.
                this.FinalSectionOfLetter = this.FinalSectionOfLetter.TrimEnd();
                this.InitialSectionOfLetter = this.InitialSectionOfLetter.TrimEnd();
                Mapper.Map( this, msgAdd );
                Messages.Add( msgAdd );
            } else
            {
                var msgChange = new ChangeLetter();

                this.FinalSectionOfLetter = this.FinalSectionOfLetter.TrimEnd();
                this.InitialSectionOfLetter = this.InitialSectionOfLetter.TrimEnd();

                Mapper.Map( this, msgChange );
                Messages.Add( msgChange );
            }

            
             // The message call's completion, not its response, clears IsBusy and closes the
             // popup, so the popup closes after an error as well.
             ObservableExtensions.Subscribe(
                    MessageService.Execute(Messages.ToArray()),
                     res =>
                     {
                         // Only the first response is checked, which matches the single message in
                         // the batch.
                         if (res[0].ResponseType == ResponseType.Success)
                         {
                             string letterId = res[0].EntityId;
                             if (!string.IsNullOrEmpty(letterId))
                             {
                                 // The event carries the saved letter's id together with the
                                 // clinic from Initialize and the current TypeId, and it is
                                 // published only when the response returns an entity id.
                                 EventAggregator.Publish<ClinicLetterChangedEvent>(new ClinicLetterChangedEvent() { ClinicId = this.clinicId, LetterId = letterId, LetterType = this.TypeId });
                             }
                         }
                         else
                         {
                             string error = res[0].ResponseCode;

                             // The response code is used as the resource key for the error text
                             // shown to the user.
                             WorkspaceService.ShowError(this.ToString(), SchedulingErrorStrings.ResourceManager.GetString(error));
                         }

                         DefaultCommandCompletedObserver.OnCompleted();
                     },
                     () =>
                     {
                         IsBusy = false;
                         // Closing is queued on the UI dispatcher because the completion callback
                         // may run on another thread.
                         Deployment.Current.Dispatcher.BeginInvoke(() =>
                              PopupUseCaseService.CloseChildUseCase(this)
                         );
                     });
        }

        /// <summary>
        /// Cancel closes the popup without sending a message.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }

        #region Properties
        /// <summary>
        /// Setting a non-null letter maps its fields onto this view model, and the mapped property
        /// setters each run validation; setting null only clears the backing field.
        /// </summary>
        public Letter CurrentLetter
        {
            get { return currentLetter; }

            set
            {
                currentLetter = value;

                if (value != null)
                {
                    Mapper.Map<Letter, LetterEditViewModel>(value, this);

                    // For the placeholder, Name is cleared so that the text "Create New Template"
                    // is not saved as a template name.
                    if (currentLetter.ID == "-1")
                        Name = string.Empty;
                }
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public List<LetterType> LetterTypeList
        {
            get { return letterTypeList; }
            set
            {
                letterTypeList = value;
                RaisePropertyChanged(() => LetterTypeList);
            }
        }

        public List<Letter> LetterList
        {
            get { return letterList; }
            set
            {
                letterList = value;
                RaisePropertyChanged(() => LetterList);
            }
        }

        /// <summary>
        /// Each of these setters raises PropertyChanged and then runs Validate, so mapping a letter
        /// or trimming a section revalidates the whole form once for every property set.
        /// </summary>
        public string MessageId { get { return _MessageId; } set { _MessageId = value; RaisePropertyChanged(() => MessageId); Validate(); } }
        public string LetterId { get { return _LetterId; } set { _LetterId = value; RaisePropertyChanged(() => LetterId); Validate(); } }
        public string Name { get { return _Name; } set { _Name = value; RaisePropertyChanged(() => Name); Validate(); } }
        public string TypeId { get { return _TypeId; } set { _TypeId = value; RaisePropertyChanged(() => TypeId); Validate(); } }
        public string InitialSectionOfLetter { get { return _InitialSectionOfLetter; } set { _InitialSectionOfLetter = value; RaisePropertyChanged(() => InitialSectionOfLetter); Validate(); } }
        public string FinalSectionOfLetter { get { return _FinalSectionOfLetter; } set { _FinalSectionOfLetter = value; RaisePropertyChanged(() => FinalSectionOfLetter); Validate(); } }
        public bool GreetingsToParents { get { return _GreetingsToParents; } set { _GreetingsToParents = value; RaisePropertyChanged(() => GreetingsToParents); Validate(); } }

        #endregion
    }
}
