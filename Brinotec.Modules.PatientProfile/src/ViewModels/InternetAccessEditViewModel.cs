/*
 * Backs the screen for editing a patient's internet access answers, reminder preference and email
 * address. Initialize loads two reference lists and the patient's demographics together, and fills
 * the fields through the Demographics setter. Dirty tracking starts only when that combined load
 * completes. Most setters raise change notification and rerun validation. ExecuteDefaultCommand
 * validates, builds a ChangeInternetAccessQuestion message from the fields and the selected access
 * methods, and sends it. On success it publishes a profile-changed event and resets the patient
 * workspace; otherwise it shows an error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using FluentValidation;
using AutoMapper;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
  /// <summary>
  /// NonShared makes MEF create a fresh instance for each import, so each edit screen keeps its own
  /// selections and loaded data.
  /// </summary>
  [Export]
  [PartCreationPolicy (CreationPolicy.NonShared)]
  public sealed class InternetAccessEditViewModel : PatientWorkspaceEditViewModel
  {
    List<string> internetAccessQuestionInternetAccessMethod;
    ObservableCollection<ReferenceData> accessTheWebFromList;
    ObservableCollection<ReferenceData> selectedAccessTheWebFromList;
    List<ReferenceData> yesNoList;
    List<ReferenceData> preferredReminderMethodList;
    string emailAddress;
 
    bool? internetAccessQuestionCanYouAccessTheInternet;
    DateTime? internetAccessQuestionInternetAccessQuestionDate;
    string _PreferredReminderMethodId;
    bool? _SendGenericInformation;
    public InternetAccessEditViewModel()
    {
      // Created up front because the Demographics setter adds to this instance and attaches its
      // change handler to it.
      SelectedAccessTheWebFromList = new ObservableCollection<ReferenceData>();
      Validator = new InternetAccessEditViewModelValidator ();
      // Fixed two-item list in which Id, Code and Name all hold the same text.
      YesNoList = new List<ReferenceData>() {
        new ReferenceData() { Id = "YES", Code = "YES", Name = "YES" },
        new ReferenceData() { Id = "NO", Code = "NO", Name = "NO" },
      };
    }

    public List<string> InternetAccessQuestionInternetAccessMethod
    {
      get { return internetAccessQuestionInternetAccessMethod; }
      set
      {
        internetAccessQuestionInternetAccessMethod = value;
        RaisePropertyChanged(() => InternetAccessQuestionInternetAccessMethod);
        Validate();
      }
    }
    public ObservableCollection<ReferenceData> AccessTheWebFromList
    {
      get { return accessTheWebFromList; }
      set { accessTheWebFromList = value; RaisePropertyChanged(() => AccessTheWebFromList); }
    }
    public ObservableCollection<ReferenceData> SelectedAccessTheWebFromList
    {
      get { return selectedAccessTheWebFromList; }
      set { selectedAccessTheWebFromList = value; RaisePropertyChanged(() => SelectedAccessTheWebFromList); }
    }
    public List<ReferenceData> YesNoList
    {
      get { return yesNoList; }
      set { yesNoList = value; RaisePropertyChanged(() => YesNoList); }
    }
    public List<ReferenceData> PreferredReminderMethodList
    {
      get { return preferredReminderMethodList; }
      set { preferredReminderMethodList = value; RaisePropertyChanged(() => PreferredReminderMethodList); }
    }
    public string EmailAddress
    {
      get { return emailAddress; }
      set { emailAddress = value; RaisePropertyChanged(() => EmailAddress); Validate(); }
    }
    public bool? InternetAccessQuestionCanYouAccessTheInternet
    {
      get { return internetAccessQuestionCanYouAccessTheInternet; }
      set
      {
        internetAccessQuestionCanYouAccessTheInternet = value; RaisePropertyChanged(() => InternetAccessQuestionCanYouAccessTheInternet);
        Validate();
      }
    }
    public DateTime? InternetAccessQuestionInternetAccessQuestionDate
    {
      get { return internetAccessQuestionInternetAccessQuestionDate; }
      set
      {
        internetAccessQuestionInternetAccessQuestionDate = value; RaisePropertyChanged(() => InternetAccessQuestionInternetAccessQuestionDate);
        Validate();
      }
    }
    /// <summary>
    /// Write-only. AccessTheWebFromList must already be set, because stored methods are looked up
    /// in it. Initialize assigns it first for this reason.
    /// </summary>
    public PatientDemographics Demographics
    {
      set
      {
        if (value == null) return;
        if (value.InternetAccessQuestion != null && value.InternetAccessQuestion.InternetAccessMethod != null && value.InternetAccessQuestion.InternetAccessMethod.Count > 0)
        {
          // Matches each stored method against the reference items by Code. For stored ["A","X"]
          // where only "A" exists, this yields [itemA, null], and the null is skipped below.
          var selectedItems = from method in value.InternetAccessQuestion.InternetAccessMethod
                              select AccessTheWebFromList.Where(x => x.Code == method).FirstOrDefault();
          foreach (var selectItem in selectedItems)
          {
            if (selectItem != null)
              SelectedAccessTheWebFromList.Add(selectItem);
          }
        }
        // Attached after the initial adds, so loading the stored selection does not raise
        // notification or validation for each item.
        SelectedAccessTheWebFromList.CollectionChanged += (s, e) =>
        {
          RaisePropertyChanged(() => SelectedAccessTheWebFromList);
          Validate();
        };
        // The email is only touched when an address exists, and a null email becomes an empty
        // string.
        if (value.Address != null)
          EmailAddress = value.Address.EmailAddress ?? string.Empty;
        Mapper.Map<InternetAccessQuestion, InternetAccessEditViewModel>(value.InternetAccessQuestion, this);
      }
    }
    public string PreferredReminderMethodId
    {
      get { return _PreferredReminderMethodId; }
      set { _PreferredReminderMethodId = value; RaisePropertyChanged(() => PreferredReminderMethodId); Validate(); }
    }
    public bool? SendGenericInformation
    {
      get { return _SendGenericInformation; }
      set { _SendGenericInformation = value; RaisePropertyChanged(() => SendGenericInformation); Validate(); }
    }
    public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
    {
      base.Initialize(navigationContext);

      IsBusy = true;

      var demographicsListQueryObservable = DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId, false);
      // CombineLatest emits once every source has produced a value, and again whenever any source
      // emits. The list follows the argument order: [0] is access-from, [1] is demographics and
      // [2] is reminder methods.
      Observable.CombineLatest<object>(Ref.AccessTheWebFrom, demographicsListQueryObservable, Ref.PreferredReminderMethod)
        .Subscribe(xList =>
        {
          // Must come before the Demographics assignment, whose setter searches this list.
          AccessTheWebFromList = new ObservableCollection<ReferenceData>(xList[0] as List<ReferenceData>);
          Demographics = xList[1] as PatientDemographics;
          PreferredReminderMethodList = (List<ReferenceData>)xList[2];
          var demographist = xList[1] as PatientDemographics;
          // The reminder method is reduced to its Id, or null when the patient has none.
          PreferredReminderMethodId = (demographist.PreferredReminderMethod != null) ? demographist.PreferredReminderMethod.Id : null;
          SendGenericInformation = demographist.SendGenericInformation;

        }, () =>
          // ONLY after the data successfully returns, begin tracking changes for the isDirty validation.
          {
            // Because every field above was set before this call, values loaded from the server
            // are not counted as user edits.
            BeginDirtyTracking();
            IsBusy = false;
            SetDefaultFocus = true;
          });
    }

    protected override void ExecuteDefaultCommand(object obj)
    {
        // When validation fails, nothing is sent and DefaultCommandCompletedObserver is not
        // completed.
        if (!Validate()) return;

        ChangeInternetAccessQuestion msg = new ChangeInternetAccessQuestion();

        Mapper.Map<InternetAccessEditViewModel, ChangeInternetAccessQuestion>(this, msg);
        // Assigned after the mapping, so these values replace whatever the map wrote for them.
        msg.PreferredReminderMethodId = PreferredReminderMethodId;
        msg.SendGenericInformation = SendGenericInformation;
          
        // The list is always sent non-null and stays empty when nothing is selected. It carries
        // each selected item's Id, whereas loading matched stored values by Code.
        msg.InternetAccessQuestionInternetAccessMethod = new List<string>();

        if (SelectedAccessTheWebFromList != null && SelectedAccessTheWebFromList.Count > 0)
        {
          foreach (var selectedItem in SelectedAccessTheWebFromList)
          {
            msg.InternetAccessQuestionInternetAccessMethod.Add(selectedItem.Id);
          }
        }
      

        MessageService.Execute(msg).Subscribe(
            (res) =>
            {
                // Only the first response is examined. Any response type other than
                // SuccessWithChanges goes to the error branch, whose message is looked up in the
                // resources by ResponseCode.
                if (res[0].ResponseType == ResponseType.SuccessWithChanges)
                {
                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.InternetAccess)); // Tell everyone what we did
                    KeepAlive = false;
                    // After the reset, the next use of this patient's data is re-queried, so other
                    // screens see the saved answers.
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId); // Reset the patient workspace forcing a requery of patient data on the next usage of this data
                }
                else
                { // show error message(s) in a dialog
                    this.RaiseErrorNotification(this.ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                }

                // Signalled on both branches, so the command is reported finished whether the save
                // succeeded or failed.
                DefaultCommandCompletedObserver.OnCompleted();
            });
    }
  }
}
