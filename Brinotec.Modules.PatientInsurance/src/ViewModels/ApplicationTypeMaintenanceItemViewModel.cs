/*
 * Lists patient application type reference data sorted by name and opens an edit use case to add
 * or edit an entry. ExecuteLoadCommand queues LoadData on the UI dispatcher. LoadData empties
 * DataSource, removes the cached reference data on every load after the first completed one, and
 * subscribes to Ref.PatientApplicationType to refill the list. The current selection sets
 * CanEditPatientApplicationType, which gates both the edit and double-click commands. A division
 * change reloads through DataLoadCommand.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    public class ApplicationTypeMaintenanceItemViewModel : TableMaintenanceItemViewModel
    {
        /// <summary>
        /// Set true in the constructor and cleared only when a load sequence completes, so the
        /// first load keeps the cache and later ones drop it.
        /// </summary>
        bool isFirstLoad;

        ObservableCollection<ReferenceData> dataSource;
        public ObservableCollection<ReferenceData> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        ReferenceData selectedPatientApplicationTypeId;
        public ReferenceData SelectedPatientApplicationType
        {
            get { return selectedPatientApplicationTypeId; }
            set
            {
                selectedPatientApplicationTypeId = value;
                RaisePropertyChanged(() => SelectedPatientApplicationType);

                // A null selection disables editing; any non-null selection enables it.
                CanEditPatientApplicationType = (value != null) ? true : false;
            }
        }

        bool canEditPatientApplicationType;
        public bool CanEditPatientApplicationType
        {
            get { return canEditPatientApplicationType; }
            set
            {
                canEditPatientApplicationType = value;
                RaisePropertyChanged(() => CanEditPatientApplicationType);
            }
        }

        public ApplicationTypeMaintenanceItemViewModel()
        {
            AddPatientApplicationTypeCommand = new DelegateCommand(OnAddPatientApplicationType);
            EditPatientApplicationTypeCommand = new DelegateCommand(OnEditPatientApplicationType);
            DoubleClickCommand = new DelegateCommand(OnDoubleClick);

            isFirstLoad = true;

            PageSize = 17;
        }

        public ObservableCollection<FilterExpression<ReferenceData>> FilterExpressions
        {
            // Each read builds a new collection from the iterator below, which yields exactly one
            // element, null.
            get { return new ObservableCollection<FilterExpression<ReferenceData>>(filterExpressions); }
        }

        IEnumerable<FilterExpression<ReferenceData>> filterExpressions
        {
            get
            {
                yield return null;
            }
        }

        public ISortExpression DefaultSortExpression
        {
            get { return null; }
        }

        public DelegateCommand AddPatientApplicationTypeCommand { get; private set; }
        public DelegateCommand EditPatientApplicationTypeCommand { get; private set; }
        public DelegateCommand DoubleClickCommand { get; private set; }

        private void OnAddPatientApplicationType()
        {
            // No query parameters are passed, so no existing id reaches the edit view.
            WorkspaceService.OpenApplicationUseCase("ApplicationTypeMaintenanceItemEditView", null, null);
        }

        private void OnEditPatientApplicationType()
        {
            if (SelectedPatientApplicationType != null && CanEditPatientApplicationType)
            {
                var urlPatientApplicationTypeId = new UriQuery();
                // The selected item's Id goes under the key PatientApplicationTypeId, which tells
                // the opened view which entry to edit.
                urlPatientApplicationTypeId.Add("PatientApplicationTypeId", SelectedPatientApplicationType.Id);

                WorkspaceService.OpenApplicationUseCase("ApplicationTypeMaintenanceItemEditView",
                    urlPatientApplicationTypeId, null);
            }
        }

        private void OnDoubleClick()
        {
            // Double-click acts only when a selection exists; OnEditPatientApplicationType repeats
            // the null check itself.
            if (CanEditPatientApplicationType)
            {
                OnEditPatientApplicationType();
            }
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // The work is queued on the UI dispatcher, so this method returns before LoadData
            // starts. OnCompleted runs right after LoadData returns, which is once the
            // subscription is set up, not necessarily after the data has arrived.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                LoadData();

                if (loadParams.OnCompleted != null)
                    loadParams.OnCompleted();
            });
        }

        protected override void LoadData()
        {
            IsBusy = true;

            // The list is emptied before the query is issued, so old rows do not stay visible
            // while it runs.
            DataSource = new ObservableCollection<ReferenceData>();

            // On the first call the cached "PatientApplicationType" entry is kept. On any later
            // call, such as one after a division change, it is removed before subscribing.
            if (!isFirstLoad)
                DataQueryService.RemoveCachedReferenceData("PatientApplicationType");

            Ref.PatientApplicationType

                .Subscribe(x =>
                {
                    // Each emitted batch replaces the whole list, sorted by Name. IsBusy stays on
                    // until completion.
                    DataSource = new ObservableCollection<ReferenceData>(x.OrderBy(refData => refData.Name));
                },
                ex => //  OnError
                {
                    // An error clears IsBusy but leaves isFirstLoad unchanged, so the next load
                    // again keeps the cache.
                    IsBusy = false;
                },
                () => //  OnCompleted
                {
                    // The flag changes only on completion; if the sequence never completes,
                    // IsBusy stays true.
                    isFirstLoad = false;
                    IsBusy = false;
                });
        }

        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            // LoadData does not read loadParams, so whether the cache is dropped depends only on
            // isFirstLoad, not on RefreshCache.
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }
    }
}
