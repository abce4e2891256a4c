/*
 * Backs a paged, searchable maintenance grid of eligibility modifiers and is exported for MEF
 * composition. The first load builds a DataGridCollectionView against the
 * "EligibilityModifier/Search" path, using the current division, page size, default sort and
 * current search text. Later loads, search-box edits and division changes refresh that same view.
 * Adding and editing both open the same edit use case; only editing passes the selected record's
 * ID. The selected item decides whether editing is enabled, and the grid gets fixed sort and
 * type-filter definitions.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    public class EligibilityModifiersMaintenanceItemViewModel : TableMaintenanceItemViewModel
    {
        private EligibilityModifiers selectedEligibilityModifier;
        private DataGridCollectionView<EligibilityModifiers> dataSource;

        public EligibilityModifiersMaintenanceItemViewModel()
        {
            AddEligibilityModifierCommand = new DelegateCommand(OnAddEligibilityModifier);
            EditEligibilityModifierCommand = new DelegateCommand(OnEditEligibilityModifier, CanExecuteEditEligibilityModifier);
            DoubleClickCommand = new DelegateCommand(OnDoubleClick);
            DelayTextChangedCommand = new DelegateCommand<string>(OnDelayTextChanged);
            
            // The search text starts as "~all", which is also the value used whenever the search
            // box is cleared.
            SearchText = "~all";
        }

        private bool CanExecuteEditEligibilityModifier()
        {
            // Editing needs a selection whose ID is above 1001. For example, an ID of 1002 passes,
            // but 1001 or anything lower leaves the command disabled.
            return (SelectedEligibilityModifier != null && SelectedEligibilityModifier.ID > 1001);
        }

        #region Properties

        public EligibilityModifiers SelectedEligibilityModifier
        {
            get { return selectedEligibilityModifier; }
            set
            {
                // Store the value before raising CanExecuteChanged, because the command's check
                // reads this property.
                selectedEligibilityModifier = value;
                ((DelegateCommand)EditEligibilityModifierCommand).RaiseCanExecuteChanged();

                RaisePropertyChanged(() => SelectedEligibilityModifier);
            }
        }

        public DataGridCollectionView<EligibilityModifiers> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        public ObservableCollection<ISortExpression> SortExpressions
        {
            // Each read returns a new collection built from the iterator below, so the definitions
            // are created again on every access.
            get { return new ObservableCollection<ISortExpression>(sortExpressions); }
        }

        public ObservableCollection<FilterExpression<EligibilityModifiers>> FilterExpressions
        {
            get { return new ObservableCollection<FilterExpression<EligibilityModifiers>>(filterExpressions); }
        }

        private IEnumerable<FilterExpression<EligibilityModifiers>> filterExpressions
        {
            get
            {
                // Yields one "Type" filter group. The "All" entry has a null predicate, and each
                // other entry keeps only rows whose Code exactly equals its label, with case
                // counted.
                yield return new FilterExpression<EligibilityModifiers>("Type", null, FilterMode.Equals)
                    .Add(new FilterExpression<EligibilityModifiers>("All", null, FilterMode.Equals))
                         .Add(new FilterExpression<EligibilityModifiers>("A", x => x.Code == "A", FilterMode.Equals))
                         .Add(new FilterExpression<EligibilityModifiers>("C", x => x.Code == "C", FilterMode.Equals))
                         .Add(new FilterExpression<EligibilityModifiers>("D", x => x.Code == "D", FilterMode.Equals))
                         .Add(new FilterExpression<EligibilityModifiers>("I", x => x.Code == "I", FilterMode.Equals))
                         .Add(new FilterExpression<EligibilityModifiers>("L", x => x.Code == "L", FilterMode.Equals))
                         .Add(new FilterExpression<EligibilityModifiers>("N", x => x.Code == "N", FilterMode.Equals))
                         .Add(new FilterExpression<EligibilityModifiers>("P", x => x.Code == "P", FilterMode.Equals))
                         .Add(new FilterExpression<EligibilityModifiers>("NL", x => x.Code == "NL", FilterMode.Equals))
                    .Add(new FilterExpression<EligibilityModifiers>("ICDP", x => x.Code == "ICDP", FilterMode.Equals));
            }
        }

        private IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<EligibilityModifiers, string>("Name", x => x.Name);
                yield return new SortExpression<EligibilityModifiers, string>("Type", x => x.Code);
            }
        }

        public ISortExpression DefaultSortExpression
        {
            get
            {
                // The first yielded sort is used as the default, so the grid starts out sorted by
                // Name.
                return SortExpressions.FirstOrDefault();
            }
        }

        private string searchText;

        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }

        public ICommand AddEligibilityModifierCommand { get; private set; }
        public ICommand EditEligibilityModifierCommand { get; private set; }
        public ICommand DoubleClickCommand { get; private set; }

        public ICommand DelayTextChangedCommand { get; private set; }

        #endregion

        #region Methods

        private void OnAddEligibilityModifier()
        {
            // Opening the edit view with no query means a new record is being created.
            WorkspaceService.OpenApplicationUseCase("EligibilityModifiersMaintenanceItemEditView", null, null);
        }

        private void OnEditEligibilityModifier()
        {
            // The command may run by double-click even when the grid has not re-queried
            // CanExecute, so the same rule is checked again here.
            if (SelectedEligibilityModifier == null || !CanExecuteEditEligibilityModifier())
                return;

            var query = new UriQuery 
            {
                { "EligibilityModifierId", SelectedEligibilityModifier.ID.ToString() }
            };

            WorkspaceService.OpenApplicationUseCase("EligibilityModifiersMaintenanceItemEditView", query, null);
        }

        private void OnDoubleClick()
        {
            OnEditEligibilityModifier();
        }

        private void OnDelayTextChanged(string enteredText)
        {
            // Blank or whitespace-only input becomes "~all"; other input is trimmed and
            // upper-cased, so "  abc " becomes "ABC".
            SearchText = string.IsNullOrWhiteSpace(enteredText) ? "~all" : enteredText.Trim().ToUpper();
            // The encoded text is what gets stored and sent, so SearchText raises PropertyChanged
            // twice per change and keeps the encoded form.
            SearchText = DataEncoder.EncodeParameter(SearchText);
            DataSource.Refresh(SearchText);
        }

        #endregion

        #region Overriden methods

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (DataSource == null)
            {
                // The view is created asynchronously on the dispatcher. DataSource therefore stays
                // null until the callback runs, and OnCompleted fires only after the view exists.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    DataSource = new DataGridCollectionView<EligibilityModifiers>("EligibilityModifier/Search"
                        , AppContext.CurrentDivision.ID
                        , null
                        , PageSize
                        , null
                        , DefaultSortExpression
                        , SearchText);

                    if (loadParams.OnCompleted != null)
                        loadParams.OnCompleted();
                });

            }
            else
            {
                // A refresh is skipped while the view is still loading, so overlapping requests
                // are not issued.
                if (DataSource.IsBusy)
                    return;

                // Reload the page the user is on with the current search text, instead of going
                // back to the first page. Only the first-load branch invokes OnCompleted.
                int index = DataSource.PageIndex;
                DataSource.Refresh(index, SearchText);
            }
        }

        protected override void LoadData()
        {
            // This goes through the base class's load command with RefreshCache set, not by
            // calling ExecuteLoadCommand directly.
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        public override void OnDivisionChanged(Client.Infrastructure.Events.DivisionChangedEvent args)
        {
            // Reloads for the new division. Before the first load there is nothing to refresh;
            // the first load uses the current division.
            if (DataSource == null)
                return;

            // This uses the Refresh overload that takes the division ID, so search text and page
            // are not passed here.
            DataSource.Refresh(AppContext.CurrentDivision.ID);
        }

        #endregion
    }
}
