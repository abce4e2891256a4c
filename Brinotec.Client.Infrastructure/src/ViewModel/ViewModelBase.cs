/*
 * Serves as a base for view models. It stamps the creation time and receives shared services
 * through MEF property imports. It also exposes an IsBusy flag whose change notice is posted to
 * the UI dispatcher. Property imports are set by composition after construction, so they are still
 * null inside constructors.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.ViewModel;
using Brinotec.Client.Infrastructure.Messages;
using Brinotec.Client.Infrastructure.Services;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public abstract class ViewModelBase : NotificationObject
    {
        protected ViewModelBase()
        {
            // The local time as long time text, without a date.
            CreatedTimeStamp = DateTime.Now.ToLongTimeString();
        }

        public string CreatedTimeStamp { get; set; }

        /// <summary>
        /// AllowDefault leaves this null when no export is available, and AllowRecomposition lets
        /// composition replace it later. The plain imports below need exactly one matching export
        /// for composition to succeed.
        /// </summary>
        [Import(AllowRecomposition = true, AllowDefault = true)]
        public ApplicationContext AppContext { get; set; }

        [Import]
        public IDataQueryService DataQueryService { get; set; }

        [Import]
        public IMessageService MessageService { get; set; }

        [Import]
        public ReferenceDataBase Ref { get; set; }

        [Import]
        public IWorkspaceService WorkspaceService { get; set; }

        [Import]
        public IActionCatalogService ActionCatalog { get; set; }

        [Import]
        public IRegionManager RegionManager { get; set; }

        [Import]
        public IEventAggregator EventAggregator { get; set; }

        [Import]
        public PopupUseCaseService PopupUseCaseService { get; set; }

        private bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                // The notice is posted even when the value did not change. When there is no
                // current deployment or dispatcher, the field is updated with no notice at all.
                if (Deployment.Current != null && Deployment.Current.Dispatcher != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(NotifyIsBusyChanged);
                }
            }
        }

        private void NotifyIsBusyChanged()
        {
            RaisePropertyChanged(() => IsBusy);
        }
    }
}
