/*
 * Drives a screen that creates a new ward or edits an existing one, splitting the form into
 * general, room-bed and ADT parameter child view models. Initialize runs on navigation and reads
 * WardId to pick the mode. It combines the reference-data streams (and, for an existing ward, the
 * stored ward), fills the children, and starts dirty tracking only after every stream has
 * completed. Saving turns the children's state into a batch of command messages sent through
 * MessageService; a valid first response publishes a change event and navigates back. Cancel and
 * inactivation are the other exits, guarded by a confirmation or an admissions check.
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
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Views;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Controls;



namespace Brinotec.Modules.Adt.ViewModels
{
  /// <summary>
  /// The NonShared policy makes MEF build a fresh instance for each import, so two open edit
  /// screens keep separate state.
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public class WardConfigurationEditViewModel :  ConfigurationItemEditViewModel
  {
    #region declarations
    AdtStateViewModel state;
    GeneralWardConfigurationViewModel generalConfiguration;
    RoombedWardConfigurationViewModel roombedConfiguration;
    AdtParameterConfigurationViewModel adtParameterConfiguration;
    public ICommand InactivateWardCommand { get; private set; }

    /// <summary>
    /// A null, empty or whitespace wardId means the screen is creating a ward; Initialize and
    /// ExecuteDefaultCommand both branch on it.
    /// </summary>
    private string wardId;
    private string wardName;
    private bool canEditWard;
    private bool isNewWard;

    #endregion


    #region ctors
    public WardConfigurationEditViewModel()
      : base()
    {
      GeneralConfiguration = new GeneralWardConfigurationViewModel();
      RoombedConfiguration = new RoombedWardConfigurationViewModel();
      AdtParameterConfiguration = new AdtParameterConfigurationViewModel();
      DefaultDivisionParameters = new GarralinAdtParameters();
      InactivateWardCommand = new DelegateCommand(this.OnInactivateWard);
      // This must come after the children are created, because the CanEditWard setter writes
      // through to GeneralConfiguration and would fail on a null child.
      CanEditWard = true;
    }

    #endregion


    #region properties
    [Import]
    public AdtStateViewModel State
    {
      get { return this.state; }
      set
      {
        // The imported state is initialized before it is stored, so State is never exposed
        // uninitialized; a null import would throw here.
        value.Initialize();
        this.state = value;
      }
    }

    public GeneralWardConfigurationViewModel GeneralConfiguration
    {
      get { return generalConfiguration; }
      set
      {
        generalConfiguration = value;
        RaisePropertyChanged(() => GeneralConfiguration);
      }
    }

    public RoombedWardConfigurationViewModel RoombedConfiguration
    {
      get { return roombedConfiguration; }
      set
      {
        roombedConfiguration = value;
        RaisePropertyChanged(() => RoombedConfiguration);
      }
    }

    public AdtParameterConfigurationViewModel AdtParameterConfiguration
    {
      get { return adtParameterConfiguration; }
      set
      {
        adtParameterConfiguration = value;
        RaisePropertyChanged(() => AdtParameterConfiguration);
      }
    }

    public string WardId
    {
      get { return wardId; }
      set
      {
        wardId = value;
        RaisePropertyChanged(() => WardId);
      }
    }

    public string WardName
    {
      get { return wardName; }
      set
      {
        wardName = value;
        RaisePropertyChanged(() => WardName);
      }
    }

    public bool CanEditWard
    {
      get { return canEditWard; }
      set
      {
        canEditWard = value;
        // The flag is mirrored into the general section so its controls lock and unlock together
        // with this screen during a save.
        GeneralConfiguration.CanEditWard = value;
        RaisePropertyChanged(() => CanEditWard);
      }
    }

    public bool IsNewWard
    {
      get { return isNewWard; }
      set
      {
        isNewWard = value;
        RaisePropertyChanged(() => IsNewWard);
      }
    }

    public GarralinAdtParameters DefaultDivisionParameters { get; private set; }

    #endregion


    #region overrides
    public override string ToString()
    {
      return "Ward Configuration";
    }

    public override void Initialize(NavigationContext navigationContext)
    {
      // IsBusy stays set until the completion callback of the combined load below clears it.
      IsBusy = true;
      base.Initialize(navigationContext);
      WardId = navigationContext.Parameters["WardId"];
      var WardsDivisionId = navigationContext.Parameters["WardsDivisionId"];
      // The children receive the id before their own Initialize runs in the completion callback.
      GeneralConfiguration.WardId = WardId;
      RoombedConfiguration.WardId = WardId;

      if (string.IsNullOrWhiteSpace(WardId))
      {
        // A new ward has no stored ward to load, so this branch combines only the reference data.
        IsNewWard = true;
        var buf = DataQueryService.GetDataItems<AdtMedicalCenterDivision>("AdtMedicalCenterDivisions", "Search", "~all").Buffered();
        var bufForm = DataQueryService.GetDataItems<AdtForms>("AdtForms", "Search", "~all").Buffered();
        // CombineLatest hands the subscriber one list with the latest value of each source in
        // argument order, so the xlist indices follow the order of the arguments; the completion
        // callback runs only once every source has completed.
        Observable.CombineLatest<object>(
          buf,
          Ref.WardLocationNursingService,
          Ref.AuthorizationDateBedType,
					Ref.SeriouslyIll,
          bufForm,
          Ref.FinalASheetDefault
         ).Subscribe(xlist =>
         {
           // The as casts leave a list null instead of throwing if a source delivers a different
           // type.
           GeneralConfiguration.DivisionList = xlist[0] as List<AdtMedicalCenterDivision>;
           GeneralConfiguration.NursingServiceList = xlist[1] as List<ReferenceData>;
           GeneralConfiguration.AuthorizationDateViewModel.AuthorizationBedTypeList = xlist[2] as List<ReferenceData>;
						GeneralConfiguration.SeriouslyIllList = xlist[3] as List<ReferenceData>;
            GeneralConfiguration.Parent = this;


           RoombedConfiguration.DataQueryService = DataQueryService;
           RoombedConfiguration.Parent = this;
         }, () =>
         {
           IsBusy = false;
           GeneralConfiguration.Initialize(navigationContext);
           RoombedConfiguration.Initialize(navigationContext);
           // Dirty tracking starts only after the loaded data and the children's initialization
           // are in place, so values set while loading form the baseline.
           BeginDirtyTracking();
           SetSecondaryFocus = false;
           SetDefaultFocus = true;
         }
            );
      }
      else
      {
        IsNewWard = false;
        var Ward = DataQueryService.GetDataItem<WardLocationConfiguration>("WardBeds", WardId, true);
        var buf = DataQueryService.GetDataItems<AdtMedicalCenterDivision>("AdtMedicalCenterDivisions", "Search", "~all").Buffered();
        var Parameter = DataQueryService.GetDataItem<GarralinAdtParameters>("GarralinAdtParameters", WardsDivisionId, true);
        var bufForm = DataQueryService.GetDataItems<AdtForms>("AdtForms", "Search", "~all").Buffered();
        // The stored ward is the eighth source, which is why it is read as xlist[7] below.
        Observable.CombineLatest<object>(
          buf,
          Ref.WardLocationNursingService,
          Ref.AuthorizationDateBedType,
					Ref.SeriouslyIll,
          Parameter,
          bufForm,
          Ref.FinalASheetDefault,
          Ward
         ).Subscribe(xlist =>
         {
           GeneralConfiguration.DivisionList = xlist[0] as List<AdtMedicalCenterDivision>;
           GeneralConfiguration.NursingServiceList = xlist[1] as List<ReferenceData>;
           GeneralConfiguration.AuthorizationDateViewModel.AuthorizationBedTypeList = xlist[2] as List<ReferenceData>;
					 GeneralConfiguration.SeriouslyIllList = xlist[3] as List<ReferenceData>;
           GeneralConfiguration.Parent = this;

           RoombedConfiguration.Parent = this;

           // The beds are copied into a new ObservableCollection so the room-bed section can add
           // and remove entries in the view.
           RoombedConfiguration.RoomBedsList = new ObservableCollection<RoomBed>(((WardLocationConfiguration)xlist[7]).Beds);
           RoombedConfiguration.DataQueryService = DataQueryService;

           WardLocationConfiguration wardLocation = (WardLocationConfiguration)xlist[7];
           WardName = wardLocation.Name;
           // AutoMapper copies the stored ward's matching members into the existing
           // GeneralConfiguration instance rather than replacing it.
           Mapper.Map(wardLocation, GeneralConfiguration);
           if (GeneralConfiguration.DivisionList != null)
           {
             // Division ids are compared as strings: a division with ID 12 becomes "12" and
             // matches a ward whose Division.ID is "12"; with no match SelectedDivision becomes
             // null.
             GeneralConfiguration.SelectedDivision = GeneralConfiguration.DivisionList.FirstOrDefault(x => x.ID.ToString() == wardLocation.Division.ID);
           }
         }, () =>
         {
           IsBusy = false;
           GeneralConfiguration.Initialize(navigationContext);
           RoombedConfiguration.Initialize(navigationContext);
           BeginDirtyTracking();
           SetSecondaryFocus = false;
           SetDefaultFocus = true;
         }
            );
        
      }

    }

    protected override void ExecuteDefaultCommand(object obj)
    {
			List<IMessage> messageList = new List<IMessage>();
			// With no change in this view model or either section, the screen closes without
			// sending anything.
			if (!IsDirty && !GeneralConfiguration.Dirty && !RoombedConfiguration.Dirty)
			{
				KeepAlive = false;
				GoBack();
				return;
			}

			// An invalid section stops the save silently; editing stays enabled and no message is
			// built.
			if (!GeneralConfiguration.Valid || !RoombedConfiguration.Valid) return;

		  // Editing is locked on the UI thread through the dispatcher while the save is in flight;
		  // a failed response unlocks it again.
		  Deployment.Current.Dispatcher.BeginInvoke(() => CanEditWard = false);
		  if (!string.IsNullOrWhiteSpace(WardId))
			{
				ChangeWard messagesWard = new Messages.ChangeWard();
				Mapper.Map(GeneralConfiguration, messagesWard);
				// For an existing ward, each new authorization date becomes its own add message.
				// These messages are queued ahead of the ChangeWard message.
				var newAuthorizationDates = GeneralConfiguration.GetNewAuthorizationDates();
				if (newAuthorizationDates != null && newAuthorizationDates.Count > 0)
				{
					foreach (var item in newAuthorizationDates)
					{
						// Items that are not AuthorizationDate are skipped, and a missing BedType
						// is sent as a null BedTypeId.
						if (item is AuthorizationDate)
						{
							AuthorizationDate newAuth = item as AuthorizationDate;
							AddAuthorizationDateToWard addAuthorizationDateToWard = new AddAuthorizationDateToWard()
							{
								BedTypeId = newAuth.BedType != null ? newAuth.BedType.Id : null,
								DateOfAuthorization = newAuth.DateOfAuthorization,
								NumberOfBeds = newAuth.NumberOfBeds,
								WardLocationId = WardId
							};

							messageList.Add(addAuthorizationDateToWard);
						}
					}
				}


				var updatedAuthorizationDates = GeneralConfiguration.GetUpdatedAuthorizationDates();
				if (updatedAuthorizationDates != null && updatedAuthorizationDates.Count > 0)
				{
					foreach (var item in updatedAuthorizationDates)
					{
						if (item is AuthorizationDate)
						{
							AuthorizationDate updatedAuth = item as AuthorizationDate;
							ChangeAuthorizationDateOnWard changeAuthorizationDateOnWard = new ChangeAuthorizationDateOnWard()
							{
								AuthorizationDateId = updatedAuth.ID,
								BedTypeId = updatedAuth.BedType != null ? updatedAuth.BedType.Id : null,
								DateOfAuthorization = updatedAuth.DateOfAuthorization,
								NumberOfBeds = updatedAuth.NumberOfBeds,
								WardLocationId = WardId
							};

							messageList.Add(changeAuthorizationDateOnWard);
						}
					}
				}

				// Added and removed beds travel by id inside the ChangeWard message itself rather
				// than as separate messages.
				if (RoombedConfiguration.GetNewRoomBeds().Count > 0)
				{
					foreach (var roomBed in RoombedConfiguration.GetNewRoomBeds())
					{
						messagesWard.AddedRoomBedList.Add(roomBed.ID);
					}
				}
				if (RoombedConfiguration.GetRemovedRoomBeds().Count > 0)
				{
					foreach (var roomBed in RoombedConfiguration.GetRemovedRoomBeds())
					{
						messagesWard.RemovedRoomBedList.Add(roomBed.ID);
					}
				}

				// The ward message is appended after all authorization-date messages, so it is
				// last in the batch.
				messageList.Add(messagesWard);

			}
			else
			{
				// A new ward is sent as a single CreateWard message carrying only the added bed
				// ids.
				CreateWard messagesWard = new Messages.CreateWard();
				Mapper.Map(GeneralConfiguration, messagesWard);
				if (RoombedConfiguration.GetNewRoomBeds().Count > 0)
				{
					foreach (var roomBed in RoombedConfiguration.GetNewRoomBeds())
					{
						messagesWard.RoomBedList.Add(roomBed.ID);
					}
				}
				messageList.Add(messagesWard);
			}
				MessageService
				.Execute(messageList.ToArray())
				.Subscribe(res =>
						  {
							  // Only the first response's type decides between success and failure
							  // for the whole batch.
							  if (res[0].ResponseType == ResponseType.Valid)
							  {
								  // For a newly created ward, WardId is still blank when this
								  // event is published.
								  EventAggregator.Publish(new WardConfigurationChangedEvent(WardId));
								  KeepAlive = false;
								  GoBack();
							  }
							  else
							  {
								  Deployment.Current.Dispatcher.BeginInvoke(() => CanEditWard = true);
								  string code = res[0].ResponseCode;
								  // ToString supplies the notification title; the response code is
								  // looked up in the ADT error resources, and
								  // ResourceManager.GetString returns null for an unknown code.
								  RaiseErrorNotification(ToString(), AdtErrorStrings.ResourceManager.GetString(code));
							  }
						  });

    }

    protected override void ExecuteCancelCommand()
    {
      // Only the two sections' Dirty flags are checked here. A declined confirmation leaves the
      // screen open.
      if (GeneralConfiguration.Dirty || RoombedConfiguration.Dirty)
      {
        this.ConfirmationRequest.Raise(ConfirmationItem, conf =>
        {
          if (!conf.Confirmed) return;
          KeepAlive = false;
          GoBack();
        });
      }
      else
      {
        KeepAlive = false;
        GoBack();
      }
    }

		private void OnInactivateWard()
		{
			// The ward id is converted to a number so it can be compared with admission ward
			// location ids.
			var ward = Convert.ToInt64(WardId);
			List<CurrentInpatientAdmission> list = null;
			IsBusy = true;
				 // The query keeps only admissions whose current ward location is this ward. The
				 // error handler just clears IsBusy, so a failed query changes nothing.
				 DataQueryService.GetDataItems<CurrentInpatientAdmission>("CurrentInpatientAdmission")
				.Where(x => x.CurrentWardLocation != null && x.CurrentWardLocation.ID == ward)
			  .Buffered()
			  .Subscribe(x => list = x.ToList(), e => { IsBusy = false; }, () =>
			  {
				  IsBusy = false;
				  // Any delivered result list blocks inactivation; the ward is flagged inactive
				  // only when list was never assigned.
				  if (list != null)
				  {
					  RaiseErrorNotification("Ward Cannot be Inactivated", "A ward cannot be inactivated while it has active admissions");
				  }
				  else
				  {
					  // Only the local flags are set here; nothing is sent until the ward is
					  // saved.
					  GeneralConfiguration.Inactive = true;
					  GeneralConfiguration.CanInactivateWard = false;
				  }

			  });
		}
	} 

	#endregion


}
