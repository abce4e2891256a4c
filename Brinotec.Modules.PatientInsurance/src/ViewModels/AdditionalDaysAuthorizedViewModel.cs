using System;
using FluentValidation;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Validators;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
  /// <summary>
  /// ViewModel for AdditionalDaysAuthorized
  /// </summary>
  public class AdditionalDaysAuthorizedViewModel : ValidatingViewModel
  {
    /// <summary>
    /// Outpatient choice is not re-validated on change, so rules that depend on it are applied only
    /// at the next Validate call.
    /// </summary>
    private bool isOutpatient;
    private DateTime dateAuthObtained;
    private string referenceNumber;
    private string contactPerson;
    /// <summary>
    /// Nullable so an empty field stays distinct from zero days; the validator decides what null or
    /// zero means.
    /// </summary>
    private int? numberOfDaysAuthorized;
    private int? numberOfVisitsAuthorized;
    private string additionalDaysNotes;

    /// <summary>
    /// Initializes a new instance of the AdditionalDaysAuthorizedViewModel class.
    /// </summary>
    public AdditionalDaysAuthorizedViewModel()
    {
      // Set before BeginDirtyTracking so defaults assigned earlier do not mark the form dirty and
      // validation has rules from the start.
      Validator = new AdditionalDaysAuthorizedViewModelValidator();

      // set dirty tracking, since setting default values shouldn't mark dirty
      BeginDirtyTracking();
    }

    /// <summary>
    /// Validates this instance of the ViewModel.
    /// </summary>
    /// <returns>
    /// True if Valid
    /// </returns>
    public bool IsViewModelValid()
    {
      return this.Validate();
    }

    /// <summary>
    /// Gets or sets the member isOutpatient
    /// </summary>
    public bool IsOutpatient
    {
      get
      {
        return this.isOutpatient;
      }

      set
      {
        this.isOutpatient = value;
        this.RaisePropertyChanged(() => this.IsOutpatient);
      }
    }

    /// <summary>
    /// Gets or sets the member dateAuthObtained
    /// </summary>
    public DateTime DateAuthObtained
    {
      get
      {
        return this.dateAuthObtained;
      }

      set
      {
        this.dateAuthObtained = value;
        this.RaisePropertyChanged(() => this.DateAuthObtained);
        // The date, reference number and both counts re-validate on every change; contact person,
        // outpatient flag and notes do not.
        this.Validate();
      }
    }

    /// <summary>
    /// Gets or sets the member referenceNumber
    /// </summary>
    public string ReferenceNumber
    {
      get
      {
        return this.referenceNumber;
      }

      set
      {
        this.referenceNumber = value;
        this.RaisePropertyChanged(() => this.ReferenceNumber);
        this.Validate();
      }
    }

    /// <summary>
    /// Gets or sets the member contactPerson.
    /// </summary>
    public string ContactPerson
    {
      get
      {
        return this.contactPerson;
      }

      set
      {
        this.contactPerson = value;
        this.RaisePropertyChanged(() => this.ContactPerson);
      }
    }

    /// <summary>
    /// Gets or sets the member numberOfDaysAuthorized
    /// </summary>
    public int? NumberOfDaysAuthorized
    {
      get
      {
        return this.numberOfDaysAuthorized;
      }

      set
      {
        this.numberOfDaysAuthorized = value;
        this.RaisePropertyChanged(() => this.NumberOfDaysAuthorized);
        this.Validate();
      }
    }

    /// <summary>
    /// Gets or sets the member numberOfVisitsAuthorized
    /// </summary>
    public int? NumberOfVisitsAuthorized
    {
      get
      {
        return this.numberOfVisitsAuthorized;
      }

      set
      {
        this.numberOfVisitsAuthorized = value;
        this.RaisePropertyChanged(() => this.NumberOfVisitsAuthorized);
        // Changing visits also re-runs the whole validator, so a rule tying days to visits
        // refreshes both fields' errors together.
        this.Validate();
      }
    }

    /// <summary>
    /// Gets or sets the member additionalDaysNotes
    /// </summary>
    public string AdditionalDaysNotes
    {
      get
      {
        return this.additionalDaysNotes;
      }

      set
      {
        this.additionalDaysNotes = value;
        this.RaisePropertyChanged(() => this.AdditionalDaysNotes);
      }
    }
  }
}
