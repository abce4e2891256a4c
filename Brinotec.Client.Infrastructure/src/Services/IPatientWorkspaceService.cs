/*
 * Manages per-patient workspaces keyed by patient id string. Workspaces open and close by id or
 * PatientBanner, use cases and items open inside them, and one Prism region manager is kept per
 * patient. The opening overloads come with and without a NavigationResult callback, and every
 * UriQuery parameter defaults to null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Brinotec.Common.Models;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Windows;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IPatientWorkspaceService
    {
        void OpenPatientWorkspace(string patientId);
        void OpenPatientWorkspace(string patientId, Action<NavigationResult> navigationCallback);
        void OpenPatientWorkspace(PatientBanner patient);
        void OpenPatientWorkspace(PatientBanner patient, Action<NavigationResult> navigationCallback);
        void ClosePatientWorkspace(string patientId);
        void AddPatientWorkspaceItem(string patientId, string itemUri, UriQuery query = null);
        void OpenPatientUseCase(string patientId, string usecaseUri, UriQuery query = null);
	    void OpenPatientUseCase(string patientId, string usecaseUri, Action<NavigationResult> navigationCallback, UriQuery query = null);
        void OpenPendingTask(PendingTaskNavigationItem item, Action<NavigationResult> navigationCallback);

        /// <summary>
        /// Add, Remove and Get form one per-patient registry of region managers keyed by the same
        /// id.
        /// </summary>
        void AddPatientRegionManager(string patientId, IRegionManager regionManager);
        void RemovePatientRegionManager(string patientId);

        IRegionManager PatientWorkspaceRegionManager { get; set; }
        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for an absent id, so use TryGetValue
        /// or ContainsKey first.
        /// </summary>
        Dictionary<string, PatientBanner> OpenPatientTiles { get; }
        /// <summary>
        /// The values are WeakReferences whose targets may already be collected, so check Target
        /// for null before use; the setter lets the whole dictionary be replaced.
        /// </summary>
        Dictionary<string, WeakReference> PatientActiveInsuranceCache { get; set; }

        PatientBanner SelectedPatient { get; }
  
        bool IsPatientWorkspaceInEditMode { get; }

        IRegionManager GetPatientRegionManager(string patientId);

        void ResetPatientWorkspace(string patientId);

        void OpenQuickRegister(PopupValidatingViewModel popupValidatingViewModel, string name);
    }
}
