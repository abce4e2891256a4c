/*
 * Backs a popup for entering an employer group insurance: its name, a shared group number, and a
 * list of visit types that may each carry their own group number. Visit-type entries are edited
 * through a child EmployerGroupInsuranceVisitTypeViewModel that the add and edit commands open.
 * The save command copies the child's values into a fresh entry, swaps that entry into
 * GroupInsuranceVisitTypeList and records it in CrudManager as a pending add or update. Switching
 * between the two group-number modes rewrites the entries and rebuilds the pending lists.
 * Initialize loads the visit types before dirty tracking starts, and the default command turns the
 * name, number and pending entries into messages sent in one batch.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using AutoMapper;
    using Brinotec.Client.Infrastructure.Services;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common;
    using Brinotec.Common.Messages;
    using Brinotec.Modules.PatientInsurance.Models;
    using Brinotec.Modules.PatientInsurance.Resources;

    using Brinotec.Client.Infrastructure;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Modules.PatientInsurance.Messages;

    using Microsoft.Practices.Prism.Commands;

    using Brinotec.Modules.PatientInsurance.Validators;

    using System.Collections.ObjectModel;

    /// <summary>
    /// Exported with a non-shared creation policy, so each import gets its own instance with its
    /// own pending changes.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EmployerGroupInsurancePopupEditViewModel : PopupValidatingViewModel
    {

        /// <summary>
        /// Holds the visit-type entries queued as adds or updates since the popup opened. The
        /// default command turns them into visit-type messages when an existing insurance is
        /// changed.
        /// </summary>
        protected readonly ModelCrudManager<string> CrudManager;

        /// <summary>
        /// Backing list for the grid of visit-type entries. Several methods replace it with a new
        /// collection instead of editing it in place, so that the setter raises a change
        /// notification for the whole list.
        /// </summary>
        ObservableCollection<EmployerGroupInsuranceVisitType> groupInsuranceVisitTypeList;

        List<VisitType> visitTypeList;

        string groupInsuranceId;
        string groupName;
        string groupNumber;
        EmployerGroupInsuranceVisitType selectedVisitType;
        /// <summary>
        /// Follows SelectedVisitType: true only while an entry is selected, and checked by
        /// OnEditVisitType before it does anything.
        /// </summary>
        bool canEditVisitType = false;
        bool displayEditVisitType = false;

        /// <summary>
        /// Child view model for the visit-type editor. It is created on the first add or edit and
        /// reused after that, with values copied into it each time.
        /// </summary>
        EmployerGroupInsuranceVisitTypeViewModel visitTypeViewModel;

        /// <summary>
        /// Tells OnSaveVisitType whether the open editor holds a new entry or an edit of the
        /// selected one.
        /// </summary>
        bool isAddingNewVisitType = false;

        /// <summary>
        /// These two flags are kept as opposites by the GroupNumbersVaryByVisitType setter. Setting
        /// GroupNumbersDontVary alone does not change the other flag.
        /// </summary>
        bool groupNumbersVaryByVisitType = false;
        bool groupNumbersDontVary = false;

        public EmployerGroupInsurancePopupEditViewModel()
        {
            this.CrudManager = new ModelCrudManager<string>();

            this.Validator = new EmployerGroupInsurancePopupEditViewModelValidator();

            // The four commands drive the editor's life cycle: add or edit opens it, and then save
            // or cancel closes it.
            this.AddVisitTypeCommand = new DelegateCommand(this.OnAddVisitType);
            this.EditVisitTypeCommand = new DelegateCommand(this.OnEditVisitType);

            this.CancelEditVisitTypeCommand = new DelegateCommand(this.OnCancelEditVisitType);
            this.SaveVisitTypeCommand = new DelegateCommand(this.OnSaveVisitType);

            GroupInsuranceVisitTypeList = new ObservableCollection<EmployerGroupInsuranceVisitType>();

        }

        public ObservableCollection<EmployerGroupInsuranceVisitType> GroupInsuranceVisitTypeList
        {
            set
            {
                this.groupInsuranceVisitTypeList = value;

                this.RaisePropertyChanged(() => GroupInsuranceVisitTypeList);
            }
            get
            {
                return this.groupInsuranceVisitTypeList;
            }
        }

        public List<VisitType> VisitTypeList
        {
            set
            {
                this.visitTypeList = value;

                this.RaisePropertyChanged(() => VisitTypeList);
            }
            get
            {
                return this.visitTypeList;
            }
        }

        public string Title
        {
            get
            {
                return "Add Employer Group Insurance";
            }
        }

        public string GroupInsuranceId
        {
            get
            {
                return this.groupInsuranceId;
            }

            set
            {
                this.groupInsuranceId = value;
                this.RaisePropertyChanged(() => GroupInsuranceId);
                // Revalidates after each change, so the validator sees the current value of every
                // field.
                this.Validate();
            }
        }

        public string GroupName
        {
            get
            {
                return this.groupName;
            }

            set
            {
                this.groupName = value;
                this.RaisePropertyChanged(() => GroupName);
                this.Validate();
            }
        }

        public string GroupNumber
        {
            get
            {
                return this.groupNumber;
            }

            set
            {
                this.groupNumber = value;
                this.RaisePropertyChanged(() => GroupNumber);
                // The rewrite below runs only when the shared mode is on and the new number is not
                // blank. Clearing the number, as the GroupNumbersVaryByVisitType setter does,
                // leaves the entries alone.
                if (!string.IsNullOrWhiteSpace(value) && this.GroupNumbersDontVary)
                {
                    ObservableCollection<EmployerGroupInsuranceVisitType> newlist = new ObservableCollection<EmployerGroupInsuranceVisitType>();

                    // The pending lists are copied and then emptied, so the loop can rebuild them.
                    // An entry that was pending keeps its state unless the loop changes it, and a
                    // pending item no longer in the list drops out.
                    var pendingAdds = this.CrudManager.AddedModels.ToList();
                    var pendingUpdates = this.CrudManager.UpdatedModels.ToList();

                    this.CrudManager.AddedModels.Clear();
                    this.CrudManager.UpdatedModels.Clear();

                    foreach (var g in GroupInsuranceVisitTypeList)
                    {
                        // For example, with a new GroupNumber of "A1", an entry holding "B2" or
                        // null is cleared and queued, while an entry already holding "A1" keeps
                        // whatever pending state it had.
                        if (g.GroupNumberVisitSpecific != GroupNumber)
                        {
                            g.GroupNumberVisitSpecific = null;

                            // An entry that already has an ID and is not a pending add is treated
                            // as stored, so it is queued as an update. Any other entry is queued
                            // as an add.
                            if(!string.IsNullOrWhiteSpace(g.ID) && !pendingAdds.Contains(g))
                            {
                                CrudManager.UpdatedModels.Add(g);
                            }
                            else
                            {
                                CrudManager.AddedModels.Add(g);
                            }
                        }
                        else if (pendingAdds.Contains(g))
                        {
                            CrudManager.AddedModels.Add(g);
                        }
                        else if (pendingUpdates.Contains(g))
                        {
                            CrudManager.UpdatedModels.Add(g);
                        }

                        newlist.Add(g);
                    }

                    // Assigning a new collection makes the setter raise a change notification, so
                    // the grid shows the cleared numbers.
                    GroupInsuranceVisitTypeList = newlist;
                }

                this.Validate();
            }
        }

        /// <summary>
        /// Write-only entry point: AutoMapper copies the given model onto this view model, so each
        /// mapped property runs through its setter, along with the validation and mode logic in
        /// those setters.
        /// </summary>
        public EmployerGroupInsurance GroupInsurance
        {
            set
            {
                Mapper.Map(value, this);
            }
        }


        public EmployerGroupInsuranceVisitType SelectedVisitType
        {
            get
            {
                return this.selectedVisitType;
            }
            set
            {
                this.selectedVisitType = value;
                this.RaisePropertyChanged(() => SelectedVisitType);

                // Enables the edit command only while an entry is selected.
                this.CanEditVisitType = (value == null ? false : true);
            }
        }

        public bool CanEditVisitType
        {
            get
            {
                return this.canEditVisitType;
            }

            set
            {
                this.canEditVisitType = value;
                this.RaisePropertyChanged(() => CanEditVisitType);             
            }
        }

        public bool DisplayEditVisitType
        {
            get
            {
                return this.displayEditVisitType;
            }

            set
            {
                this.displayEditVisitType = value;
                this.RaisePropertyChanged(() => DisplayEditVisitType);
            }
        }


        public EmployerGroupInsuranceVisitTypeViewModel VisitTypeViewModel
        {
            get
            {
                return this.visitTypeViewModel;
            }

            set
            {
                this.visitTypeViewModel = value;
                
                this.RaisePropertyChanged(() => VisitTypeViewModel);
            }
        }

        public bool IsAddingNewVisitType
        {
            get
            {
                return this.isAddingNewVisitType;
            }

            set
            {
                this.isAddingNewVisitType = value;
                
                this.RaisePropertyChanged(() => IsAddingNewVisitType);
            }
        }


        public bool GroupNumbersVaryByVisitType
        {
            get
            {
                return groupNumbersVaryByVisitType;
            }
            set
            {
                // The new mode is passed to the child editor, if one exists, so its fields match
                // this popup.
                this.groupNumbersVaryByVisitType = value;

                if(VisitTypeViewModel != null)
                {
                    VisitTypeViewModel.GroupNumbersVaryByVisitType = value;
                }

                this.RaisePropertyChanged(() => GroupNumbersVaryByVisitType);

                // Switching to per-visit-type numbers clears the shared number. The GroupNumber
                // setter skips its rewrite because the value is null. The method then returns
                // before the entries are touched, so each entry keeps its own number.
                if(value == true)
                {
                    GroupNumber = null;
                    GroupNumbersDontVary = false;

                    return;
                }

                // Switching to a shared number turns the opposite flag on before the entries below
                // are rewritten against GroupNumber.
                GroupNumbersDontVary = true;

                ObservableCollection<EmployerGroupInsuranceVisitType> newlist = new ObservableCollection<EmployerGroupInsuranceVisitType>();


                // Pending adds and updates, including ones queued by OnSaveVisitType, are
                // rebuilt here: they are kept, along with the entries changed in the loop below.
                var pendingAdds = this.CrudManager.AddedModels.ToList();
                var pendingUpdates = this.CrudManager.UpdatedModels.ToList();

                this.CrudManager.AddedModels.Clear();
                this.CrudManager.UpdatedModels.Clear();

                foreach (var g in GroupInsuranceVisitTypeList)
                {
                    // An entry is changed only when a shared GroupNumber exists and the entry's
                    // own number differs from it. With a blank GroupNumber, every entry is kept as
                    // is and nothing new is queued.
                    if (g.GroupNumberVisitSpecific != GroupNumber && !string.IsNullOrWhiteSpace(GroupNumber))
                    {
                        g.GroupNumberVisitSpecific = null;

                        // An entry with an ID is queued as an update, and one without, or one
                        // pending as an add, is queued as an add.
                        if(!string.IsNullOrWhiteSpace(g.ID) && !pendingAdds.Contains(g))
                        {
                            CrudManager.UpdatedModels.Add(g);
                        }
                        else
                        {
                            CrudManager.AddedModels.Add(g);
                        }
                    }
                    else if (pendingAdds.Contains(g))
                    {
                        CrudManager.AddedModels.Add(g);
                    }
                    else if (pendingUpdates.Contains(g))
                    {
                        CrudManager.UpdatedModels.Add(g);
                    }

                    newlist.Add(g);
                }

                // Replacing the collection raises a change notification, so the grid reflects any
                // numbers cleared in the loop.
                GroupInsuranceVisitTypeList = newlist;

                this.Validate();
            }
        }

        public bool GroupNumbersDontVary
        {
            get
            {
                return groupNumbersDontVary;
            }
            set
            {
                this.groupNumbersDontVary = value;

                this.RaisePropertyChanged(() => GroupNumbersDontVary);

                this.Validate();
            }
        }

        public bool IsNewGroupInsurance
        {
            get;
            set;
        }

        public ICommand AddVisitTypeCommand { get; private set; }

        public ICommand EditVisitTypeCommand { get; private set; }

        public ICommand CancelEditVisitTypeCommand { get; private set; }

        public ICommand SaveVisitTypeCommand { get; private set; }

        private void OnAddVisitType()
        {
            // A blank entry becomes the selection, which also turns on CanEditVisitType. It is not
            // added to the list until it is saved.
            SelectedVisitType = new EmployerGroupInsuranceVisitType();

            if(GroupNumbersDontVary)
            {
                SelectedVisitType.GroupNumberVisitSpecific = null;
            }

            // The child editor is created only once, and it receives the VisitTypeList that is
            // current at that moment.
            if (VisitTypeViewModel == null)
            {
                VisitTypeViewModel = new EmployerGroupInsuranceVisitTypeViewModel();

                VisitTypeViewModel.VisitTypeList = VisitTypeList;
            }
            
            // Copies the entry's values into the child editor, then starts change tracking on the
            // child so edits made from here on can be detected.
            Mapper.Map(SelectedVisitType, VisitTypeViewModel);

            this.VisitTypeViewModel.BeginTracking();

            this.DisplayEditVisitType = true;
            // Marks the editor as holding a new entry, which sends OnSaveVisitType down its add
            // branch.
            this.IsAddingNewVisitType = true;
        }

        private void OnEditVisitType()
        {
            if(!CanEditVisitType)
            {
                return;
            }

            if (VisitTypeViewModel == null)
            {
                VisitTypeViewModel = new EmployerGroupInsuranceVisitTypeViewModel();

                VisitTypeViewModel.VisitTypeList = VisitTypeList;
            }

            // In shared-number mode, the selected entry's own number is cleared directly on that
            // entry before it is copied into the editor.
            if (GroupNumbersDontVary)
            {
                SelectedVisitType.GroupNumberVisitSpecific = null;
            }

            Mapper.Map(SelectedVisitType, VisitTypeViewModel);

            this.VisitTypeViewModel.BeginTracking();

            this.DisplayEditVisitType = true;
        }

        private void OnCancelEditVisitType()
        {
            // Cancel only closes the editor and drops the selection. Neither the list nor
            // CrudManager changes.
            SelectedVisitType = null;
            this.IsAddingNewVisitType = false;

            this.DisplayEditVisitType = false;
        }

        private void OnSaveVisitType()
        {
            // If the child editor is invalid, the method returns and the editor stays open with
            // its values.
            if(!VisitTypeViewModel.Valid)
            {
                return;
            }

            // A fresh entry is built rather than the selected one being changed. It replaces the
            // old entry in both the list and CrudManager.
            EmployerGroupInsuranceVisitType newVisitType = new EmployerGroupInsuranceVisitType();

            // VisitTypeId must match an entry in the child's VisitTypeList, because the lines
            // below read VisitType.ID.
            newVisitType.VisitType = VisitTypeViewModel.VisitTypeList.FirstOrDefault(x => x.ID == VisitTypeViewModel.VisitTypeId);

            newVisitType.GroupNumberVisitSpecific = VisitTypeViewModel.VisitTypeGroupNumber;
            // The entry ID joins the insurance ID and the visit type ID. For example, "G1" and
            // "V7" give "G1||V7", so an entry's ID depends only on its visit type within one
            // insurance.
            newVisitType.ID = GroupInsuranceId + "||" + newVisitType.VisitType.ID;


            if (IsAddingNewVisitType)
            {
                // When a new entry repeats a visit type that is already pending as an add, the new
                // entry replaces the pending one rather than creating a second pending add for the
                // same visit type.
                if (CrudManager.AddedModels.Any(x => ((EmployerGroupInsuranceVisitType)x).VisitType.ID == newVisitType.VisitType.ID))
                {
                    var cruditem = CrudManager.AddedModels.First(x => ((EmployerGroupInsuranceVisitType)x).VisitType.ID == newVisitType.VisitType.ID);

                    CrudManager.AddedModels.Remove(cruditem);
                    CrudManager.AddedModels.Add(newVisitType);

                    // Finds the list position by the composite ID, so the replacement keeps its
                    // place in the grid.
                    int idx = GroupInsuranceVisitTypeList.IndexOf(GroupInsuranceVisitTypeList.FirstOrDefault(x => x.ID == newVisitType.ID));

                    GroupInsuranceVisitTypeList.RemoveAt(idx);


                    GroupInsuranceVisitTypeList.Insert(idx, newVisitType);

                    // Copies the list into a new collection and assigns it, which raises a change
                    // notification for the whole list.
                    var newgroup = new ObservableCollection<EmployerGroupInsuranceVisitType>(GroupInsuranceVisitTypeList);

                    GroupInsuranceVisitTypeList = newgroup;
                }
                else
                {
                    CrudManager.AddedModels.Add(newVisitType);

                    GroupInsuranceVisitTypeList.Add(newVisitType);
                }
            }
            else
            {
                // An entry that is still only a pending add is replaced as a pending add, so it is
                // later sent as an add and not as a change.
                if(CrudManager.AddedModels.Any(x => x.ID == newVisitType.ID))
                {
                    var cruditem = CrudManager.AddedModels.First(x => ((EmployerGroupInsuranceVisitType)x).VisitType.ID == newVisitType.VisitType.ID);

                    CrudManager.AddedModels.Remove(cruditem);
                    CrudManager.AddedModels.Add(newVisitType);

                    int idx = GroupInsuranceVisitTypeList.IndexOf(GroupInsuranceVisitTypeList.FirstOrDefault(x => x.ID == newVisitType.ID));

                    GroupInsuranceVisitTypeList.RemoveAt(idx);

                    GroupInsuranceVisitTypeList.Insert(idx, newVisitType);

                    var newgroup = new ObservableCollection<EmployerGroupInsuranceVisitType>(GroupInsuranceVisitTypeList);

                    GroupInsuranceVisitTypeList = newgroup;
                }
                else
                {

                    // For any other edited entry, CrudManager decides whether it is recorded as an
                    // add or an update. The list slot comes from SelectedVisitType, which must
                    // still be in the list.
                    CrudManager.AddOrUpdateModel(newVisitType);

                    int idx = GroupInsuranceVisitTypeList.IndexOf(SelectedVisitType);

                    GroupInsuranceVisitTypeList.RemoveAt(idx);

                    GroupInsuranceVisitTypeList.Insert(idx, newVisitType);

                    var newgroup = new ObservableCollection<EmployerGroupInsuranceVisitType>(GroupInsuranceVisitTypeList);

                    GroupInsuranceVisitTypeList = newgroup;
                }
            }

            // Revalidates, then resets the editor state in the same way as cancel, and asks for
            // focus to return to the default field.
            Validate();

            SelectedVisitType = null;
            this.IsAddingNewVisitType = false;

            this.DisplayEditVisitType = false;

            this.SetDefaultFocus = true;
        }

        public override string ToString()
        {
            // Used as the title of the error dialogs shown by this popup.
            return "Group Insurance";
        }


        public override void Initialize(params object[] args)
        {
            base.Initialize(args);

            // Stays busy until the visit-type query completes.
            IsBusy = true;

            if (args != null && args.Length > 0)
            {
                // An optional first argument sets the group name.
                this.GroupName = args[0].ToString();
            }

            // Loads all visit types. Each buffered batch replaces VisitTypeList, and the
            // completion callback finishes setting up the popup.
            DataQueryService.GetDataItems<VisitType>("VisitTypes", new string[] { "Search", "~all" })
                .Buffered(500)
                .Subscribe(
                    x =>
                    {
                        VisitTypeList = (List<VisitType>)x;
                    },
                    () =>
                    {
                        // Starts in per-visit-type mode, which clears GroupNumber and turns
                        // GroupNumbersDontVary off through the setter.
                        GroupNumbersVaryByVisitType = true;

                        IsBusy = false;

                        // Dirty tracking is started only after the visit types and the default
                        // mode are in place.
                        BeginDirtyTracking();

                        this.SetDefaultFocus = true;
                    }
                    );

        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!this.IsDirty)
            {
                // nothing is dirty, just cancel
                PopupUseCaseService.CloseChildUseCase(this);
                return;
            }

            // An invalid popup stays open without sending anything.
            if (!Validate())
            {
                return;
            }

            List<IMessage> messageList = new List<IMessage>();

            if(GroupNumbersVaryByVisitType)
            {
                // loop through GroupInsuranceVisitType list
                // and check that all of the group numbers are specified

                foreach(var i in GroupInsuranceVisitTypeList)
                {
                    // Stops at the first entry with a blank number of its own. The error is shown
                    // on the UI dispatcher, and no message is sent.
                    if(string.IsNullOrWhiteSpace(i.GroupNumberVisitSpecific))
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(
                            () =>
                            {

                                WorkspaceService.ShowError(ToString(),
                                   "For all Group Insurance Visit Type entries, if the Group Numbers Vary depending on visit type, a Group Number(Visit Specific) must be specified.");

                                // Complete the commands since are done
                                DefaultCommadCanExecuteObserver.OnCompleted();
                                DefaultCommandCompletedObserver.OnCompleted();
                            });

                        return;
                    }
                }
            }


            // A blank GroupInsuranceId means a new insurance. Only an add message with the name
            // and number is built then, and pending visit-type entries are not included.
            if (string.IsNullOrWhiteSpace(GroupInsuranceId))
            {
                AddEmployerGroupInsurance message = new AddEmployerGroupInsurance();

                message.GroupName = GroupName;
                message.GroupNumber = GroupNumber;

                messageList.Add(message);
            }
            else
            {
                ChangeEmployerGroupInsurance message = new ChangeEmployerGroupInsurance();

                message.GroupInsuranceId = GroupInsuranceId;

                message.GroupName = GroupName;
                message.GroupNumber = GroupNumber;

                messageList.Add(message);

                // Each pending add becomes an add message carrying its visit type ID and its own
                // group number.
                foreach (var i in CrudManager.AddedModels)
                {
                    AddEmployerGroupInsuranceVisitType msgvt = new AddEmployerGroupInsuranceVisitType();

                    msgvt.GroupInsuranceId = GroupInsuranceId;
                    msgvt.VisitTypeId = ((EmployerGroupInsuranceVisitType)i).VisitType.ID;
                    msgvt.VisitTypeGroupNumber = ((EmployerGroupInsuranceVisitType)i).GroupNumberVisitSpecific;

                    messageList.Add(msgvt);
                }


                // Each pending update becomes a change message keyed by the entry's composite ID.
                foreach (var i in CrudManager.UpdatedModels)
                {
                    ChangeEmployerGroupInsuranceVisitType msgvt = new ChangeEmployerGroupInsuranceVisitType();

                    msgvt.GroupInsuranceId = GroupInsuranceId;
                    msgvt.GroupInsuranceVisitTypeId = ((EmployerGroupInsuranceVisitType)i).ID;
                    msgvt.VisitTypeGroupNumber = ((EmployerGroupInsuranceVisitType)i).GroupNumberVisitSpecific;

                    messageList.Add(msgvt);
                }
            }

            if (messageList.Count == 0)
            {
                return;
            }

            // Execute the messages passing in the list
            MessageService.Execute(messageList.ToArray()).Subscribe(x =>
            {
                // handle the response
                MessageResponse response = x.FirstOrDefault();

                // Only the first response is checked. On success, listeners are told a maintenance
                // item changed and the popup closes.
                if (response.ResponseType == ResponseType.Success)
                {
                    EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                    PopupUseCaseService.CloseChildUseCase(this);
                }
                else
                {
                    // The response code is used as the key to look up the error text in the
                    // module's error strings.
                    string responseCode = response.ResponseCode;

                    WorkspaceService.ShowError(ToString(), PatientInsuranceErrorStrings.ResourceManager.GetString(responseCode));
                }

                // Complete the commands since are done
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        protected override void ExecuteCancelCommand()
        {
            if (this.IsDirty)
            {
                // Asks for confirmation before throwing away changes, and closes the popup only if
                // the user confirms.
                ConfirmationRequest.Raise(
                    ConfirmationItem,
                    conf =>
                    {
                        if (conf.Confirmed)
                        {
                            PopupUseCaseService.CloseChildUseCase(this);
                        }
                    });

                return;
            }

            // Nothing changed, just close
            PopupUseCaseService.CloseChildUseCase(this);
        }
    }
}
