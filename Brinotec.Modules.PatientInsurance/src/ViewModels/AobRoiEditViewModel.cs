/*
 * Edits a patient's assignment of benefits (AOB) and release of information (ROI) dates.
 * Initialize loads the patient's existing records into two observable lists, and each date setter
 * revalidates through AobRoiEditViewModelValidator. The default command sends one AddAobRoi
 * message with both dates. A successful response publishes a PatientAlternateResourcesChangedEvent
 * and resets the patient workspace, while a failure shows a localized error and leaves the editor
 * open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Resources;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export]
  public sealed class AobRoiEditViewModel : PatientWorkspaceEditViewModel
  {
    private ObservableCollection<AssignmentOfBenefits> assignmentOfBenefits;
    private ObservableCollection<ReleaseOfInformation> releaseOfInformations;
    private DateTime? roiDate;
    private DateTime? aobDate;

    public AobRoiEditViewModel()
    {
      this.Validator = new AobRoiEditViewModelValidator();
      // Both lists start empty so Initialize can append to them with AddRange; replacing a list
      // through its setter raises change notification for the new instance.
      this.AssignmentOfBenefits = new ObservableCollection<AssignmentOfBenefits>();
      this.ReleaseOfInformations = new ObservableCollection<ReleaseOfInformation>();
    }

    /// <summary>
    /// Gets or sets the AssignmentOfBenefits collection
    /// </summary>
    public ObservableCollection<AssignmentOfBenefits> AssignmentOfBenefits
    {
      get { return this.assignmentOfBenefits; }
      set
      {
        this.assignmentOfBenefits = value;
        RaisePropertyChanged(() => this.AssignmentOfBenefits);
      }
    }

    /// <summary>
    /// Gets or sets the ReleaseOfInformation collection
    /// </summary>
    public ObservableCollection<ReleaseOfInformation> ReleaseOfInformations
    {
      get { return this.releaseOfInformations; }
      set
      {
        this.releaseOfInformations = value;
        RaisePropertyChanged(() => ReleaseOfInformations);
      }
    }

    public DateTime? RoiDate
    {
      get { return this.roiDate; }
      set
      {
        this.roiDate = value;
        RaisePropertyChanged(() => RoiDate);
        // Revalidating on every change lets the AOB rule clear or fire as soon as ROI changes,
        // since each rule depends on the other date.
        Validate();
      }
    }

    public DateTime? AobDate
    {
      get { return this.aobDate; }
      set
      {
        this.aobDate = value;
        RaisePropertyChanged(() => AobDate);
        Validate();
      }
    }

    /// <summary>
    /// Lists the patient's earlier AOB and ROI dates (newest first), then starts tracking edits so
    /// that a changed date is saved.
    /// </summary>
    public override void Initialize(NavigationContext navigationContext)
    {
      base.Initialize(navigationContext);
      // Records arrive through Subscribe and are appended to the existing collection, so bound
      // views see them as they come; the ROI query below follows the same pattern, keyed by
      // PatientId.
      this.DataQueryService.GetDataItems<AssignmentOfBenefits>("AssignmentOfBenefits", this.PatientId).Buffered(500)
          .Subscribe(items => this.AssignmentOfBenefits.AddRange(items));
      this.DataQueryService.GetDataItems<ReleaseOfInformation>("ReleaseOfInformation", this.PatientId).Buffered(500)
          .Subscribe(items => this.ReleaseOfInformations.AddRange(items));
      this.BeginDirtyTracking();
    }

    public override string ToString()
    {
      return "AOB & ROI";
    }

    protected override void ExecuteDefaultCommand(object obj)
    {
      // if nothing is dirty then we don't need to perform an update since nothing has changed, so close the tab
      if (!this.IsDirty)
      {
        this.KeepAlive = false;
        this.PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
        return;
      }

      // A failed validation returns without signalling DefaultCommandCompletedObserver, unlike the
      // response handler below.
      if (!this.Validate())
      {
        return;
      }

      // Either date may be null here, because the validator only requires one of them.
      AddAobRoi updateAOBROI = new AddAobRoi() { PatientId = this.PatientId, AobDate = this.AobDate, RoiDate = this.RoiDate };

      this.MessageService.Execute(new IMessage[] { updateAOBROI }).Subscribe(
          (List<MessageResponse> res) =>
          {
            // Only the first response is inspected, which matches the single message sent.
            if (res[0].ResponseType == ResponseType.Success)
            {
              EventAggregator.Publish<PatientAlternateResourcesChangedEvent>(new PatientAlternateResourcesChangedEvent(PatientId, AlternateResourceData.AOBandROI));
              this.KeepAlive = false;
              this.PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
            }
            else
            {
              // The ResponseCode is used as a key into PatientInsuranceErrorStrings to get the
              // message shown.
              this.RaiseErrorNotification(ToString(), PatientInsuranceErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
            }

            // Completion is signalled on both the success and failure paths once the response is
            // handled.
            DefaultCommandCompletedObserver.OnCompleted();
          });
    }

  }
}
