namespace Brinotec.Modules.Adt.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure;
    using Brinotec.Client.Infrastructure.Constants;
    using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Constants;
    using Brinotec.Infrastructure.Util;
    using Brinotec.Modules.Adt.Shared.Models;

    [Export]
    public class WardConfigurationViewModel : NavigationAwareViewModel
    {
        #region Fields
        private WardLocationConfiguration selectedWard;
        private DataGridCollectionView<WardLocationConfiguration> dataSource;
        private bool canEditWard;
        private bool canAddWard;
        private int pageSize;
        private string searchText;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the selected ward.
        /// </summary>
        /// <value>
        /// The selected ward.
        /// </value>
        public WardLocationConfiguration SelectedWard
        {
            get
            {
                return this.selectedWard;
            }

            set
            {
                this.selectedWard = value;
                this.RaisePropertyChanged(() => this.SelectedWard);

                // Edit is enabled exactly when a ward is selected. Clearing the selection disables
                // edit again.
                this.CanEditWard = value != null;
            }
        }

        /// <summary>
        /// Gets the <see cref="DataGridCollectionView{WardLocationConfiguration}"/>
        /// </summary>
        public DataGridCollectionView<WardLocationConfiguration> DataSource
        {
            get
            {
                return this.dataSource;
            }

            set
            {
                this.dataSource = value;
                this.RaisePropertyChanged(() => this.DataSource);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance [can edit ward].
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance [can edit ward]; otherwise, <c>false</c>.
        /// </value>
        public bool CanEditWard
        {
            get
            {
                return this.canEditWard;
            }

            set
            {
                this.canEditWard = value;
                this.RaisePropertyChanged(() => this.CanEditWard);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance [can add ward].
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance [can add ward]; otherwise, <c>false</c>.
        /// </value>
        public bool CanAddWard
        {
            get
            {
                return this.canAddWard;
            }

            set
            {
                this.canAddWard = value;
                this.RaisePropertyChanged(() => this.CanAddWard);
            }
        }

        public int PageSize
        {
            get
            {
                return this.pageSize;
            }
            set
            {
                this.pageSize = value;
                this.RaisePropertyChanged(() => this.PageSize);
            }
        }

        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                this.searchText = value;
                this.RaisePropertyChanged(() => this.SearchText);
            }
        }

        /// <summary>
        /// Gets the sort expression.
        /// </summary>
        public IEnumerable<ISortExpression> SortExpressions
        {
            get
            {
                // A new sort expression is created on every enumeration, so each call returns a
                // different instance.
                yield return new SortExpression<WardLocationConfiguration, string>("Name", x => x.Name);
            }
        }

        /// <summary>
        /// Gets the default sort expression.
        /// </summary>
        /// <value>
        /// The default sort expression.
        /// </value>
        public ISortExpression DefaultSortExpression
        {
            get
            {
                // The first entry is the name sort, so the list starts sorted by name.
                return this.SortExpressions.First();
            }
        }

        /// <summary>
        /// Gets the filter expressions.
        /// </summary>
        /// <value>
        /// The filter expressions.
        /// </value>
        public IEnumerable<FilterExpression<WardLocationConfiguration>> FilterExpressions
        {
            get
            {
                yield return null;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets or sets the delayed text change command.
        /// </summary>
        /// <value>
        /// The delayed text change command.
        /// </value>
        public DelegateCommand<string> DelayedTextChangeCommand { get; set; }

        /// <summary>
        /// Gets or sets the double-click command when a 'row' in the data grid is double-clicked.
        /// </summary>
        public DelegateCommand DoubleClickCommand { get; private set; }

        public DelegateCommand AddWardCommand { get; private set; }

        public DelegateCommand EditWardCommand { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WardConfigurationViewModel"/> class.
        /// </summary>
        public WardConfigurationViewModel()
        {
            this.DelayedTextChangeCommand = new DelegateCommand<string>(this.OnDelayedTextChangeCommand);
            this.DoubleClickCommand = new DelegateCommand(this.OnDoubleClick);
            this.AddWardCommand = new DelegateCommand(this.OnAddWard);
            this.EditWardCommand = new DelegateCommand(this.OnEditWard);

            this.SearchText = "~all";
            // Twenty rows per page. The value is read by Initialize when the data source is built.
            this.PageSize = 20;
        }

        #endregion

        #region private methods

        private void OnDoubleClick()
        {
            // Double-click goes through the same guards as the edit command, so double-clicking
            // when no ward is selected does nothing.
            this.OnEditWard();
        }

        private void OnAddWard()
        {
            // The command itself is always executable, so without this check the add view could
            // open even when CanAddWard is false.
            if (!this.CanAddWard)
            {
                return;
            }

            this.WorkspaceService.OpenApplicationUseCase("WardConfigurationEditView", new UriQuery(), r => { });
        }

        private void OnEditWard()
        {
            // The command itself is always executable, so this guard is what stops an edit with no
            // selection or with edit disabled.
            if (this.SelectedWard == null || !this.CanEditWard)
            {
                return;
            }

            // The edit view receives the ward's ID and its division's ID as query parameters. A
            // selected ward with no Division would throw here.
            var query = new UriQuery
                {
                    { "WardId", this.SelectedWard.ID.ToString()},
                    { "WardsDivisionId", this.SelectedWard.Division.ID}
                };

            this.WorkspaceService.OpenApplicationUseCase("WardConfigurationEditView", query, result => { });
        }

        /// <summary>
        /// Called when [delayed text change command].
        /// </summary>
        private void OnDelayedTextChangeCommand(string text)
        {
            // Empty or whitespace-only input becomes "~all"; any other input is trimmed and
            // upper-cased, so "  ward a " becomes "WARD A".
            this.SearchText = string.IsNullOrWhiteSpace(text) ? "~all" : text.Trim().ToUpper();
            // The normalised text is stored in encoded form, and OnWardConfigurationChanged passes
            // this same stored value back to Refresh, so both refresh paths send the encoded text.
            this.SearchText = DataEncoder.EncodeParameter(this.SearchText);

            // A refresh is skipped while the view is still loading, but SearchText has already
            // been updated above, so the next ward-change refresh uses the latest text.
            if (!this.DataSource.IsBusy)
            {
                this.DataSource.Refresh(this.SearchText);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the Active Division is changed.
        /// </summary>
        public void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Refreshes using the newly active division's ID, read from the application context at
            // the time of the event.
            this.DataSource.Refresh(this.AppContext.CurrentDivision.ID);
        }

        public void OnWardConfigurationChanged(WardConfigurationChangedEvent args)
        {
            // Reads the current page before refreshing so the list stays on the same page after a
            // ward is added or edited, rather than jumping back to page one.
            int index = this.DataSource.PageIndex;
            this.DataSource.Refresh(index, this.SearchText);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Called when the view is navigated to.
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Hook up to the global application events here
            this.EventAggregator.Subscribe<WardConfigurationChangedEvent>(this.OnWardConfigurationChanged);
        }

        /// <summary>
        /// Initializes the specified navigation context.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            // The initial load uses the current division, the page size set in the constructor
            // (20), and the default sort by name. PageSize must therefore be set before Initialize
            // runs.
            this.DataSource = new DataGridCollectionView<WardLocationConfiguration>(
                "WardLocationsConfiguration/Search",
                this.AppContext.CurrentDivision.ID,
                null,
                this.PageSize,
                null,
                this.DefaultSortExpression,
                "~all"
                );

            // Add rights are checked only once, when the view is initialised, so a permission
            // change takes effect only when the view is created again.
            this.CanAddWard = this.ActionCatalog.CanExecute("CanEditWardConfigurationAction");

            // We will be notified when the division changes
            this.EventAggregator.Subscribe<DivisionChangedEvent>(this.OnDivisionChanged);
        }

        /// <summary>
        /// When implemented in a derived class, returns a value indicating whether this instance is the navigation target.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>
        /// True if this instance is the navigation target; otherwise, false.
        /// </returns>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true means Prism reuses this instance for any navigation to the view
            // instead of creating a new one.
            return true;
        }

        #endregion
    }
}
