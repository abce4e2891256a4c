/*
 * Shows one incomplete chart for editing, with its tracking actions and its deficiency rows.
 * Initialize loads the chart, the active deficiency types and the division's ADT parameters
 * together, then calls Load. Load copies the chart's dates into plain properties, and
 * RefreshActions turns those dates into the taken and still-available action lists. Adding or
 * removing an action only changes a date (and, for coding and bill prep, a person) through
 * SetActionDate, which rebuilds both lists. On save, BuildMessages maps this view model and each
 * new or changed deficiency row into messages sent together. A fully successful response raises
 * two change events and resets the patient workspace.
 */
namespace Brinotec.Modules.Adt.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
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
    using Brinotec.Common.Models;
    using Brinotec.Modules.Adt.Constants;
    using Brinotec.Modules.Adt.Events;
    using Brinotec.Modules.Adt.Messages;
    using Brinotec.Modules.Adt.Resources;
    using Brinotec.Modules.Adt.Shared.Models;

    /// <summary>
    /// One incomplete chart of the patient (GET IncompleteChart/{IncompleteChartId}): its tracking
    /// actions (received, tagged, insurance identified, ready to code, coded, completed, bill prep,
    /// billed, deleted - those the division's ADT parameters use), comments and deficiencies.
    /// Save sends ChangePatientIncompleteChart, then AddDeficiencyToIncompleteChart for each new
    /// deficiency and ChangeIncompleteChartDeficiency for each changed one, in one request.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientIncompleteChartEditViewModel : PatientWorkspaceEditViewModel
    {
        private string incompleteChartId;
        private IncompleteChart incompleteChart;
        /// <summary>
        /// The division parameters. They stay null until loaded; while null, IsTracked treats every
        /// action as tracked and new deficiencies get zero days to delinquency.
        /// </summary>
        private GarralinAdtParameters parameters;
        private Person chartCodedBy;
        private Person billPrepDoneBy;
        private string comments;
        private DateTime? surgeryDate;
        private IncompleteChartDeficiencyViewModel selectedDeficiency;
        private List<ChartDeficiency> chartDeficiencies;

        public PatientIncompleteChartEditViewModel()
        {
            ChartActions = new ObservableCollection<ChartAction>();
            AvailableActions = new ObservableCollection<ChartActionType>();
            Deficiencies = new ObservableCollection<IncompleteChartDeficiencyViewModel>();
            ProviderSearchResults = new ObservableCollection<Person>();
            ChartDeficiencies = new List<ChartDeficiency>();
            AddActionCommand = new DelegateCommand<object>(ExecuteAddActionCommand);
            RemoveActionCommand = new DelegateCommand<ChartAction>(ExecuteRemoveActionCommand);
            AddDeficiencyCommand = new DelegateCommand(ExecuteAddDeficiencyCommand);
            ProviderSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteProviderSearchCommand);
        }

        #region Chart fields (names of ChangePatientIncompleteChart)

        public string IncompleteChartId
        {
            get { return incompleteChartId; }
            set { incompleteChartId = value; RaisePropertyChanged(() => IncompleteChartId); }
        }

        public IncompleteChart IncompleteChart
        {
            get { return incompleteChart; }
            set { incompleteChart = value; RaisePropertyChanged(() => IncompleteChart); }
        }

        public Person ChartCodedBy
        {
            get { return chartCodedBy; }
            set { chartCodedBy = value; RaisePropertyChanged(() => ChartCodedBy); }
        }

        /// <summary>
        /// Filled only in BuildMessages, from ChartCodedBy, just before the view model is mapped
        /// into the message. The same holds for BillPrepDoneById below.
        /// </summary>
        public string ChartCodedById { get; set; }

        public Person BillPrepDoneBy
        {
            get { return billPrepDoneBy; }
            set { billPrepDoneBy = value; RaisePropertyChanged(() => BillPrepDoneBy); }
        }

        public string BillPrepDoneById { get; set; }

        public string Comments
        {
            get { return comments; }
            set { comments = value; RaisePropertyChanged(() => Comments); }
        }

        public DateTime? SurgeryDate
        {
            get { return surgeryDate; }
            set { surgeryDate = value; RaisePropertyChanged(() => SurgeryDate); }
        }

        /// <summary>
        /// These dates raise no change of their own. The view follows them through ChartActions and
        /// AvailableActions, which SetActionDate rebuilds.
        /// </summary>
        public DateTime? DateChartReceived { get; set; }

        public DateTime? DateChartTagged { get; set; }

        public DateTime? DateInsuranceIdentified { get; set; }

        public DateTime? ReadyToCodeDate { get; set; }

        public DateTime? DateChartCoded { get; set; }

        public DateTime? DateChartCompleted { get; set; }

        public DateTime? DateBillPrepCompleted { get; set; }

        public DateTime? DateBilled { get; set; }

        public DateTime? DeleteDate { get; set; }

        #endregion

        #region One deficiency's fields (the IncompleteChartProvider map of AdtModule.SetupMapper fills them)

        public string ProviderId { get; set; }

        public string ChartDeficiencyId { get; set; }

        public DateTime? DateDelinquent { get; set; }

        public DateTime? DateResolved { get; set; }

        public DateTime? DateDeleted { get; set; }

        #endregion

        /// <summary>
        /// The actions taken on the chart, in the order of their dates.
        /// </summary>
        public ObservableCollection<ChartAction> ChartActions { get; private set; }

        /// <summary>
        /// The actions the division tracks (GarralinAdtParameters ...InIce flags) that the chart lacks.
        /// </summary>
        public ObservableCollection<ChartActionType> AvailableActions { get; private set; }

        public ObservableCollection<IncompleteChartDeficiencyViewModel> Deficiencies { get; private set; }

        public IncompleteChartDeficiencyViewModel SelectedDeficiency
        {
            get { return selectedDeficiency; }
            set { selectedDeficiency = value; RaisePropertyChanged(() => SelectedDeficiency); }
        }

        public List<ChartDeficiency> ChartDeficiencies
        {
            get { return chartDeficiencies; }
            set { chartDeficiencies = value; RaisePropertyChanged(() => ChartDeficiencies); }
        }

        public ObservableCollection<Person> ProviderSearchResults { get; private set; }

        public ICommand AddActionCommand { get; private set; }

        public ICommand RemoveActionCommand { get; private set; }

        public ICommand AddDeficiencyCommand { get; private set; }

        public ICommand ProviderSearchCommand { get; private set; }

        public override string ToString()
        {
            return "Incomplete Chart";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IncompleteChartId = navigationContext.Parameters[AdtParameterNames.IncompleteChartId];
            IsBusy = true;

            var chart = DataQueryService.GetDataItem<IncompleteChart>("IncompleteChart", IncompleteChartId, true, 5);
            var deficiencies = DataQueryService.GetDataItems<ChartDeficiency>("ChartDeficiencies", "Search", "~all").Buffered(500);
            var divisionParameters = DataQueryService.GetDataItem<GarralinAdtParameters>("GarralinAdtParameters", AppContext.CurrentDivision.ID.ToString());

            // CombineLatest calls back only after all three have produced a value. Only active
            // deficiency types are offered.
            Observable.CombineLatest<object>(chart, deficiencies, divisionParameters).Subscribe(x =>
            {
                ChartDeficiencies = ((List<ChartDeficiency>)x[1]).Where(d => d.Active).ToList();
                parameters = x[2] as GarralinAdtParameters;
                // ChartDeficiencies and parameters are set before Load, because Load matches rows
                // against the first and RefreshActions reads the second through IsTracked.
                Load(x[0] as IncompleteChart);
            }, () =>
            {
                IsBusy = false;
                // Runs only after all three queries complete, so the values set by Load happen
                // before dirty tracking starts.
                BeginDirtyTracking();
            });
        }

        /// <summary>
        /// Shows the chart: its fields, the actions taken (from its dates) and its deficiencies.
        /// </summary>
        public void Load(IncompleteChart chart)
        {
            IncompleteChart = chart;
            if (chart == null)
            {
                return;
            }

            // The ID is replaced by the loaded chart's numeric ID, which BuildMessages later
            // parses.
            IncompleteChartId = chart.ID.ToString();
            ChartCodedBy = chart.ChartCodedBy;
            BillPrepDoneBy = chart.BillPrepDoneBy;
            Comments = chart.Comments;
            SurgeryDate = chart.SurgeryDate;
            DateChartReceived = chart.DateChartReceived;
            DateChartTagged = chart.DateChartTagged;
            DateInsuranceIdentified = chart.DateInsuranceIdentified;
            ReadyToCodeDate = chart.ReadyToCodeDate;
            DateChartCoded = chart.DateChartCoded;
            DateChartCompleted = chart.DateChartCompleted;
            DateBillPrepCompleted = chart.DateBillPrepCompleted;
            DateBilled = chart.DateBilled;
            DeleteDate = chart.DeleteDate;
            // Runs after all nine dates and both persons are set, since the action lists are built
            // from them.
            RefreshActions();

            Deficiencies.Clear();
            foreach (var provider in chart.Providers ?? new List<IncompleteChartProvider>())
            {
                var row = new IncompleteChartDeficiencyViewModel();
                // The mapper fills the row from the provider record. The lines below then set the
                // ID, provider and deficiency type by hand.
                Mapper.Map(provider, row);
                row.Id = provider.ID;
                row.SelectedProvider = provider.Provider;
                // The deficiency type is taken from the active list when its ID is there.
                // Otherwise the chart's own object is used, so an inactive type still shows.
                row.SelectedChartDeficiency = provider.ChartDeficiency == null ? null : ChartDeficiencies.FirstOrDefault(d => d.ID == provider.ChartDeficiency.ID) ?? provider.ChartDeficiency;
                // Every row receives the same Providers list of the chart.
                row.Providers = chart.Providers;
                row.StartingDeficiency = provider;
                // Tracking starts only after the row is fully filled. ExecuteAddDeficiencyCommand
                // does the same for new rows, and BuildMessages relies on the row's IsNew and
                // Changed flags.
                row.BeginTracking();
                Deficiencies.Add(row);
            }
        }

        /// <summary>
        /// The date of each action type, and who did it where the chart records it (coded, bill prep).
        /// </summary>
        private IEnumerable<Tuple<ChartActionType, string, DateTime?, Person>> Actions()
        {
            // Each tuple is (action type, label, date, person). The null casts give Tuple.Create a
            // Person type for the fourth item. Only coding and bill prep carry a person. This
            // order also breaks ties when RefreshActions sorts by date.
            yield return Tuple.Create(ChartActionType.Recieved, "Chart Received", DateChartReceived, (Person)null);
            yield return Tuple.Create(ChartActionType.Tagged, "Chart Tagged", DateChartTagged, (Person)null);
            yield return Tuple.Create(ChartActionType.Insurance, "Insurance Identified", DateInsuranceIdentified, (Person)null);
            yield return Tuple.Create(ChartActionType.Ready, "Ready To Code", ReadyToCodeDate, (Person)null);
            yield return Tuple.Create(ChartActionType.Coded, "Chart Coded", DateChartCoded, ChartCodedBy);
            yield return Tuple.Create(ChartActionType.Completed, "Chart Completed", DateChartCompleted, (Person)null);
            yield return Tuple.Create(ChartActionType.Prep, "Bill Prep Completed", DateBillPrepCompleted, BillPrepDoneBy);
            yield return Tuple.Create(ChartActionType.Billed, "Billed", DateBilled, (Person)null);
            yield return Tuple.Create(ChartActionType.Deleted, "Deleted", DeleteDate, (Person)null);
        }

        /// <summary>
        /// Whether the division's parameters use the action (completion and deletion always apply).
        /// </summary>
        public bool IsTracked(ChartActionType type)
        {
            if (parameters == null)
            {
                // Before the parameters arrive, every action is offered.
                return true;
            }

            switch (type)
            {
                case ChartActionType.Recieved: return parameters.DateChartRecievedInIce;
                case ChartActionType.Tagged: return parameters.DateChartTaggedUsedInIce;
                case ChartActionType.Insurance: return parameters.DateInsuranceIdentified;
                case ChartActionType.Ready: return parameters.ReadyToCodeDateInIce;
                case ChartActionType.Coded: return parameters.DateChartCodedUsedInIce;
                // Bill prep is offered only when the division both tracks bill prep and uses its
                // date.
                case ChartActionType.Prep: return parameters.BillPrepTracked && parameters.DateBillPrepUsedInIce;
                case ChartActionType.Billed: return parameters.DateBilledUsedInIce;
                // Chart completion, deletion and any other type fall here and are always offered.
                default: return true;
            }
        }

        private void RefreshActions()
        {
            ChartActions.Clear();
            AvailableActions.Clear();
            foreach (var action in Actions())
            {
                // An action with a date is listed as taken even when the division does not track
                // it. An undated action is offered only if IsTracked allows it. An undated,
                // untracked action appears in neither list.
                if (action.Item3.HasValue)
                {
                    ChartActions.Add(new ChartAction
                    {
                        ActionType = action.Item1,
                        ActionLabel = action.Item2,
                        ActionDate = action.Item3.Value,
                        ActionBy = action.Item4,
                        ShowActionBy = action.Item4 != null,
                        ActionByLabel = action.Item4 != null ? "By" : null
                    });
                }
                else if (IsTracked(action.Item1))
                {
                    AvailableActions.Add(action.Item1);
                }
            }

            // The sort by date is stable. For example, an action received on day 5 and one coded
            // on day 2 are listed coded first, and actions on the same day keep the order of
            // Actions().
            var ordered = ChartActions.OrderBy(a => a.ActionDate).ToList();
            ChartActions.Clear();
            ChartActions.AddRange(ordered);
        }

        /// <summary>
        /// Records the action as taken today; coding and bill prep are recorded as done by the
        /// signed-in user.
        /// </summary>
        private void ExecuteAddActionCommand(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            // The parameter may be the enum value itself or its name in any letter case. A name
            // that is not in ChartActionType makes Enum.Parse throw.
            var type = parameter is ChartActionType ? (ChartActionType)parameter : (ChartActionType)Enum.Parse(typeof(ChartActionType), parameter.ToString(), true);
            // The signed-in user is copied into a new Person with only Id and Name. With no user
            // signed in, the person is null.
            var user = AppContext.CurrentUser != null ? new Person { Id = AppContext.CurrentUser.Id, Name = AppContext.CurrentUser.Name } : null;
            // The day is taken without a time part. SetActionDate ignores the person for every
            // type except coding and bill prep.
            SetActionDate(type, DateTime.Today, user);
        }

        private void ExecuteRemoveActionCommand(ChartAction action)
        {
            if (action != null)
            {
                // Removing clears the date and, for coding or bill prep, the person. The action
                // then moves back to AvailableActions if it is tracked.
                SetActionDate(action.ActionType, null, null);
            }
        }

        public void SetActionDate(ChartActionType type, DateTime? date, Person by)
        {
            // A type with no case sets nothing, yet the lists are still rebuilt below.
            switch (type)
            {
                case ChartActionType.Recieved: DateChartReceived = date; break;
                case ChartActionType.Tagged: DateChartTagged = date; break;
                case ChartActionType.Insurance: DateInsuranceIdentified = date; break;
                case ChartActionType.Ready: ReadyToCodeDate = date; break;
                case ChartActionType.Coded: DateChartCoded = date; ChartCodedBy = by; break;
                case ChartActionType.Completed: DateChartCompleted = date; break;
                case ChartActionType.Prep: DateBillPrepCompleted = date; BillPrepDoneBy = by; break;
                case ChartActionType.Billed: DateBilled = date; break;
                case ChartActionType.Deleted: DeleteDate = date; break;
            }

            RefreshActions();
            // The collection instance never changes. This raise is what tells the view the actions
            // changed.
            RaisePropertyChanged(() => ChartActions);
        }

        /// <summary>
        /// A new deficiency, delinquent after the division's days to delinquency.
        /// </summary>
        private void ExecuteAddDeficiencyCommand()
        {
            var row = new IncompleteChartDeficiencyViewModel
            {
                Providers = IncompleteChart != null ? IncompleteChart.Providers : new List<IncompleteChartProvider>(),
                DateDelinquent = DateTime.Today.AddDays(parameters != null ? parameters.DaysToDelinquency : 0)
            };
            row.BeginTracking();
            Deficiencies.Add(row);
            // The new row is selected so it is the one shown for editing.
            SelectedDeficiency = row;
        }

        private void ExecuteProviderSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, ProviderSearchResults);
        }

        /// <summary>
        /// The messages a save sends: the chart, then each new and each changed deficiency.
        /// </summary>
        public List<IMessage> BuildMessages()
        {
            // The two IDs are copied from the chosen persons before the view model is mapped into
            // ChangePatientIncompleteChart. A cleared person sends null.
            ChartCodedById = ChartCodedBy != null ? ChartCodedBy.Id : null;
            BillPrepDoneById = BillPrepDoneBy != null ? BillPrepDoneBy.Id : null;
            // IncompleteChartId must be numeric. After Load it is the chart's own ID; a
            // non-numeric value makes long.Parse throw before any message is built.
            var chartId = long.Parse(IncompleteChartId);

            var messages = new List<IMessage>();
            var chart = new ChangePatientIncompleteChart();
            Mapper.Map(this, chart);
            messages.Add(chart);

            // New rows become add messages and existing rows that changed become change messages.
            // Unchanged existing rows send nothing. The chart ID is set after mapping, so it
            // overrides whatever the mapper copied.
            foreach (var row in Deficiencies.Where(d => d.IsNew))
            {
                var add = new AddDeficiencyToIncompleteChart();
                Mapper.Map(row, add);
                add.IncompleteChartId = chartId;
                messages.Add(add);
            }

            foreach (var row in Deficiencies.Where(d => !d.IsNew && d.Changed))
            {
                var change = new ChangeIncompleteChartDeficiency();
                Mapper.Map(row, change);
                change.IncompleteChartId = chartId;
                messages.Add(change);
            }

            // The order is always the chart, then the additions, then the changes.
            return messages;
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // A single invalid deficiency row stops the save. Nothing is sent and no error is
            // shown, but the completion observer is still signalled.
            if (Deficiencies.Any(d => !d.Valid))
            {
                DefaultCommandCompletedObserver.OnCompleted();
                return;
            }

            IsBusy = true;
            MessageService.Execute(BuildMessages().ToArray()).Subscribe(resp =>
            {
                if (resp.All(r => r.ResponseType == ResponseType.Success))
                {
                    // Both events are published after a save in which every response succeeded:
                    // one names the patient, the other carries no data.
                    EventAggregator.Publish(new PatientIncompleteChartChangedEvent { PatientId = PatientId });
                    EventAggregator.Publish(new IncompleteChartChanged());
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    var code = resp.First(r => r.ResponseType != ResponseType.Success).ResponseCode;
                    // Only the first failing response is reported. Its code is looked up in
                    // AdtErrorStrings, falling back to the raw code, and a null code is looked up
                    // as an empty name.
                    RaiseErrorNotification(ToString(), AdtErrorStrings.ResourceManager.GetString(code ?? string.Empty) ?? code);
                }

                DefaultCommandCompletedObserver.OnCompleted();
            }, () => IsBusy = false);
        }
    }
}
