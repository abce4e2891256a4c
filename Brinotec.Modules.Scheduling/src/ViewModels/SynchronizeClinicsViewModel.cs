/*
 * Lets the user pick a scheduling version, loads either active clinics (HospitalLocation) or
 * scheduling resources for the current division, and sends one synchronize message per selected
 * item through MessageService. SyncClinic, set from SelectedVersion, decides three things: which
 * list LoadData fills, which selection list drives CanExecuteSynchronize, and which message type
 * OnSynchronizeCommand builds. Initialize and Revisit reset the version and empty every list.
 * Choosing a version afterwards triggers the load. A successful first response navigates back, and
 * any other response raises ErrorNotificationRequest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    [Export]
    public class SynchronizeClinicsViewModel : NavigationAwareViewModel
    {
        private const string LocationType = "1";
        /// <summary>
        /// Passed as the search argument to both queries in LoadData.
        /// </summary>
        private const string SearchTextAll = "~all";
        private ObservableCollection<HospitalLocation> clinicSource;
        private ObservableCollection<SchedulingResource> resourceSource;
        private ObservableCollection<SchedulingResource> selectedResources;
        private ObservableCollection<HospitalLocation> selectedClinics;
        private bool syncClinic;
        private bool canExecuteSynchronize;
        private string selectedVersion;

        /// <summary>
        /// Rebuilt on every synchronize run and holds one message per selected clinic or resource.
        /// </summary>
        private List<IMessage> Messages { get; set; }

        public SynchronizeClinicsViewModel()
        {
            KeepAlive = false;
            ClinicSource = new ObservableCollection<HospitalLocation>();
            ResourceSource = new ObservableCollection<SchedulingResource>();
            SelectedClinics = new ObservableCollection<HospitalLocation>();
            SelectedResources = new ObservableCollection<SchedulingResource>();
            // The handlers are attached only to the collections created here, so a collection
            // later assigned through a setter is not watched.
            SelectedClinics.CollectionChanged += SelectedClinics_CollectionChanged;
            SelectedResources.CollectionChanged += SelectedResources_CollectionChanged;
            SynchronizeCommand = new DelegateCommand(OnSynchronizeCommand);

            ErrorNotificationRequest = new InteractionRequest<Confirmation>();
        }

        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; set; }

        /// <summary>
        /// Gets and sets ClinicSource
        /// </summary>
        public ObservableCollection<HospitalLocation> ClinicSource
        {
            get { return clinicSource; }
            set
            {
                clinicSource = value;
                RaisePropertyChanged(() => ClinicSource);
            }
        }

        /// <summary>
        /// Gets and sets ResourceSource
        /// </summary>
        public ObservableCollection<SchedulingResource> ResourceSource
        {
            get { return resourceSource; }
            set
            {
                resourceSource = value;
                RaisePropertyChanged(() => ResourceSource);
            }
        }

        public ObservableCollection<ISortExpression> SortExpressions
        {
            get
            {
                return new ObservableCollection<ISortExpression>(sortExpressions);
            }
        }

        public ObservableCollection<FilterExpression<HospitalLocation>> FilterExpressions
        {
            get
            {
                return new ObservableCollection<FilterExpression<HospitalLocation>>(filterExpressions);
            }
        }

        /// <summary>
        /// Yields a single null element, so SortExpressions always returns a collection with a
        /// count of one.
        /// </summary>
        private IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return null;
            }
        }

        private IEnumerable<FilterExpression<HospitalLocation>> filterExpressions
        {
            get
            {
                yield return null;
            }
        }

        /// <summary>
        /// Gets and sets SelectedResources
        /// </summary>
        public ObservableCollection<SchedulingResource> SelectedResources
        {
            get { return selectedResources; }
            set
            {
                selectedResources = value;
                RaisePropertyChanged(() => SelectedResources);
            }
        }

        /// <summary>
        /// Gets and sets SelectedClinics
        /// </summary>
        public ObservableCollection<HospitalLocation> SelectedClinics
        {
            get { return selectedClinics; }
            set
            {
                selectedClinics = value;
                RaisePropertyChanged(() => SelectedClinics);
            }
        }

        /// <summary>
        /// Acts only in resource mode. For example, selecting two resources sets
        /// CanExecuteSynchronize to true, and removing both sets it back to false.
        /// </summary>
        private void SelectedResources_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!SyncClinic)
            {
                CanExecuteSynchronize = selectedResources != null && selectedResources.Count > 0;
            }
        }


        /// <summary>
        /// Mirror of the resource handler and acts only in clinic mode, so changes to the other
        /// list never touch CanExecuteSynchronize.
        /// </summary>
        private void SelectedClinics_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SyncClinic)
            {
                CanExecuteSynchronize = selectedClinics != null && selectedClinics.Count > 0;
            }
        }

        /// <summary>
        /// Gets and sets SyncClinic
        /// </summary>
        public bool SyncClinic
        {
            get { return syncClinic; }
            set
            {
                syncClinic = value;
                RaisePropertyChanged(() => SyncClinic);

            }
        }

        #region Sync Command

        public ICommand SynchronizeCommand { get; private set; }

        /// <summary>
        /// Both branches send a HospitalLocationId: clinic mode uses the clinic's own ID, and
        /// resource mode uses the ID of the resource's hospital location. With no selection, an
        /// empty array is sent.
        /// </summary>
        private void OnSynchronizeCommand()
        {
            IsBusy = true;
            Messages = new List<IMessage>();
            if (SyncClinic)
            {
                foreach (var clinic in SelectedClinics)
                {
                    Messages.Add(new SynchronizeRpmsClinic { HospitalLocationId = clinic.ID });
                }
            }
            else
            {
                foreach (var resource in SelectedResources)
                {
                    Messages.Add(new SynchronizeBsdxResource { HospitalLocationId = resource.HospitalLocation.ID });
                }
            }

            // Only the first response decides the outcome. IsBusy is cleared in the completion
            // callback, not in the result handler.
            MessageService.Execute(Messages.ToArray()).Subscribe(res =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    KeepAlive = false;
                    GoBack();
                }
                else
                {
                    // The title is the view model's ToString text, and the response code is used
                    // as a key into the scheduling error strings. A missing entry yields empty
                    // content, which RaiseErrorNotification replaces with "Error!".
                    var moduleName = this.ToString();
                    var code = res[0].ResponseCode;
                    RaiseErrorNotification(moduleName, Resources.SchedulingErrorStrings.ResourceManager.GetString(code));
                }
            },
                   () => { IsBusy = false; });
        }

        #endregion
        /// <summary>
        /// Gets and sets CanExecuteSynchronize
        /// </summary>
        public bool CanExecuteSynchronize
        {
            get { return canExecuteSynchronize; }
            set
            {
                canExecuteSynchronize = value;
                RaisePropertyChanged(() => CanExecuteSynchronize);
            }
        }

        /// <summary>
        /// Builds a new list on every read. Key "1" selects clinic mode because the SelectedVersion
        /// setter compares against "1", and any other non-empty key selects resource mode.
        /// </summary>
        public List<KeyValuePair<string, string>> SchedulingVersions
        {
            get
            {
                return new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("1","Roll & Scroll"),
                        new KeyValuePair<string, string>("2","Scheduling 2.0")
                    };
            }
        }

        /// <summary>
        /// Gets and sets SelectedVersion
        /// </summary>
        public string SelectedVersion
        {
            get { return selectedVersion; }
            set
            {
                selectedVersion = value;
                RaisePropertyChanged(() => SelectedVersion);
                // A null or empty value is only stored and notified; it does not change the mode
                // or reload. For example, "2" sets SyncClinic to false and then loads resources.
                if (!string.IsNullOrEmpty(selectedVersion))
                {
                    // SyncClinic must be set before LoadData, because LoadData reads it to choose
                    // the query.
                    SyncClinic = selectedVersion.Equals("1");
                    LoadData();
                }

            }
        }

        /// <summary>
        /// Writes the backing field directly, so the setter's change notification and LoadData do
        /// not run. OnViewActivated is queued on the dispatcher to run after this call returns.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            selectedVersion = string.Empty;
            ClearData();
            Deployment.Current.Dispatcher.BeginInvoke(OnViewActivated);
        }


        /// <summary>
        /// Resets the same state as Initialize but does not queue OnViewActivated.
        /// </summary>
        public override void Revisit(NavigationContext navigationContext)
        {
            selectedVersion = string.Empty;
            ClearData();
        }

        /// <summary>
        /// Clearing the selection lists raises their CollectionChanged handlers. In the matching
        /// mode, this sets CanExecuteSynchronize to false.
        /// </summary>
        private void ClearData()
        {
            ClinicSource.Clear();
            SelectedClinics.Clear();
            ResourceSource.Clear();
            SelectedResources.Clear();

        }

        private void LoadData()
        {
            IsBusy = true;
            // Runs before the query so that items from the previously chosen version never mix
            // with the new results.
            ClearData();

            if (SyncClinic)
            {
                // Items outside the current division are dropped, and the rest arrive in batches
                // of up to 500. Each batch keeps only active locations and is sorted by name
                // before it is appended, so the order is by name within each batch, not across the
                // whole list. IsBusy is cleared when the query completes.
                DataQueryService.GetDataItems<HospitalLocation>("HospitalLocation", new[] { "Search", SearchTextAll }).Where(x => x.Institution.ID == AppContext.CurrentDivision.ID)
                                                                            .Buffered(500).Subscribe(x =>
                                                                            {
                                                                                ClinicSource.AddRange(
                                                                                                       x.Where(y => y.Active)
                                                                                                        .OrderBy(z => z.Name)
                                                                                                     );

                                                                            }, () => IsBusy = false);
            }
            else // Bsdx resources
            {
                // Uses the division search with the same search text. Both the division match and
                // the active test are checked on the resource's hospital location, not on the
                // resource itself.
                DataQueryService.GetDataItems<SchedulingResource>("SchedulingResource", "SearchByDivision", SearchTextAll).Where(x => x.HospitalLocation.Institution.ID == AppContext.CurrentDivision.ID)
                                                                            .Buffered(500).Subscribe(x =>
                                                                            {
                                                                                ResourceSource.AddRange(
                                                                                                       x.Where(y => y.HospitalLocation.Active)
                                                                                                        .OrderBy(z => z.Name)
                                                                                                     );

                                                                            }, () => IsBusy = false);
            }
        }


        /// <summary>
        /// Returns true for every navigation context.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Empty or null content is replaced with "Error!". The callback overload of Raise is used
        /// only when a callback is supplied.
        /// </summary>
        protected virtual void RaiseErrorNotification(string title, string content,
         Action<Confirmation> confirmationCallback = null)
        {
            var confirmation = new Confirmation
            {
                Title = title,
                Content = string.IsNullOrEmpty(content) ? "Error!" : content
            };

            if (confirmationCallback != null)
                ErrorNotificationRequest.Raise(confirmation, confirmationCallback);
            else
                ErrorNotificationRequest.Raise(confirmation);
        }
    }
}
