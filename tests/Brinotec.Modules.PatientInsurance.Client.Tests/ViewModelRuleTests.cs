/*
 * Drives the module's view models through their commands and checks the rules they keep.
 * Questionnaire paging stops at both ends. The insurance list opens an editor chosen by the
 * resource's Type, with query values cut from its ID. The resource sequence keeps its priorities
 * numbered from one in list order. The editor test gives the view model a PatientWorkspace stub
 * whose Opened list records each OpenPatientUseCase call as a string, so expected navigations
 * compare as text. Each test builds its own view model, so the tests share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Client.Tests
{
    /// <summary>
    /// The rules the module's view models apply to what they show and send (the module's maps are run in
    /// EditMapTests).
    /// </summary>
    public class ViewModelRuleTests
    {
        [Fact]
        public void MspQuestionairePagesStayBetweenPartOneAndTheSignature()
        {
            var vm = new MspQuestionaireViewModel();
            Assert.True(vm.IsFirstPage);
            // On the first page, going back leaves CurrentPage at 0 instead of going below it.
            vm.PreviousPageCommand.Execute(null);
            Assert.Equal(0, vm.CurrentPage);
            // The test expects ten presses to end exactly on LastPage, so moving forward never
            // passes the last page.
            for (var i = 0; i < 10; i++)
            {
                vm.NextPageCommand.Execute(null);
            }

            Assert.Equal(MspQuestionaireViewModel.LastPage, vm.CurrentPage);
            Assert.True(vm.IsLastPage);
            // From the last page, going back moves exactly one page.
            vm.PreviousPageCommand.Execute(null);
            Assert.Equal(MspQuestionaireViewModel.LastPage - 1, vm.CurrentPage);
        }

        [Fact]
        public void PatientInsuranceOpensTheEditorOfTheResourceType()
        {
            var workspace = new PatientWorkspace();
            var vm = new PatientInsuranceViewModel { PatientWorkspaceService = workspace, PatientId = "301" };
            // The InsuranceId is the part of the ID before the first ':', so "301:2:MCR" gives
            // "301", and a Medicare resource adds no InsurerId.
            vm.EditInsuranceCommand.Execute(new AlternateResource { ID = "301:2:MCR", Type = "MEDICARE" });
            // Here the cut gives "301||1", which the query escapes as "301%7C%7C1", and a private
            // resource also sends its insurer's ID as InsurerId.
            vm.EditInsuranceCommand.Execute(new AlternateResource { ID = "301||1:7:PVT", Type = "PRIVATE", Insurer = new Insurer { ID = 7 } });
            // A Type with no editor opens nothing, which is why Opened holds only two entries.
            vm.EditInsuranceCommand.Execute(new AlternateResource { ID = "5:9:XX", Type = "UNKNOWN" });
            // Each entry is the patient id, a space, the editor's view name and the query text
            // that UriQuery writes, starting with '?'.
            Assert.Equal(new[] { "301 MedicareEditView?InsuranceId=301", "301 PrivateInsuranceEditView?InsuranceId=301%7C%7C1&InsurerId=7" }, workspace.Opened);
        }

        [Fact]
        public void SequenceAttachesInOrderAndRenumbersWhenOneIsDetached()
        {
            var vm = new ResourceSequenceEditViewModel();
            var medicare = new ResourceSequenceItem { Insurer = "1", InsurerName = "MEDICARE" };
            var blue = new ResourceSequenceItem { Insurer = "3", InsurerName = "BLUE SHIELD" };
            var aetna = new ResourceSequenceItem { Insurer = "2", InsurerName = "AETNA" };
            // Attaching in this order numbers the priorities 1, 2 and 3.
            foreach (var item in new[] { medicare, blue, aetna })
            {
                vm.AttachSequenceCommand.Execute(item);
            }

            // Attaching an item that is already attached adds no second copy, so the priorities
            // stay 1, 2 and 3.
            vm.AttachSequenceCommand.Execute(blue);
            Assert.Equal(new[] { 1, 2, 3 }, vm.AttachedSequence.Select(x => x.Priority));
            // Detaching the first item moves it back to the available list and renumbers the rest:
            // blue goes from 2 to 1 and aetna from 3 to 2.
            vm.DetachSequenceCommand.Execute(medicare);
            Assert.Equal(new[] { blue, aetna }, vm.AttachedSequence);
            Assert.Equal(new[] { 1, 2 }, vm.AttachedSequence.Select(x => x.Priority));
            Assert.Equal(new[] { medicare }, vm.AvailableSequence);

            // Swapping the priorities by hand does not reorder the list; SequenceSelectedCommand
            // then sorts the attached items by Priority.
            aetna.Priority = 1;
            blue.Priority = 2;
            vm.SequenceSelectedCommand.Execute(null);
            Assert.Equal(new[] { aetna, blue }, vm.AttachedSequence);
        }

        /// <summary>
        /// Records the use cases a view model opens in the patient's workspace.
        /// </summary>
        private class PatientWorkspace : IPatientWorkspaceService
        {
            /// <summary>
            /// Holds one string per OpenPatientUseCase call, in call order, for the editor test to
            /// compare.
            /// </summary>
            public readonly List<string> Opened = new List<string>();

            /// <summary>
            /// Only the OpenPatientUseCase overload without a callback records anything. The other
            /// members return null or false, or do nothing.
            /// </summary>
            public IRegionManager PatientWorkspaceRegionManager { get; set; }

            public Dictionary<string, PatientBanner> OpenPatientTiles { get { return null; } }

            public Dictionary<string, WeakReference> PatientActiveInsuranceCache { get; set; }

            public PatientBanner SelectedPatient { get { return null; } }

            public bool IsPatientWorkspaceInEditMode { get { return false; } }

            public void OpenPatientUseCase(string patientId, string usecaseUri, UriQuery query = null)
            {
                // A null query adds nothing, so a call without one records just the patient id and
                // the view name.
                Opened.Add(patientId + " " + usecaseUri + (query == null ? string.Empty : query.ToString()));
            }

            public void OpenPatientWorkspace(string patientId) { }

            public void OpenPatientWorkspace(string patientId, Action<NavigationResult> navigationCallback) { }

            public void OpenPatientWorkspace(PatientBanner patient) { }

            public void OpenPatientWorkspace(PatientBanner patient, Action<NavigationResult> navigationCallback) { }

            public void ClosePatientWorkspace(string patientId) { }

            public void AddPatientWorkspaceItem(string patientId, string itemUri, UriQuery query = null) { }

            public void OpenPatientUseCase(string patientId, string usecaseUri, Action<NavigationResult> navigationCallback, UriQuery query = null) { }

            public void OpenPendingTask(PendingTaskNavigationItem item, Action<NavigationResult> navigationCallback) { }

            public void AddPatientRegionManager(string patientId, IRegionManager regionManager) { }

            public void RemovePatientRegionManager(string patientId) { }

            public IRegionManager GetPatientRegionManager(string patientId) { return null; }

            public void ResetPatientWorkspace(string patientId) { }

            public void OpenQuickRegister(PopupValidatingViewModel popupValidatingViewModel, string name) { }
        }
    }
}
