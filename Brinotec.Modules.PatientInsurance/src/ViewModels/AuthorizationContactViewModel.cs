using System;
using FluentValidation;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Validators;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
  /// <summary>
  /// ViewModel for AuthorizationContact
  /// </summary>
  public class AuthorizationContactViewModel : ValidatingViewModel
  {
    /// <summary>
    /// Stays default(DateTime) until set, since the constructor assigns no value; the validator
    /// decides whether that counts as missing.
    /// </summary>
    private DateTime contactDate;
    private string contactPerson;
    private string contactNotes;

    /// <summary>
    /// Initializes a new instance of the AuthorizationContactViewModel class.
    /// </summary>
    public AuthorizationContactViewModel()
    {
      // The validator must be in place before BeginDirtyTracking so any later Validate call has
      // rules to run.
      Validator = new AuthorizationContactViewModelValidator();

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
    /// Gets or sets the member contactDate
    /// </summary>
    public DateTime ContactDate
    {
      get
      {
        return this.contactDate;
      }

      set
      {
        this.contactDate = value;
        this.RaisePropertyChanged(() => this.ContactDate);
        // Only ContactDate re-validates on change; ContactPerson and ContactNotes are checked only
        // when Validate runs, for example from IsViewModelValid.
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
    /// Gets or sets the member contactNotes.
    /// </summary>
    public string ContactNotes
    {
      get
      {
        return this.contactNotes;
      }

      set
      {
        this.contactNotes = value;
        this.RaisePropertyChanged(() => this.ContactNotes);
      }
    }
  }
}
