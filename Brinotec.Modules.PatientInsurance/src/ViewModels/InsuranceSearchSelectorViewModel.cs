/*
 * Lets a user pick an insurer or a guarantor insurer for a patient, then hands off to another
 * patient use case through the workspace service. Initialize reads PatientId from the navigation
 * parameters, and every query and workspace call then passes it on, so it must run before the
 * commands are used. Selecting an insurer asks the "InsuranceNavigation" query where to go next.
 * That query either raises an error dialog when a conflict is reported or opens the returned use
 * case. Guarantor search refills Insurers from a streamed query, and cancel resets the patient's
 * workspace.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using Client.Infrastructure.Commands;
    using Client.Infrastructure.Services;
    using Client.Infrastructure.ViewModel;
    using Common.Models;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.Regions;
    using Models;
    using NLog;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows.Input;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InsuranceSearchSelectorViewModel : NavigationAwareViewModel
    {
        /// <summary>
        /// Assigned in the constructor and written to only by the error handler of the insurer
        /// selection query.
        /// </summary>
        private readonly Logger logger;

        private bool setDefaultFocus;

        /// <summary>
        /// Set from the "IsAddGurantor" navigation parameter in Initialize, and false when that
        /// parameter is absent.
        /// </summary>
        private bool isAddGuarantor;

        private ObservableCollection<Insurer> insurerSearchResults;

        private ObservableCollection<GuarantorInsurer> insurers;

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        /// <summary>
        /// Raised with a Confirmation so the view can show a dialog, both for a reported conflict
        /// and for a failed selection query.
        /// </summary>
        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; set; }

        /// <summary>
        /// Null until Initialize runs; IsNavigationTarget compares it with the incoming "PatientId"
        /// parameter.
        /// </summary>
        protected string PatientId { get; set; }

        public InsuranceSearchSelectorViewModel()
        {
            // The cancel command sets KeepAlive to false again before resetting the workspace.
            this.KeepAlive = false;
            this.InsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(this.OnInsurerSearch);
            this.InsurerSelectedCommand = new DelegateCommand<Insurer>(this.OnInsurerSelectedCommand);
            this.GuarantorSearchCommand = new DelegateCommand<string>(this.OnGuarantorSearchCommand);
            this.AddGuarantorCommand = new DelegateCommand<GuarantorInsurer>(this.OnAddGuarantorCommand);
            // Both lists exist before any search, so bindings and the searches never start from a
            // null collection.
            this.InsurerSearchResults = new ObservableCollection<Insurer>();
            this.Insurers = new ObservableCollection<GuarantorInsurer>();
            this.ErrorNotificationRequest = new InteractionRequest<Confirmation>();
            this.SetDefaultFocus = false;
            this.logger = LogManager.GetCurrentClassLogger();
        }

        public ICommand InsurerSearchCommand { get; set; }

        public ICommand InsurerSelectedCommand { get; private set; }

        public ICommand GuarantorSearchCommand { get; private set; }

        public ICommand AddGuarantorCommand { get; private set; }

        private void OnInsurerSelectedCommand(Insurer selectedInsurer)
        {
            // A null selection is ignored, and IsBusy is left as it was.
            if (selectedInsurer != null)
            {
                this.IsBusy = true;
                var navInsurerParam = new InsurerSelectionParameters
                {
                    InsurerId = selectedInsurer.ID.ToString(),
                    PatientId = this.PatientId,
                    InsurerName = selectedInsurer.Name,
                    InsurerTypeCode = selectedInsurer.InsurerType.Code,
                    ScreenDisplayCode = selectedInsurer.ScreenDisplay == null ? null : selectedInsurer.ScreenDisplay.Code
                };

                // IsBusy is cleared in every callback (value, error and completion), so the view
                // is released whichever way the query ends.
                var insurerQuery = this.DataQueryService.GetData<InsurerSelectionParameters, InsurerNavigationResult>("InsuranceNavigation", navInsurerParam);
                insurerQuery.Subscribe(
                    (navParameters) =>
                        {
                            this.IsBusy = false;
                            // A null result only clears IsBusy; no dialog is shown and no
                            // navigation happens.
                            if (navParameters != null)
                            {
                                // A non-empty ConflictNavigationUri stops navigation and shows a
                                // dialog. The message is chosen by whether NavigationUri, not the
                                // conflict URI, contains "RailRoad".
                                if (!string.IsNullOrEmpty(navParameters.ConflictNavigationUri))
                                {
                                    var confirm = new Confirmation { Title = "Insurance Selection Error" };
                                    if (navParameters.NavigationUri.Contains("RailRoad"))
                                    {
                                        confirm.Content = "The patient has an existing Medicare";
                                    }
                                    else
                                    {
                                        confirm.Content = "The patient has an existing Railraod";
                                    }

                                    this.ErrorNotificationRequest.Raise(confirm);
                                }
                                else
                                {
                                    // The result carries one key and value, which become the whole
                                    // query for the target use case; for example, Key "A" with
                                    // Value "1" gives A=1.
                                    var parameters = new UriQuery();
                                    parameters.Add(navParameters.Key, navParameters.Value);

                                    this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, navParameters.NavigationUri, parameters);
                                }
                            }
                        },
                    (e) =>
                        {
                            // On failure the exception is logged and a generic message is shown
                            // instead of the navigation result.
                            this.logger.Error(e);
                            this.IsBusy = false;
                            this.ErrorNotificationRequest.Raise(new Confirmation { Title = "Insurance Selection Error", Content = "The insurer selection could not be completed." });
                        },
                    () => this.IsBusy = false);
            }
        }

        private void OnAddGuarantorCommand(GuarantorInsurer selectedInsurer)
        {
            // With a selection, the guarantor editor opens with that insurer's ID as "InsurerId";
            // with none, it opens without parameters.
            if (selectedInsurer != null)
            {
                var parameters = new UriQuery { { "InsurerId", selectedInsurer.ID } };
                this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "GuarantorEditView", parameters);
            }
            else
            {
                this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "GuarantorEditView", null);
            }
        }

        private void OnGuarantorSearchCommand(string searchText)
        {
            // Insurers is created in the constructor, so it is available before the first search.
            this.Insurers.Clear();

            // Null or empty text leaves the list empty after the clear and sends no query.
            if (!string.IsNullOrEmpty(searchText))
            {
                this.DataQueryService.GetDataItems<GuarantorInsurer>("GuarantorInsurer", "Search", searchText)
                    .Subscribe(
                        p =>
                            {
                                // Items are appended one at a time as the query emits them, and
                                // null items are skipped.
                                if (p != null)
                                {
                                    this.Insurers.Add(p);
                                }
                            });
            }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged, so setting
        /// true again in Initialize still notifies.
        /// </summary>
        public bool SetDefaultFocus
        {
            get { return this.setDefaultFocus; }
            set
            {
                this.setDefaultFocus = value;
                this.RaisePropertyChanged(() => this.SetDefaultFocus);
            }
        }

        public bool IsAddGuarantor
        {
            get { return this.isAddGuarantor; }
            set
            {
                this.isAddGuarantor = value;
                this.RaisePropertyChanged(() => this.IsAddGuarantor);
            }
        }

        public ObservableCollection<Insurer> InsurerSearchResults
        {
            get { return this.insurerSearchResults; }
            set
            {
                this.insurerSearchResults = value;
                this.RaisePropertyChanged(() => this.InsurerSearchResults);
            }
        }

        public ObservableCollection<GuarantorInsurer> Insurers
        {
            get { return this.insurers; }
            set
            {
                this.insurers = value;
                this.RaisePropertyChanged(() => this.Insurers);
            }
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            this.PatientId = navigationContext.Parameters["PatientId"];
            var isGuara = navigationContext.Parameters["IsAddGurantor"];
            // bool.Parse accepts "true" or "false" in any letter case and throws FormatException
            // for any other text, so only an absent parameter defaults to false.
            this.IsAddGuarantor = isGuara != null ? bool.Parse(isGuara) : false;
            // Set last, after PatientId and the flag have been read.
            this.SetDefaultFocus = true;
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Reuse needs the base check and an exact string match on PatientId, so a different
            // patient gets a new instance.
            return base.IsNavigationTarget(navigationContext) && navigationContext.Parameters["PatientId"] == this.PatientId;
        }

        protected override void ExecuteCancelCommand()
        {
            KeepAlive = false;
            // Resets the workspace of the current patient rather than navigating back within this
            // view.
            this.PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
        }

        /// <summary>
        /// Insurers whose name, long name, tax id or control number match the text (Insurer/Search).
        /// </summary>
        private void OnInsurerSearch(AutoCompleteSearchCommandArgs args)
        {
            // The text taken from the args is the search term for the "Insurer"/"Search" query;
            // the results, the args and the bound InsurerSearchResults collection are passed
            // together to SearchResults.Fill.
            SearchResults.Fill(DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, InsurerSearchResults);
        }
    }
}
