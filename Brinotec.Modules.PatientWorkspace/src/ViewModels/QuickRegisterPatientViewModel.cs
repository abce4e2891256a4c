/*
 * Backs the quick patient registration popup. A name string passed in at start is split into first
 * and last name, and four reference-data lists are loaded for the pickers. The filled form is then
 * mapped onto a QuickRegisterPatient message and sent through MessageService. Each editable field
 * setter raises change notification and then runs Validate, so errors follow every edit. On
 * success or cancel the popup closes itself and reopens the popup view model that launched it,
 * passing the new patient id only on success.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Collections.ObjectModel;
using Brinotec.Common.Models;
using System.Windows;
using Brinotec.Common.Messages;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Modules.PatientWorkspace.Resources;
using Brinotec.Modules.PatientWorkspace.Validators;
using Brinotec.Client.Infrastructure.Services;
using System;
using AutoMapper;
using FluentDateTime;
using System.Text;
using NLog;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
    /// <summary>
    /// This view model is used for Register Patient functionality
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuickRegisterPatientViewModel : PopupValidatingViewModel
    {
        private readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public QuickRegisterPatientViewModel()
        {
            //set validator here
            this.Validator = new QuickRegisterPatientViewModelValidator();

            // Hrn generation is on by default, and both lower date bounds sit 150 years before
            // today, so a birth date can fall anywhere from then up to the current day.
            AutoGenerateHrn = true;
            MinDateOfBirth = DateTime.Today.AddYears(-150);
            MaxDateOfBirth = DateTime.Today;
            TodayDate = DateTime.Today;
            MinJoiningDate = DateTime.Today.AddYears(-150);
        }

        #region Observable Collections
        /// <summary>
        /// Reference lists are plain properties that only notify; unlike the form fields below,
        /// setting them does not trigger validation.
        /// </summary>
        private ObservableCollection<PatientSearch> patientList;

        public ObservableCollection<PatientSearch> PatientList
        {
            get { return this.patientList; }
            set
            {
                this.patientList = value;
                RaisePropertyChanged(() => PatientList);
            }
        }

        private List<ReferenceData> suffixList;

        public List<ReferenceData> SuffixList
        {
            get { return this.suffixList; }
            set
            {
                this.suffixList = value;
                RaisePropertyChanged(() => SuffixList);
            }
        }

        private List<ReferenceData> sexList;

        public List<ReferenceData> SexList
        {
            get { return this.sexList; }
            set
            {
                this.sexList = value;
                RaisePropertyChanged(() => SexList);
            }
        }

        private List<ReferenceData> maritalStatusList;

        public List<ReferenceData> MaritalStatusList
        {
            get { return this.maritalStatusList; }
            set
            {
                this.maritalStatusList = value;
                RaisePropertyChanged(() => MaritalStatusList);
            }
        }
        private List<ReferenceData> reasonForNoSsnList;

        public List<ReferenceData> ReasonForNoSsnList
        {
            get { return this.reasonForNoSsnList; }
            set
            {
                this.reasonForNoSsnList = value;
                RaisePropertyChanged(() => ReasonForNoSsnList);
            }
        }
        #endregion

        /// <summary>
        /// Holds the popup view model that opened this one, taken from the first Initialize
        /// argument; it is reopened on cancel or successful save and stays null if no arguments
        /// were given.
        /// </summary>
        public PopupValidatingViewModel ViewModel { get; set; }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        /// <summary>
        /// Builds "Last,First" plus an optional middle initial and suffix, each preceded by a
        /// space, e.g. Smith, John, A, Jr gives "Smith,John A Jr". The comma is always appended, so
        /// the result is never empty even when both names are null.
        /// </summary>
        public String PatientFullName
        {
            get
            {
                StringBuilder name = new StringBuilder();
                name.Append(LastName).Append(",").Append(FirstName);

                if (!string.IsNullOrWhiteSpace(MiddleInitial))
                    name.Append(" ").Append(MiddleInitial);
                if (!string.IsNullOrWhiteSpace(Suffix))
                    name.Append(" ").Append(Suffix);

                return name.ToString().Trim();

            }
        }

        /// <summary>
        /// Filled from the current division's name once the reference lists finish loading, not
        /// entered by the user.
        /// </summary>
        private String facility;

        public String Facility
        {
            get { return this.facility; }
            set
            {
                this.facility = value;
                RaisePropertyChanged(() => Facility);
            }
        }

        public DateTime MinDateOfBirth { get; set; }

        public DateTime MaxDateOfBirth { get; set; }

        public DateTime TodayDate { get; set; }

        public DateTime MinJoiningDate { get; set; }

        private string lastName;

        public string LastName
        {
            get { return this.lastName; }
            set
            {
                this.lastName = value;
                RaisePropertyChanged(() => LastName);
                // Validate runs after the notification, so bound views see the new value before
                // errors are recomputed.
                Validate();
            }
        }

        private string firstName;

        public string FirstName
        {
            get { return this.firstName; }
            set
            {
                this.firstName = value;
                RaisePropertyChanged(() => FirstName);
                Validate();
            }
        }

        private string suffix;

        public string Suffix
        {
            get { return this.suffix; }

            set
            {
                this.suffix = value;
                RaisePropertyChanged(() => Suffix);
                Validate();
            }
        }

        private string middleInitial;

        public string MiddleInitial
        {
            get { return this.middleInitial; }
            set
            {
                this.middleInitial = value;
                RaisePropertyChanged(() => MiddleInitial);
                Validate();
            }
        }

        private string socialSecurityNumber;

        public string SocialSecurityNumber
        {
            get { return this.socialSecurityNumber; }
            set
            {
                this.socialSecurityNumber = value;
                RaisePropertyChanged(() => SocialSecurityNumber);
                Validate();
            }
        }

        private string genderId;

        public string GenderId
        {
            get { return this.genderId; }
            set
            {
                this.genderId = value;
                RaisePropertyChanged(() => GenderId);
                Validate();
            }
        }

        private DateTime dateOfBirth;

        public DateTime DateOfBirth
        {
            get { return this.dateOfBirth; }
            set
            {
                this.dateOfBirth = value;
                RaisePropertyChanged(() => DateOfBirth);
                Validate();
            }
        }

        private string prefix;

        public string Prefix
        {
            get { return this.prefix; }
            set
            {
                this.prefix = value;
                RaisePropertyChanged(() => Prefix);
                Validate();
            }
        }

        private string reasonForNoSsnId;

        public string ReasonForNoSsnId
        {
            get { return this.reasonForNoSsnId; }
            set
            {
                this.reasonForNoSsnId = value;
                RaisePropertyChanged(() => ReasonForNoSsnId);
                Validate();
            }
        }

        private string divisionId;

        public string DivisionId
        {
            get { return this.divisionId; }
            set
            {
                this.divisionId = value;
                RaisePropertyChanged(() => DivisionId);
                Validate();
            }
        }

        private string fullName;

        public string FullName
        {
            get { return this.fullName; }
            set
            {
                this.fullName = value;
                RaisePropertyChanged(() => FullName);
                Validate();
            }
        }

        private string healthRecordNumber;

        public string HealthRecordNumber
        {
            get { return this.healthRecordNumber; }
            set
            {
                this.healthRecordNumber = value;
                RaisePropertyChanged(() => HealthRecordNumber);
                Validate();
            }
        }

        private bool autoGenerateHrn;

        public bool AutoGenerateHrn
        {
            get { return this.autoGenerateHrn; }
            set
            {
                this.autoGenerateHrn = value;
                RaisePropertyChanged(() => AutoGenerateHrn);
                Validate();
            }
        }

        /// <summary>
        /// Keeps the message built by the most recent save; a new instance is created on each
        /// attempt.
        /// </summary>
        private QuickRegisterPatient RegisterPatient { get; set; }



        /// <summary>
        /// This function is called to initialize the QuickRegisterPatient ViewModel
        /// </summary>
        /// <param name="args"></param>
        public override void Initialize(params object[] args)
        {
            // With arguments, args[0] is the opener and args[1] is a name string whose text is
            // read unconditionally; with none, the name fields stay empty.
            if (args.Length != 0)
            {
                this.ViewModel = args[0] as PopupValidatingViewModel;
                // Text with a space and no comma is treated as "First Last": "John Smith" sets
                // FirstName John and LastName Smith. Any other text, including a single word, goes
                // to the comma branch.
                if (args[1].ToString().Trim().Contains(" ") && !args[1].ToString().Trim().Contains(","))
                {
                    string[] tempArray = args[1].ToString().Split(' ');
                    if (tempArray != null)
                    {
                        FirstName = tempArray[0].Trim();
                        if (tempArray.Length > 1)
                        {
                            LastName = tempArray[1].Trim();
                        }
                    }
                }
                else
                {
                    // Comma form is "Last, First": "Smith, John" sets LastName Smith and FirstName
                    // John, and "Smith" alone sets only LastName.
                    string[] tempArray = args[1].ToString().Split(',');
                    if (tempArray != null)
                    {
                        LastName = tempArray[0].Trim();
                        if (tempArray.Length > 1)
                        {
                            FirstName = tempArray[1].Trim();
                        }
                    }
                }
            }

            // The form stays busy until all four reference streams complete.
            IsBusy = true;

            // CombineLatest emits only after each of the four sources has produced a value, and
            // completes once all of them complete; the items in xlist keep the argument order.
            Observable.CombineLatest<object>(Ref.ReasonForNoSSN, Ref.Sex, Ref.MaritalStatus, Ref.Suffix)
               .Subscribe(xlist =>
               {
                   // Indexes match the CombineLatest argument order: 0 no-SSN reasons, 1 sex, 2
                   // marital status, 3 suffix. Any value that is not a List<ReferenceData> becomes
                   // null through the as cast.
                   this.ReasonForNoSsnList = (xlist[0] as List<ReferenceData>);
                   this.SexList = (xlist[1] as List<ReferenceData>);
                   this.MaritalStatusList = (xlist[2] as List<ReferenceData>);
                   this.SuffixList = (xlist[3] as List<ReferenceData>);
               },
                 () =>
                 {
                     // Runs only on completion, so dirty tracking starts after the name prefill
                     // and Facility have been set and those values do not count as user edits.
                     this.Facility = AppContext.CurrentDivision.Name;
                     IsBusy = false;
                     BeginDirtyTracking();
                     Validate();
                 });
        }



        /// <summary>
        /// This function implements the DefaultCommand 
        /// </summary>
        /// <param name="obj"></param>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // PatientFullName always holds at least the comma, so the length check is what decides
            // here. Because the limit of 30 counts the comma and spaces, "Smith,John A Jr" uses 15
            // characters.
            if (!string.IsNullOrEmpty(this.PatientFullName))
            {
                if (this.PatientFullName.Length > 30)
                {
                    // The error is built and shown on the UI dispatcher; completion is signaled
                    // there too, and the method returns without validating or sending anything.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        string template = Resources.ValidationResources.RequiredStringLength;
                        // Both named placeholders become the same marker, which the loop below
                        // renumbers {0}, {1} in the order the markers appear in the template, so
                        // string.Format fills the first one with "Full Name" and the second with
                        // "30".
                        template = template.Replace("{PropertyName}", @"{-}");
                        template = template.Replace("{MaxLength}", @"{-}");
                        int i = 0;
                        while (template.Contains("{-}"))
                        {
                            var index = template.IndexOf("{-}");
                            template = template.Remove(index, 3);
                            template = template.Insert(index, "{" + i + "}");
                            i++;
                        }
                        var errorString = string.Format(template, "Full Name", "30");
                        RaiseErrorNotification("Register Patient", errorString, null);
                        DefaultCommandCompletedObserver.OnCompleted();
                    });

                    return;
                }
            }

            // A failed validation returns without signaling DefaultCommandCompletedObserver,
            // unlike the length check above and the server response below.
            if (!Validate())
                return;
            IsBusy = true;

            //call the proxy..
            RegisterPatient = new QuickRegisterPatient();
            // AutoMapper copies this view model's matching properties onto the outgoing message.
            Mapper.Map(this, RegisterPatient);

            MessageService.Execute(RegisterPatient).
                Subscribe(res =>
                    {
                        IsBusy = false;
                        // Only the first response item is read.
                        ResponseType responseType = res[0].ResponseType;
                        switch (responseType)
                        {
                            case ResponseType.Error:
                                // An error response's code is used as the key into the module's
                                // error string resources to find the message shown.
                                RaiseErrorNotification("Register Patient", PatientWorkspaceErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                                break;
                            case ResponseType.Success:
                                var patientId = res[0].EntityId;
                                // The popup closes only when the server returned a non-empty
                                // entity id, and that id is handed to the opener when it reopens;
                                // a success without an id leaves the popup open.
                                if (!string.IsNullOrEmpty(patientId))
                                {
                                    PopupUseCaseService.CloseChildUseCase(this);

                                    if (ViewModel != null)
                                        PopupUseCaseService.EnterChildUseCase(ViewModel, patientId);
                                }
                                break;
                        }
                        // Completion is signaled for every response type, including any that match
                        // neither case.
                        DefaultCommandCompletedObserver.OnCompleted();
                    });

        }

        /// <summary>
        /// This function implements the Cancel Command
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            // Cancel reopens the opener with no patient id, in contrast to a successful save.
            PopupUseCaseService.CloseChildUseCase(this);
            if (ViewModel != null)
                PopupUseCaseService.EnterChildUseCase(ViewModel);
        }
    }
}
