/*
 * Edits one employer group insurance record and its per-visit-type group numbers, then saves them
 * as a batch of messages. Initialize loads the visit types and, for an existing record, the record
 * itself. The property setters keep the group number and the row numbers consistent as the user
 * switches between one shared group number and numbers that vary by visit type. Rows are edited in
 * a child view model through the add, edit, cancel and save commands, and each saved row is
 * recorded as a pending add or change in CrudManager. ExecuteDefaultCommand turns the header
 * fields and those pending rows into messages; a new record is added first, and when it has
 * pending rows the command runs again with the returned id to send them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;

using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Validators;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// With MEF's NonShared policy each import gets a new instance, so the pending rows and mode
    /// flags of one edit screen are never shared with another.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EmployerGroupInsuranceMaintenanceItemEditViewModel : TableMaintenanceItemEditViewModel
    {
        /// <summary>
        /// Holds the pending rows in AddedModels and UpdatedModels. At save, only these rows, not
        /// the whole list, become visit type messages, and only for a record that already has an
        /// id.
        /// </summary>
        protected readonly ModelCrudManager<string> CrudManager;
        private ObservableCollection<EmployerGroupInsuranceVisitType> groupInsuranceVisitTypeList;
        private List<VisitType> visitTypeList;
        private string groupInsuranceId;
        private string groupName;
        private string groupNumber;
        private EmployerGroupInsuranceVisitType selectedVisitType;
        private bool displayEditVisitType;
        private EmployerGroupInsuranceVisitTypeViewModel visitTypeViewModel;
        private bool isAddingNewVisitType;
        private bool groupNumbersVaryByVisitType;
        private bool groupNumbersDontVary;

        public EmployerGroupInsuranceMaintenanceItemEditViewModel()
        {
            CrudManager = new ModelCrudManager<string>();

            Validator = new EmployerGroupInsuranceMaintenanceItemEditViewModelValidator();

            AddVisitTypeCommand = new DelegateCommand(OnAddVisitType);
            EditVisitTypeCommand = new DelegateCommand(OnEditVisitType, CanEditVisitType);
            CancelEditVisitTypeCommand = new DelegateCommand(OnCancelEditVisitType);
            SaveVisitTypeCommand = new DelegateCommand(OnSaveVisitType);

            // The list starts empty so that the setters which walk it work before any data has
            // loaded.
            GroupInsuranceVisitTypeList = new ObservableCollection<EmployerGroupInsuranceVisitType>();
        }

        public ObservableCollection<EmployerGroupInsuranceVisitType> GroupInsuranceVisitTypeList
        {
            get { return groupInsuranceVisitTypeList; }
            set
            {
                groupInsuranceVisitTypeList = value;
                RaisePropertyChanged(() => GroupInsuranceVisitTypeList);
            }
        }

        public List<VisitType> VisitTypeList
        {
            get { return visitTypeList; }
            set
            {
                visitTypeList = value;
                RaisePropertyChanged(() => VisitTypeList);
            }
        }

        public string GroupInsuranceId
        {
            get { return groupInsuranceId; }
            set
            {
                groupInsuranceId = value;
                RaisePropertyChanged(() => GroupInsuranceId);
                // Each header field change revalidates the whole view model, so the validation
                // state follows every value the binding writes.
                Validate();
            }
        }

        public string GroupName
        {
            get { return groupName; }
            set
            {
                groupName = value;
                RaisePropertyChanged(() => GroupName);
                Validate();
            }
        }

        public string GroupNumber
        {
            get { return groupNumber; }
            set
            {
                groupNumber = value;
                RaisePropertyChanged(() => GroupNumber);

                // The rebuild runs only in single-number mode and only for a non-blank value, so
                // setting the number to null leaves rows and pending state untouched. Example:
                // with group number "A1", a row holding "B2" is cleared and queued. A row already
                // holding null also differs from "A1", so it is queued as a change as well, unless
                // it was a pending add.
                if (!string.IsNullOrWhiteSpace(value) && GroupNumbersDontVary)
                {
                    var itemsToRemove = new ObservableCollection<EmployerGroupInsuranceVisitType>();
                    // Pending adds and changes are rebuilt from the current rows, so earlier
                    // per-visit-type numbers in this session are replaced by the group number.
                    var pendingAdds = CrudManager.AddedModels.ToList();
                    var pendingUpdates = CrudManager.UpdatedModels.ToList();
                    CrudManager.AddedModels.Clear();
                    CrudManager.UpdatedModels.Clear();
                    foreach (var groupInsuranceVisitType in GroupInsuranceVisitTypeList)
                    {
                        // Rows whose visit-specific number already equals the group number keep
                        // only their earlier pending state; every other row has its number cleared
                        // and is queued as an add if it was a pending add, otherwise as a change.
                        bool isPendingAdd = pendingAdds.Any(x => x.ID == groupInsuranceVisitType.ID);
                        if (groupInsuranceVisitType.GroupNumberVisitSpecific != GroupNumber)
                        {
                            groupInsuranceVisitType.GroupNumberVisitSpecific = null;
                            if (!isPendingAdd)
                            {
                                CrudManager.UpdatedModels.Add(groupInsuranceVisitType);
                            }
                            else
                            {
                                CrudManager.AddedModels.Add(groupInsuranceVisitType);
                            }
                        }
                        else if (isPendingAdd)
                        {
                            CrudManager.AddedModels.Add(groupInsuranceVisitType);
                        }
                        else if (pendingUpdates.Any(x => x.ID == groupInsuranceVisitType.ID))
                        {
                            CrudManager.UpdatedModels.Add(groupInsuranceVisitType);
                        }

                        itemsToRemove.Add(groupInsuranceVisitType);
                    }

                    // The new collection holds the same rows in the same order. Assigning it
                    // raises the list property change, so views bound to the list are notified of
                    // the cleared numbers.
                    GroupInsuranceVisitTypeList = itemsToRemove;
                }

                Validate();
            }
        }

        public EmployerGroupInsurance GroupInsurance
        {
            set
            {
                // Write-only. AutoMapper copies the record onto this view model by assigning the
                // mapped properties, so their setters, with their notifications and validation,
                // run during the copy.
                Mapper.Map(value, this);
            }
        }

        #region Group Insurance Visit Type
        public EmployerGroupInsuranceVisitType SelectedVisitType
        {
            get { return selectedVisitType; }
            set
            {
                selectedVisitType = value;
                RaisePropertyChanged(() => SelectedVisitType);
            }
        }

        public bool DisplayEditVisitType
        {
            get { return displayEditVisitType; }
            set
            {
                displayEditVisitType = value;
                RaisePropertyChanged(() => DisplayEditVisitType);
            }
        }

        public EmployerGroupInsuranceVisitTypeViewModel VisitTypeViewModel
        {
            get { return visitTypeViewModel; }
            set
            {
                visitTypeViewModel = value;
                RaisePropertyChanged(() => VisitTypeViewModel);
            }
        }

        public bool IsAddingNewVisitType
        {
            get { return isAddingNewVisitType; }
            set
            {
                isAddingNewVisitType = value;
                RaisePropertyChanged(() => IsAddingNewVisitType);
            }
        }

        public bool GroupNumbersVaryByVisitType
        {
            get { return groupNumbersVaryByVisitType; }
            set
            {
                groupNumbersVaryByVisitType = value;
                // The mode is passed on only to an editor that already exists.
                if (VisitTypeViewModel != null)
                {
                    VisitTypeViewModel.GroupNumbersVaryByVisitType = value;
                }

                RaisePropertyChanged(() => GroupNumbersVaryByVisitType);

                // Switching to varying numbers clears the group number. The GroupNumber setter
                // skips its rebuild for null, so the row numbers are kept. Both this assignment
                // and the GroupNumbersDontVary setter revalidate.
                if (value)
                {
                    GroupNumber = null;
                    GroupNumbersDontVary = false;
                }
                else
                {
                    // The flag is set before the loop, so the GroupNumbersDontVary setter
                    // validates once here, and Validate runs again after the rows are rebuilt.
                    GroupNumbersDontVary = true;

                    var itemsToRemove = new ObservableCollection<EmployerGroupInsuranceVisitType>();
                    var pendingAdds = CrudManager.AddedModels.ToList();
                    var pendingUpdates = CrudManager.UpdatedModels.ToList();
                    CrudManager.AddedModels.Clear();
                    CrudManager.UpdatedModels.Clear();
                    foreach (var groupInsuranceVisitType in GroupInsuranceVisitTypeList)
                    {
                        // Unlike the GroupNumber setter, this also requires a non-blank group
                        // number. Switching back with no group number yet keeps the rows as they
                        // are, and rows that were pending stay pending.
                        bool isPendingAdd = pendingAdds.Any(x => x.ID == groupInsuranceVisitType.ID);
                        // Example with group number "A1": a pending added row holding "B2" is
                        // cleared and stays a pending add. A saved row already holding "A1" is
                        // queued again only if it was a pending change.
                        if (groupInsuranceVisitType.GroupNumberVisitSpecific != GroupNumber && !string.IsNullOrWhiteSpace(GroupNumber))
                        {
                            groupInsuranceVisitType.GroupNumberVisitSpecific = null;
                            if (!isPendingAdd)
                            {
                                CrudManager.UpdatedModels.Add(groupInsuranceVisitType);
                            }
                            else
                            {
                                CrudManager.AddedModels.Add(groupInsuranceVisitType);
                            }
                        }
                        else if (isPendingAdd)
                        {
                            CrudManager.AddedModels.Add(groupInsuranceVisitType);
                        }
                        else if (pendingUpdates.Any(x => x.ID == groupInsuranceVisitType.ID))
                        {
                            CrudManager.UpdatedModels.Add(groupInsuranceVisitType);
                        }

                        itemsToRemove.Add(groupInsuranceVisitType);
                    }

                    GroupInsuranceVisitTypeList = itemsToRemove;

                    Validate();
                }
            }
        }

        public bool GroupNumbersDontVary
        {
            get { return groupNumbersDontVary; }
            set
            {
                groupNumbersDontVary = value;
                RaisePropertyChanged(() => GroupNumbersDontVary);
                Validate();
            }
        }

        public bool IsNewGroupInsurance
        {
            get;
            set;
        }

        public ICommand AddVisitTypeCommand
        {
            get;
            private set;
        }

        public ICommand EditVisitTypeCommand
        {
            get;
            private set;
        }

        public ICommand CancelEditVisitTypeCommand
        {
            get;
            private set;
        }

        public ICommand SaveVisitTypeCommand
        {
            get;
            private set;
        }


        private void OnAddVisitType()
        {
            // This row is never stored. It only seeds the editor, and OnSaveVisitType builds the
            // row that goes into the list and CrudManager.
            SelectedVisitType = new EmployerGroupInsuranceVisitType();

            if (GroupNumbersDontVary)
            {
                SelectedVisitType.GroupNumberVisitSpecific = null;
            }

            if (VisitTypeViewModel == null)
            {
                // The editor is created once and then reused by later adds and edits. It gets the
                // VisitTypeList that is current when it is created.
                VisitTypeViewModel = new EmployerGroupInsuranceVisitTypeViewModel() { VisitTypeList = VisitTypeList };
            }

            Mapper.Map(SelectedVisitType, VisitTypeViewModel);

            VisitTypeViewModel.BeginTracking();

            DisplayEditVisitType = true;
            IsAddingNewVisitType = true;
        }

        private bool CanEditVisitType()
        {
            // Edit is enabled only with a selected row, because OnEditVisitType writes to that row
            // directly.
            return SelectedVisitType != null;
        }

        private void OnEditVisitType()
        {
            if (VisitTypeViewModel == null)
            {
                VisitTypeViewModel = new EmployerGroupInsuranceVisitTypeViewModel() { VisitTypeList = VisitTypeList };
            }

            // In single-number mode the selected row object itself is cleared here, inside the
            // list, before the editor opens.
            if (GroupNumbersDontVary)
            {
                SelectedVisitType.GroupNumberVisitSpecific = null;
            }

            Mapper.Map(SelectedVisitType, VisitTypeViewModel);

            VisitTypeViewModel.BeginTracking();

            DisplayEditVisitType = true;
        }

        private void OnCancelEditVisitType()
        {
            // The editor view model is kept for reuse. The row in the list keeps its values,
            // because the editor worked on its own properties mapped from the row.
            SelectedVisitType = null;
            IsAddingNewVisitType = false;
            DisplayEditVisitType = false;
        }

        private void OnSaveVisitType()
        {
            // An invalid editor stays open, and neither the list nor the pending rows change.
            if (!VisitTypeViewModel.Valid)
            {
                return;
            }

            var visitType = new EmployerGroupInsuranceVisitType();

            visitType.VisitType = VisitTypeViewModel.VisitTypeList.FirstOrDefault(x => x.ID == VisitTypeViewModel.VisitTypeId);
            visitType.GroupNumberVisitSpecific = VisitTypeViewModel.VisitTypeGroupNumber;
            // The row ID joins the record id and the visit type id. For record "G7" and visit type
            // "V2" this gives "G7||V2". For a new record with no id, the concatenation gives
            // "||V2". Within one session, an ID therefore identifies a row by its visit type.
            visitType.ID = GroupInsuranceId + "||" + visitType.VisitType.ID;

            // Adding a visit type that is already listed replaces that row instead of adding a
            // second one.
            if (IsAddingNewVisitType)
            {
                // The visit type is already a pending add. The old pending add is swapped for the
                // new row, and the old row is replaced at the same index found by ID, so the row
                // keeps its place.
                if (CrudManager.AddedModels.Any(x => ((EmployerGroupInsuranceVisitType) x).VisitType.ID == visitType.VisitType.ID))
                {
                    CrudManager.AddedModels.Remove(CrudManager.AddedModels.First(x => ((EmployerGroupInsuranceVisitType) x).VisitType.ID == visitType.VisitType.ID));
                    CrudManager.AddedModels.Add(visitType);

                    int itemIndex = GroupInsuranceVisitTypeList.IndexOf(GroupInsuranceVisitTypeList.FirstOrDefault(x => x.ID == visitType.ID));
                    GroupInsuranceVisitTypeList.RemoveAt(itemIndex);
                    GroupInsuranceVisitTypeList.Insert(itemIndex, visitType);

                    var newList = new ObservableCollection<EmployerGroupInsuranceVisitType>(GroupInsuranceVisitTypeList);
                    GroupInsuranceVisitTypeList = newList;
                }
                else if (GroupInsuranceVisitTypeList.Any(x => x.ID == visitType.ID))
                {
                    // A saved row with this ID is handed to AddOrUpdateModel and replaced in
                    // place. ObservableCollection raises its own change notifications for RemoveAt
                    // and Insert, so no new collection is assigned here.
                    CrudManager.AddOrUpdateModel(visitType);

                    int itemIndex = GroupInsuranceVisitTypeList.IndexOf(GroupInsuranceVisitTypeList.First(x => x.ID == visitType.ID));
                    GroupInsuranceVisitTypeList.RemoveAt(itemIndex);
                    GroupInsuranceVisitTypeList.Insert(itemIndex, visitType);
                }
                else
                {
                    // A visit type not yet listed is appended and queued as an add.
                    CrudManager.AddedModels.Add(visitType);
                    GroupInsuranceVisitTypeList.Add(visitType);
                }
            }
            else
            {
                // An edited row that is still a pending add stays an add, now carrying the edited
                // values, so no change message is sent for a row the server has not yet received.
                if (CrudManager.AddedModels.Any(x => x.ID == visitType.ID))
                {
                    CrudManager.AddedModels.Remove(CrudManager.AddedModels.First(x => ((EmployerGroupInsuranceVisitType)x).VisitType.ID == visitType.VisitType.ID));
                    CrudManager.AddedModels.Add(visitType);

                    int itemIndex = GroupInsuranceVisitTypeList.IndexOf(GroupInsuranceVisitTypeList.FirstOrDefault(x => x.ID == visitType.ID));
                    GroupInsuranceVisitTypeList.RemoveAt(itemIndex);
                    GroupInsuranceVisitTypeList.Insert(itemIndex, visitType);

                    var newList = new ObservableCollection<EmployerGroupInsuranceVisitType>(GroupInsuranceVisitTypeList);
                    GroupInsuranceVisitTypeList = newList;
                }
                else
                {
                    CrudManager.AddOrUpdateModel(visitType);

                    // The row is found by ID and replaced in place; nothing is replaced when it
                    // is not found.
                    int itemIndex = GroupInsuranceVisitTypeList.IndexOf(GroupInsuranceVisitTypeList.FirstOrDefault(x => x.ID == visitType.ID));
                    if (itemIndex >= 0)
                    {
                        GroupInsuranceVisitTypeList.RemoveAt(itemIndex);
                        GroupInsuranceVisitTypeList.Insert(itemIndex, visitType);
                    }

                    var newList = new ObservableCollection<EmployerGroupInsuranceVisitType>(GroupInsuranceVisitTypeList);
                    // The new collection is assigned even when no row matched, so the list
                    // property change is raised on every edit save.
                    GroupInsuranceVisitTypeList = newList;
                }
            }

            // Validation runs with the new row in place. Then the selection and editor flags are
            // reset, and focus returns to the default field.
            Validate();

            SelectedVisitType = null;
            IsAddingNewVisitType = false;
            DisplayEditVisitType = false;
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        #endregion

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // IsBusy stays true until the completion handler of the load runs.
            IsBusy = true;

            GroupInsuranceId = navigationContext.Parameters["GroupInsuranceId"];
            // A blank or missing id parameter opens an empty new record.
            IsNewGroupInsurance = string.IsNullOrWhiteSpace(GroupInsuranceId);

            if (IsNewGroupInsurance) 
            {
                // Each value the query emits is cast and replaces VisitTypeList. A new record
                // takes on varying numbers only when the load completes.
                this.DataQueryService.GetDataItems<VisitType>("VisitTypes", "Search", "~all").Buffered(500).Subscribe(
                    x => { VisitTypeList = (List<VisitType>)x; } ,
                    () =>
                    {
                        GroupNumbersVaryByVisitType = true;
                        IsBusy = false;
                        // Dirty tracking begins only after the mode and the loaded values have
                        // been applied.
                        BeginDirtyTracking();
                        SetSecondaryFocus = false;
                        SetDefaultFocus = true;
                    });

                return;
            }

            var employerGroupInsurance = this.DataQueryService.GetDataItem<EmployerGroupInsurance>("EmployerGroupInsurance", GroupInsuranceId, refresh: true, minutesInCache: 5);
            var visitTypeQuery = this.DataQueryService.GetDataItems<VisitType>("VisitTypes", "Search", "~all").Buffered(500);

            // CombineLatest emits only after both sources have produced a value, as a list in
            // argument order, so [0] holds the visit types and [1] the record. Its completion
            // handler runs once both sources complete.
            Observable.CombineLatest<object>(visitTypeQuery, employerGroupInsurance).Subscribe(
                xlist =>
                {
                    VisitTypeList = (List<VisitType>) xlist[0];
                    GroupInsurance = (EmployerGroupInsurance) xlist[1];
                    // The mode follows the loaded data: a blank group number means the numbers
                    // vary. For "A1" the value is false, so the rebuild in that setter runs over
                    // the rows already in GroupInsuranceVisitTypeList. Any row not holding "A1" is
                    // cleared and queued in CrudManager.
                    GroupNumbersVaryByVisitType = string.IsNullOrWhiteSpace(GroupNumber);
                },
                () =>
                {
                    IsBusy = false;
                    BeginDirtyTracking();
                    SetSecondaryFocus = false;
                    SetDefaultFocus = true;
                });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits the screen closes without sending anything.
            if (!IsDirty)
            {
                KeepAlive = false;
                GoBack();
                return;
            }

            // A failed validation keeps the screen open, and no messages are sent.
            if (!Validate())
            {
                return;
            }

            var messageList = new List<IMessage>();
            if (GroupNumbersVaryByVisitType)
            {
                // The first visit type row missing its own number shows an error and stops the
                // save; no messages are built or sent.
                foreach (var item in GroupInsuranceVisitTypeList)
                {
                    if (string.IsNullOrWhiteSpace(item.GroupNumberVisitSpecific))
                    {
                        // The error is shown through the dispatcher, and completing both observers
                        // there ends this run of the command.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            WorkspaceService.ShowError("Group Insurance",
                                                       "For all Group Insurance Visit Type entries, if the Group Numbers Vary depending on visit type, a Group Number(Visit Specific) must be specified.");

                            DefaultCommadCanExecuteObserver.OnCompleted();
                            DefaultCommandCompletedObserver.OnCompleted();
                        });
                        return;
                    }
                }
            }

            // A new record sends only the add message. Visit type rows and pending changes are
            // sent as a change of the record, so a new record's rows go once it has its id.
            if (string.IsNullOrWhiteSpace(GroupInsuranceId))
            {
                var message = new AddEmployerGroupInsurance()
                {
                    GroupName = GroupName,
                    GroupNumber = GroupNumber
                };

                messageList.Add(message);
            }
            else
            {
                var message = new ChangeEmployerGroupInsurance()
                {
                    GroupInsuranceId = GroupInsuranceId,
                    GroupName = GroupName,
                    GroupNumber = GroupNumber
                };

                messageList.Add(message);

                // Pending rows are sent only for a record that already has an id. Add messages
                // carry the record id and the visit type id, not the row's ID, so rows created
                // while the id was blank still reach the new record.
                foreach (EmployerGroupInsuranceVisitType modelAdd in CrudManager.AddedModels)
                {
                    var messageAdd = new AddEmployerGroupInsuranceVisitType()
                    {
                        GroupInsuranceId = GroupInsuranceId,
                        VisitTypeId = modelAdd.VisitType.ID,
                        VisitTypeGroupNumber = modelAdd.GroupNumberVisitSpecific
                    };

                    messageList.Add(messageAdd);
                }

                foreach (EmployerGroupInsuranceVisitType modelUpdate in CrudManager.UpdatedModels)
                {
                    // Change messages identify the row by its ID, built as "record id||visit type
                    // id" in OnSaveVisitType.
                    var messageUpdate = new ChangeEmployerGroupInsuranceVisitType()
                    {
                        GroupInsuranceId = GroupInsuranceId,
                        GroupInsuranceVisitTypeId = modelUpdate.ID,
                        VisitTypeGroupNumber = modelUpdate.GroupNumberVisitSpecific
                    };

                    messageList.Add(messageUpdate);
                }
            }

            if (messageList.Count == 0)
            {
                return;
            }

            MessageService.Execute(messageList.ToArray()).Subscribe(x =>
            {
                // Only the first response is checked. It belongs to the record's add or change
                // message, which is always first in the list.
                if (x[0].ResponseType == ResponseType.Successful)
                {
                    // When a new record's add succeeds and rows are pending, the returned id is
                    // stored and the command runs again. That run takes the change branch and
                    // sends the rows, and its own response completes the observer, hence the early
                    // return. Example: with 2 pending adds, the second run sends one change
                    // message and two add messages.
                    if (string.IsNullOrWhiteSpace(GroupInsuranceId) && CrudManager.AddedModels.Any())
                    {
                        GroupInsuranceId = x[0].EntityId;
                        ExecuteDefaultCommand(obj);
                        return;
                    }

                    EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                    KeepAlive = false;
                    GoBack();
                }
                else
                {
                    var responseCode = x[0].ResponseCode;
                    // The response code is the resource key for the error text. The screen stays
                    // open so the user can correct the data and retry.
                    var responseText = Resources.PatientInsuranceErrorStrings.ResourceManager.GetString(responseCode);

                    RaiseErrorNotification("Group Insurance", responseText, null);
                }

                // Reached after a successful save has left the screen, and after an error has been
                // shown.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }
    }
}
