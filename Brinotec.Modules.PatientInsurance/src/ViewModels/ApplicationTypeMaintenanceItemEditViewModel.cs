using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Resources;
using System.Reactive.Linq;
using Brinotec.Modules.PatientInsurance.Validators;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export]
  public class ApplicationTypeMaintenanceItemEditViewModel : TableMaintenanceItemEditViewModel
  {
    /// <summary>
    /// Null or empty means a new item is being added; any other value is the id of an existing one.
    /// </summary>
    private string patientApplicationTypeId;
    private string applicationType;

    /// <summary>
    /// Initializes a new instance of the ApplicationTypeMaintenanceItemEditViewModel class.
    /// </summary>
    public ApplicationTypeMaintenanceItemEditViewModel()
    {
      this.Validator = new ApplicationTypeMaintenanceItemEditViewModelValidator();
    }
    /// <summary>
    /// Gets or sets the patientApplicationTypeId.
    /// </summary>
    public string PatientApplicationTypeId
    {
      get { return this.patientApplicationTypeId; }
      set
      {
        this.patientApplicationTypeId = value;
        RaisePropertyChanged(() => this.PatientApplicationTypeId);
      }
    }
    /// <summary>
    /// Gets or sets the applicationType.
    /// </summary>
    public string ApplicationType
    {
      get
      {
        return this.applicationType;
      }

      set
      {
        this.applicationType = value;
        RaisePropertyChanged(() => this.ApplicationType);
        Validate();
      }
    }

    public override string ToString()
    {
      return "Patient Application Type";
    }

    public override void Initialize(NavigationContext navigationContext)
    {
      base.Initialize(navigationContext);
      // Busy stays on until the lookup finishes, or is cleared at once in the add case.
      this.IsBusy = true;

      // Taken from the navigation parameters; when absent the screen opens as an add.
      this.PatientApplicationTypeId = navigationContext.Parameters["PatientApplicationTypeId"];

      // get all patient application types and display the selected patient application type
      if (!string.IsNullOrEmpty(this.PatientApplicationTypeId))
      {
        // All patient application types are fetched and filtered here, so an id that no longer
        // exists leaves ApplicationType empty without an error.
        this.DataQueryService.GetReferenceData("PatientApplicationType", "~all").Subscribe(
        (x) =>
        {
          var patientApplicationType = x.ToList().FirstOrDefault(refData => refData.Id == this.PatientApplicationTypeId);

          if (patientApplicationType != null)
          {
            // Assigning here runs Validate before dirty tracking starts, so loading the name does
            // not mark the form dirty.
            this.ApplicationType = patientApplicationType.Name;
          }
        },
        () =>
        {
          IsBusy = false;
          // Tracking starts only after the load completes, so later user edits are what mark the
          // form dirty.
          BeginDirtyTracking();

          // setting default focus to default control
          // only set the default since we are not packed - the two focus properties that you use are to specify the default and the secondary
          this.SetDefaultFocus = true;
          this.SetSecondaryFocus = false;
        });
      }
      else
      {
        // The add path must repeat the busy, tracking and focus setup because no lookup completion
        // will run it.
        IsBusy = false;
        BeginDirtyTracking();

        // setting default focus to default control
        // only set the default since we are not packed - the two focus properties that you use are to specify the default and the secondary
        this.SetDefaultFocus = true;
        this.SetSecondaryFocus = false;
      } 
    }

    protected override void ExecuteDefaultCommand(object obj)
    {
      // if nothing is dirty then we don't need to perform an update since nothing has changed, so close the tab
      if (!this.IsDirty)
      {
        // Clearing KeepAlive before going back lets the region drop this view instead of caching
        // it.
        this.KeepAlive = false;
        this.GoBack();
        return;
      }

      // When invalid, nothing is sent and DefaultCommandCompletedObserver is not signalled.
      if (!this.Validate())
      {
        return;
      }

      var messages = new List<IMessage>();

      // Patient Application Type Id being set to null indicates Add
      if (string.IsNullOrEmpty(this.PatientApplicationTypeId))
      {
        messages.Add(new AddPatientApplicationType()
        {
          ApplicationType = this.ApplicationType
        });
      }
      else
      {
        messages.Add(new ChangePatientApplicationType()
        {
          PatientApplicationTypeId = this.PatientApplicationTypeId,
          ApplicationType = this.ApplicationType
        });
      }

      // Exactly one message is always added above, so this branch cannot be taken as written.
      if (messages.Count == 0)
      {
        return;
      }

      this.MessageService.Execute((messages.ToArray())).Subscribe(
          resp =>
            {
              // The single message has the single response at index 0.
              if (resp[0].ResponseType == ResponseType.Success)
              {
                // Lists listening for table-maintenance changes refresh before this view navigates
                // away.
                EventAggregator.Publish<TableMaintenanceItemChangedEvent>(new TableMaintenanceItemChangedEvent());
                this.KeepAlive = false;
                GoBack();
              }
              else
              {
                this.RaiseErrorNotification(this.ToString(), PatientInsuranceErrorStrings.ResourceManager.GetString(resp[0].ResponseCode), null);
              }

              // Completion is signalled on both outcomes so the default command can be retried
              // after an error.
              DefaultCommandCompletedObserver.OnCompleted();
            });
    }
  }
}
