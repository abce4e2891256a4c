/*
 * Lists a patient's resource sequence groups and opens the edit use case to add or change one.
 * Initialize subscribes to alternate-resource change events and does a first load. An event for
 * this patient triggers a refresh load. LoadData fetches groups through DataQueryService and, when
 * the query completes, refills DataSource in place while IsBusy marks the load.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Constants;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Collections.ObjectModel;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure.Events;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using System.Windows;
#pragma warning disable 108

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// NonShared means each import makes a new instance, so each patient view keeps its own list
    /// and subscription.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class ResourceSequenceViewModel : PatientScopedViewModel
    {
        private ObservableCollection<ResourceSequenceGroup> dataSource;

        #region Constructors

        public ResourceSequenceViewModel()
        {
            this.AddSequenceCommand = new DelegateCommand(this.OnAddSequence);
            this.ArrangeSequenceCommand = new DelegateCommand<object>(this.OnArrangeSequence);
            this.EditSequenceCommand = new DelegateCommand<object>(this.OnEditSequence);

            // Created once; LoadData clears and refills this same collection rather than replacing
            // it.
            this.DataSource = new ObservableCollection<ResourceSequenceGroup>();
        }

        #endregion


        public ICommand AddSequenceCommand { get; set; }
        public ICommand ArrangeSequenceCommand { get; set; }
        public ICommand EditSequenceCommand { get; set; }

        protected void OnAddSequence()
        {
            // A null query opens the edit view with no group chosen, which is how it adds a new
            // sequence.
            this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "ResourceSequenceEditView", null);
        }

        protected void OnEditSequence(object obj)
        {
            if (obj != null)
            {
                // Arguments of any other type are ignored; a group opens the edit view with its ID
                // under the "ResourceSequenceGroup" key.
                if (obj is ResourceSequenceGroup)
                {
                    ResourceSequenceGroup groupClickedOn = obj as ResourceSequenceGroup;
                    UriQuery editViewTrigger = new UriQuery();
                    editViewTrigger.Add("ResourceSequenceGroup", groupClickedOn.ID);
                    this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "ResourceSequenceEditView", editViewTrigger);
                }
            }
        }
        protected void OnArrangeSequence(object obj)
        {
            if (obj != null)
            {
            }
        }

        public ObservableCollection<ResourceSequenceGroup> DataSource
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

        public override string ToString()
        {
            return "Resource Sequencing";
        }
        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Prism delivers the event on the UI thread, and passing false holds the subscriber
            // weakly, so the subscription does not keep this view model alive.
            this.EventAggregator.Subscribe<PatientAlternateResourcesChangedEvent>(OnPatientAlternateResourcesChangedEvent, ThreadOption.UIThread, false, null);
            base.Initialize(navigationContext);
            // The first load passes refresh as false to the cached query.
            LoadData(false);
        }
        public void OnPatientAlternateResourcesChangedEvent(PatientAlternateResourcesChangedEvent obj)
        {
            // Events for other patients are ignored, and a matching one reloads with refresh set.
            if (obj.PatientId == PatientId)
            {
                LoadData(true);
            }
        }
        private void LoadData(bool refresh = false)
        {
            this.IsBusy = true;

            // Each emitted list overwrites temp, so only the last emission reaches DataSource.
            List<ResourceSequenceGroup> temp = new List<ResourceSequenceGroup>();

            this.DataQueryService
                .GetCachedDataItems<ResourceSequenceGroup>("ResourceSequenceGroup", this.PatientId, refresh)
                .Subscribe(
                    groupList => temp = groupList as List<ResourceSequenceGroup>,
                () =>
                    {
                        // Runs only on completion: it swaps the collection contents at once and
                        // then clears IsBusy.
                        this.DataSource.Clear();
                        this.DataSource.AddRange(temp);
                        this.IsBusy = false;

                    });
        }
    }
}
