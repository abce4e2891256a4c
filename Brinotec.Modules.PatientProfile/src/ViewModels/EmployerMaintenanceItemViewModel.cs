/*
 * Lists employers in a paged grid sorted by name, with a search box and commands that open an edit
 * view to add or change an employer. The grid's data source is created lazily on the first load,
 * on the UI dispatcher, searching all employers of the current division with the "~all" search
 * value. Later loads refresh the current page with the stored search text. Search text changes and
 * division changes refresh that same data source, so it must exist before either can act.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Util;
using Microsoft.Practices.Prism;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    public class EmployerMaintenanceItemViewModel : TableMaintenanceItemViewModel
    {
        /// <summary>
        /// Backing field for the selected grid row; its setter also drives CanEditEmployer.
        /// </summary>
        private Employer selectedEmployer;
        public Employer SelectedEmployer
        {
            get { return selectedEmployer; }
            set
            {
                this.selectedEmployer = value;
                this.RaisePropertyChanged(() => this.SelectedEmployer);
                // Editing follows the selection: any non-null employer enables it and clearing the
                // selection disables it.
                this.CanEditEmployer = value != null;
            }
        }

        private bool canEditEmployer;
        public bool CanEditEmployer
        {
            get { return canEditEmployer; }
            set
            {
                this.canEditEmployer = value;
                this.RaisePropertyChanged(() => this.CanEditEmployer);
            }
        }

        public DelegateCommand AddEmployerCommand { get; private set; }
        public DelegateCommand EditEmployerCommand { get; private set; }
        public DelegateCommand DoubleClickCommand { get; private set; }
        public DelegateCommand<string> DelayTextChangedCommand { get; private set; }
        
        private string searchText;
        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                this.searchText = value;
                this.RaisePropertyChanged(() => this.SearchText);
            }
        }

        public ObservableCollection<FilterExpression<Employer>> FilterExpressions
        {
            // Each read builds a new collection from filterExpressions, which yields one null
            // element, so the collection always holds a single null entry.
            get { return new ObservableCollection<FilterExpression<Employer>>(this.filterExpressions); }
        }
        private IEnumerable<FilterExpression<Employer>> filterExpressions
        {
            get
            {
                yield return null;
            }
        }

        public ISortExpression DefaultSortExpression
        {
            // A new instance is built on every read; it sorts by Name ascending and is handed to
            // the data source when it is first created.
            get { return new SortExpression<Employer, string>("Name", x => x.Name, ListSortDirection.Ascending); }
        }

        private DataGridCollectionView<Employer> dataSource;

        public DataGridCollectionView<Employer> DataSource
        {
            get { return dataSource; }
            set
            {
                this.dataSource = value;
                this.RaisePropertyChanged(() => this.DataSource);
            }
        }

        public EmployerMaintenanceItemViewModel()
        {
            this.AddEmployerCommand = new DelegateCommand(this.OnAddEmployer);
            this.EditEmployerCommand = new DelegateCommand(this.OnEditEmployer);
            this.DoubleClickCommand = new DelegateCommand(this.OnDoubleClick);
            this.DelayTextChangedCommand = new DelegateCommand<string>(this.OnDelayTextChanged);
            // "~all" is the same search value OnDelayTextChanged falls back to for blank text and
            // the first load passes to the data source.
            this.SearchText = "~all";
            // Passed to the data source constructor as the number of rows per page.
            this.PageSize = 17;
        }

        private void OnAddEmployer()
        {
            // No query is passed, unlike OnEditEmployer, so the edit view receives no EmployerId.
            this.WorkspaceService.OpenApplicationUseCase("EmployerMaintenanceItemEditView");
        }

        private void OnEditEmployer()
        {
            // Both checks are needed because CanEditEmployer is publicly settable and can be
            // turned off while an employer is still selected.
            if (this.SelectedEmployer == null || !this.CanEditEmployer)
            {
                return;
            }

            // The employer's ID travels as text under the "EmployerId" key of the use case query.
            var uriQuery = new UriQuery { { "EmployerId", this.SelectedEmployer.ID.ToString() } };
            this.WorkspaceService.OpenApplicationUseCase("EmployerMaintenanceItemEditView",uriQuery);
        }

        private void OnDoubleClick()
        {
            // Reuses the edit path and its guard, so a double-click with no selection does
            // nothing.
            this.OnEditEmployer();
        }

        private void OnDelayTextChanged(string enteredText)
        {
            // Null, empty or whitespace-only input, for example "   ", becomes "~all".
            this.SearchText = string.IsNullOrWhiteSpace(enteredText) ? "~all" : enteredText;
            // The encoded form is stored back into SearchText, so later page reloads in
            // ExecuteLoadCommand reuse the encoded text.
            this.SearchText = DataEncoder.EncodeParameter(this.SearchText);
            // Expects the first load to have created DataSource already.
            this.DataSource.Refresh(this.SearchText);
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (this.DataSource == null)
            {
                // Creation is queued on the UI dispatcher and this method returns at once, so
                // OnCompleted is invoked from inside the queued work, after DataSource exists.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Searches the "Employer/Search" endpoint for the current division, with
                    // PageSize rows per page, the default name sort and "~all" as the initial
                    // search.
                    this.DataSource = new DataGridCollectionView<Employer>("Employer/Search", this.AppContext.CurrentDivision.ID, null, PageSize, null, DefaultSortExpression, "~all");
                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                    return;
                });
                return;
            }

            // A load already in progress makes this request a no-op instead of starting a second
            // refresh.
            if (this.DataSource.IsBusy)
            {
                return;
            }

            // Keeps the current page index so a reload stays on the same page while applying the
            // current search text.
            var index = this.DataSource.PageIndex;
            this.DataSource.Refresh(index, this.SearchText);
        }

        protected override void LoadData()
        {
            // ExecuteLoadCommand here reads only OnCompleted from its parameters, so RefreshCache
            // has no effect in this class.
            this.DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Before the first load there is nothing to refresh; the first load uses the current
            // division.
            if (this.DataSource == null)
            {
                return;
            }

            // Refreshes the existing view with the newly current division's ID.
            this.DataSource.Refresh(this.AppContext.CurrentDivision.ID);
        }
    }
}
