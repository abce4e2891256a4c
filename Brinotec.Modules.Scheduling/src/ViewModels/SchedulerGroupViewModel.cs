/*
 * Narrows the shared scheduling state's selected clinics to the resources of a chosen resource
 * group. The command filters State.Resources by group, then reconciles State.SelectedClinics in
 * place so it holds just those resources.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;

using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Scheduling scheduler view model.
    /// </summary>
    [Export]
    public class SchedulerGroupViewModel : ScheduleViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerGroupViewModel"/> class.
        /// </summary>
        public SchedulerGroupViewModel()
        {
            // The can-execute check rejects a null group, so the handler reads the group's
            // properties unchecked.
            ActiveGroupChangedCommand = new DelegateCommand<SchedulingResourceGroupVisual>(ExecuteActiveGroupChangedCommand, CanExecuteActiveGroupChangedCommand);
        }

        #region Methods
        private static bool CanExecuteActiveGroupChangedCommand(SchedulingResourceGroupVisual arg)
        {
            return !ReferenceEquals(arg, null);
        }

        /// <summary>
        /// Executes the active group changed command.
        /// </summary>
        /// <param name="selectedGroup">The selected group.</param>
        private void ExecuteActiveGroupChangedCommand(SchedulingResourceGroupVisual selectedGroup)
        {
            // This tests the state's current group, not the argument; with none set in the state,
            // the command does nothing.
            if (!ReferenceEquals(State.SelectedSchedulingResourceGroup, null))
            {
                // A transient group matches resources in no group; any other group matches
                // resources whose group list contains its ID.
                var resources =
                    !selectedGroup.Transient
                        ? State.Resources.Where(
                            x => x.Resource.SchedulingResourceGroups.Any(y => y.ID == selectedGroup.ID)).
                            ToList()
                        : State.Resources.Where(
                            x => x.Resource.SchedulingResourceGroups.Count == 0).ToList();

                // When nothing matches, the current selection is left unchanged rather than
                // cleared.
                if (resources.Count > 0)
                {
                    // Example: selected {A,B}, matches {B,C}: toRemove becomes {A}, the selection
                    // drops to {B}, the matches shrink to {C}, giving {B,C}.
                    var toRemove = State.SelectedClinics.ToList();
                    resources.ForEach(x =>
                    {
                        if (toRemove.Contains(x))
                            toRemove.Remove(x);
                    });
                    toRemove.ForEach(x => State.SelectedClinics.Remove(x));
                    if (State.SelectedClinics.Count > 0)
                    {
                        // Matches that are already selected are dropped here so they are not added
                        // a second time.
                        resources.RemoveAll(State.SelectedClinics.Contains);
                    }
                    
                    State.SelectedClinics.AddRange(resources);
                }
            }
        }
        #endregion
        /// <summary>
        /// Gets the active group changed command.
        /// </summary>
        /// <value>The active group changed command.</value>
        public ICommand ActiveGroupChangedCommand { get; private set; }
    }
}
