/*
 * Backs the local flag list, whose rows come a page at a time from a server search through
 * DataGridCollectionView. The first load builds that view on the UI dispatcher for the current
 * division. Later loads refresh the same page with the current search text, and a division change
 * refreshes it with the new division. Selecting a row enables editing. Edit and double-click open
 * the edit use case with the selected flag's id, while add opens it with no id, which the edit
 * form treats as a new flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using System.ComponentModel.Composition;

using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;

using Brinotec.Common;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
	/// <summary>
	/// ViewModel for the Local Flags List view.
	/// </summary>
	[Export]
	public class PrfLocalFlagMaintenanceItemViewModel : TableMaintenanceItemViewModel
	{
		private PrfLocalFlag selectedPrfLocalFlag;
		private string searchText;
		private bool canEditPrfAssignment;
		private DataGridCollectionView<PrfLocalFlag> dataSource;

		public PrfLocalFlagMaintenanceItemViewModel()
		{
			// Create commands
			this.AddPrfLocalFlagCommand = new DelegateCommand(this.OnAddPrfLocalFlag);
			this.EditPrfLocalFlagCommand = new DelegateCommand(this.OnEditPrfLocalFlag);
			this.DoubleClickCommand = new DelegateCommand(this.OnDoubleClick);

			// Initialize the search text to match all
			this.SearchText = "~all";
		}

		public PrfLocalFlag SelectedPrfLocalFlag
		{
			get
			{
				return this.selectedPrfLocalFlag;
			}

			set
			{
				this.selectedPrfLocalFlag = value;
				this.RaisePropertyChanged(() => this.SelectedPrfLocalFlag);
				// Edit availability follows the selection: any non-null row can be edited.
				this.CanEditPrfAssignment = (this.selectedPrfLocalFlag != null);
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

		public bool CanEditPrfAssignment
		{
			get
			{
				return this.canEditPrfAssignment;
			}

			set
			{
				this.canEditPrfAssignment = value;
				this.RaisePropertyChanged(() => this.CanEditPrfAssignment);
			}
		}

		public DataGridCollectionView<PrfLocalFlag> DataSource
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

		public IEnumerable<FilterExpression<PrfLocalFlag>> FilterExpressions
		{
			get
			{
				// Yields a single null entry, so no filter condition is supplied.
				yield return null;
			}
		}

		public IEnumerable<ISortExpression> SortExpressions
		{
			get
			{
				// The only sort option, so DefaultSortExpression always returns this sort by name.
				yield return new SortExpression<PrfLocalFlag, string>("Name", x => x.Name);
			}
		}

		public ISortExpression DefaultSortExpression
		{
			get
			{
				return this.SortExpressions.FirstOrDefault();
			}
		}
		
		public DelegateCommand AddPrfLocalFlagCommand { get; private set; }
		public DelegateCommand EditPrfLocalFlagCommand { get; private set; }
		public DelegateCommand DoubleClickCommand { get; private set; }

		private void OnAddPrfLocalFlag()
		{
			this.WorkspaceService.OpenApplicationUseCase("PrfLocalFlagMaintenanceItemEditView");
		}

		private void OnEditPrfLocalFlag()
		{
			// The command is bound without a can-execute check, so this guard stops it when
			// nothing is selected.
			if (this.SelectedPrfLocalFlag == null || this.CanEditPrfAssignment == false)
			{
				return;
			}

			// The id is sent as a query string value, and the edit form parses it back into a
			// long.
			var parms = new UriQuery { { "PrfLocalFlagId", this.SelectedPrfLocalFlag.ID.ToString() } };

            this.WorkspaceService.OpenApplicationUseCase("PrfLocalFlagMaintenanceItemEditView", parms);
		}

		private void OnDoubleClick()
		{
			this.OnEditPrfLocalFlag();
		}

		protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
		{
			// Load Data if this is the first time we are loading the data
			if (this.DataSource == null)
			{
				// The view is created through the UI dispatcher, and OnCompleted is raised from
				// inside that call, once DataSource has been assigned.
				System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
				{
					this.DataSource = new DataGridCollectionView<PrfLocalFlag>("LocalFlags/Search",
                        this.AppContext.CurrentDivision.ID, null, 20, null, this.DefaultSortExpression, "~all");

					// Raise the data load completed event
					if (loadParams.OnCompleted != null)
					{
						loadParams.OnCompleted();
					}
				});
			}
			else
			{
				// A load that arrives while a fetch is still running is dropped, not queued.
				if (this.DataSource.IsBusy == true)
				{
					return;
				}

				// Refresh the views cached data
				var indx = this.DataSource.PageIndex;
                this.DataSource.Refresh(indx, this.SearchText);
			}
		}

		protected override void LoadData()
		{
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

			// Once data exists, a division change reloads the list for the new division's ID.
			this.DataSource.Refresh(this.AppContext.CurrentDivision.ID);
		}
	}
}
