/*
 * Shows the current patient's record flag assignments as a paged, sortable and filterable grid,
 * and opens the flag edit use case to add or change one. A load runs the base load first and then,
 * through the dispatcher, builds a new collection view from the patient, division, page size and
 * default sort. Selecting a row re-evaluates the edit command, and a double-click selects the row
 * and then edits it if allowed. A profile-changed event for record flags reruns the load command
 * with a cache refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class PatientFlagsViewModel : PatientScopedViewModel
	{
		private DataGridCollectionView<PrfAssignment> assignments;
		public DataGridCollectionView<PrfAssignment>Assignments
		{
			get { return assignments; }
            set { assignments = value; RaisePropertyChanged(() => Assignments); }
		}

		/// <summary>
		/// There is one "Category" group. Its "All" entry has no predicate, and its other two
		/// entries compare Category with exact uppercase strings, so a category in any other casing
		/// matches neither.
		/// </summary>
		public IEnumerable<FilterExpression<PrfAssignment>> FilterExpressions
		{
			get
			{
				yield return new FilterExpression<PrfAssignment>("Category")
					.Add(new FilterExpression<PrfAssignment>("All"))
			        .Add(new FilterExpression<PrfAssignment>("Category I (National Flag)", x => x.Category == "CATEGORY I (NATIONAL FLAG)"))
					.Add(new FilterExpression<PrfAssignment>("Category II (Local Flag)", x => x.Category == "CATEGORY II (LOCAL FLAG)"));
			}
		}

		public IEnumerable<ISortExpression> SortExpressions
		{
			get
			{
				// Order matters: DefaultSortExpression takes the first entry, so rows are first
				// sorted by flag name.
				yield return new SortExpression<PrfAssignment, string>("Flag", x => x.FlagName);
				yield return new SortExpression<PrfAssignment, long>("Number", x => x.Number);
				yield return new SortExpression<PrfAssignment, string>("Category", x => x.Category);
			}
		}

		/// <summary>
		/// Each read runs the iterator again, so every call returns a new sort expression instance
		/// rather than a shared one.
		/// </summary>
		public ISortExpression DefaultSortExpression
		{
			get { return SortExpressions.FirstOrDefault(); }
		}

        private PrfAssignment selectedAssignment;
        public PrfAssignment SelectedAssignment
        {
            get { return selectedAssignment; }
            // CanExecuteEditAssignmentCommand depends on the selection, so the edit command must
            // be told to re-query whenever the selection changes.
            set { selectedAssignment = value; RaisePropertyChanged(() => SelectedAssignment); ((DelegateCommand)EditAssignmentCommand).RaiseCanExecuteChanged(); }
        }

        /// <summary>
        /// Rows per page passed to the collection view on each load.
        /// </summary>
        public int PageSize
        {
            get { return 20; }
        }
        

        public ICommand AddAssignmentCommand { get; private set; }
        public ICommand EditAssignmentCommand { get; private set; }
	    public ICommand DoubleClickCommand { get; private set; }

		public PatientFlagsViewModel()
		{
            // Add depends only on the permission check, and nothing in this class raises its
            // CanExecuteChanged.
            AddAssignmentCommand = new DelegateCommand(OnAddAssignment, CanExecuteAddAssignment);
            EditAssignmentCommand = new DelegateCommand(OnEditAssignment, CanExecuteEditAssignmentCommand);
            DoubleClickCommand = new DelegateCommand<PrfAssignment>(OnDoubleClick);
		}

	    #region Add / Edit Assignment Commands

        private bool CanExecuteAddAssignment()
        {
            return ActionCatalog.CanExecute("CanModifyPatientRecordFlag");
        }

        private void OnAddAssignment()
        {
            PatientWorkspaceService.OpenPatientUseCase(PatientId, "PatientFlagsEditView");
        }

        private void OnEditAssignment()
        {
            if (SelectedAssignment == null)
                return;

            // Add opens the same view without this query, so the assignment ID is the only
            // difference between the add and edit calls.
            UriQuery uriQuery = new UriQuery {{"PrfAssignmentId", SelectedAssignment.ID.ToString()}};

            PatientWorkspaceService.OpenPatientUseCase(PatientId, "PatientFlagsEditView", uriQuery);
        }

        private bool CanExecuteEditAssignmentCommand()
        {
            if (SelectedAssignment == null)
                return false;

            return ActionCatalog.CanExecute("CanModifyPatientRecordFlag");
        }

	    /// <summary>
	    /// The item is selected first so that the permission check and OnEditAssignment both see
	    /// the clicked row; a null item leaves the selection untouched.
	    /// </summary>
	    private void OnDoubleClick(PrfAssignment item)
	    {
            if (item == null)
                return;

            SelectedAssignment = item;

	        // Goes through the same check as the edit command, so a double-click never edits
	        // without the modify permission.
	        if (CanExecuteEditAssignmentCommand())
	            OnEditAssignment();
	    }

	    #endregion

	    protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
		{
			base.ExecuteLoadCommand(loadParams);

            // BeginInvoke queues the load on the dispatcher, so LoadData and the OnCompleted
            // callback run after this method has returned.
            Deployment.Current.Dispatcher.BeginInvoke(() => LoadData(loadParams));
		}

    	private void LoadData(DataLoadParameters loadParams)
    	{
            // Each load assigns a new view, which raises PropertyChanged so the bound grid rebinds
            // to fresh data.
            this.Assignments = new DataGridCollectionView<PrfAssignment>("PatientPrfAssignments", AppContext.CurrentDivision.ID, this.PatientId, PageSize, null, DefaultSortExpression, PatientId);

			// The callback is optional, and when it is set it runs only after the new view has
			// been assigned.
			if (loadParams.OnCompleted != null)
				loadParams.OnCompleted();
		}

		public override void OnPatientProfileChanged(PatientProfileChangedEvent profileChanged)
		{
			base.OnPatientProfileChanged(profileChanged);

			switch (profileChanged.DataChanged)
			{
				case ProfileData.PatientRecordFlags:
					// Only record-flag changes trigger a reload here, and RefreshCache asks the
					// load not to reuse cached data.
					DataLoadCommand.Execute(new DataLoadParameters(){RefreshCache = true});
					break;
			}
		}
	}
}
