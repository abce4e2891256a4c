/*
 * Holds one authorization entry for a ward location, made of a bed type, an authorization date and
 * a number of beds, and validates after each change. BedTypeId is the bound key: setting it looks
 * up AuthorizationBedTypeList by Id and builds an AuthorizationDateBedType from the match.
 * AuthorizationBedTypeList must be filled before BedTypeId is set, or no match is found.
 * BeginTracking gives callers access to the protected dirty tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public class WardLocationAuthorizationDateViewModel : ValidatingViewModel
    {
        private AuthorizationDateBedType authorizationBedType;
        private string bedTypeId;
        private DateTime authorizationDate;
        private int numberOfBedsAuthorized;
        private List<ReferenceData> authorizationBedTypeList;

        public WardLocationAuthorizationDateViewModel()
        {
            Validator = new WardLocationAuthorizationDateViewModelValidator();

            // Starts as an empty list, so a BedTypeId lookup before the list is supplied finds
            // nothing instead of failing.
            AuthorizationBedTypeList = new List<ReferenceData>();
        }

        #region Public Properties

        public bool Valid { get { return Validate(); } }

        #endregion
        
        #region Public Methods

        public void BeginTracking()
        {
            BeginDirtyTracking();
        }

        #endregion

        #region Databound Properties

        public AuthorizationDateBedType AuthorizationBedType
        {
            get
            {
                return authorizationBedType;
            }
            set
            {
                authorizationBedType = value;
                RaisePropertyChanged(() => AuthorizationBedType);
                Validate();
            }
        }

        public string BedTypeId
        {
            get
            {
                return bedTypeId;
            }
            set
            {
                bedTypeId = value;
                RaisePropertyChanged(() => BedTypeId);
                // If no entry has this Id, AuthorizationBedType keeps its previous value. Only
                // BedTypeId is changed, and the validator checks BedTypeId alone.
                var authorizationBedTypeModel = AuthorizationBedTypeList.FirstOrDefault(x => x.Id == value);

                if (authorizationBedTypeModel != null)
                {
                    // Copies Id, Code and Name into a new object instead of keeping the
                    // ReferenceData entry itself.
                    AuthorizationBedType = new AuthorizationDateBedType { Id = authorizationBedTypeModel.Id, Code = authorizationBedTypeModel.Code, Name = authorizationBedTypeModel.Name };
                }

                Validate();
            }
        }

        public DateTime AuthorizationDate
        {
            get
            {
                return authorizationDate;
            }
            set
            {
                authorizationDate = value;
                RaisePropertyChanged(() => AuthorizationDate);
                Validate();
            }
        }

        public int NumberOfBedsAuthorized
        {
            get
            {
                return numberOfBedsAuthorized;
            }
            set
            {
                numberOfBedsAuthorized = value;
                RaisePropertyChanged(() => NumberOfBedsAuthorized);
                Validate();
            }
        }

        public List<ReferenceData> AuthorizationBedTypeList
        {
            get
            {
                return authorizationBedTypeList;
            }
            set
            {
                authorizationBedTypeList = value;
                RaisePropertyChanged(() => AuthorizationBedTypeList);
            }
        }

        #endregion
    }

    public class WardLocationAuthorizationDateViewModelValidator : AbstractValidator<WardLocationAuthorizationDateViewModel>
    {
        public WardLocationAuthorizationDateViewModelValidator()
        {
            // An unset date equals default(DateTime), so NotEmpty rejects it. The upper bound uses
            // DateTime.Today from when the validator was built, which happens in the view model
            // constructor. Example: built on day D, the limit is midnight at the start of D+1, so
            // any time on D passes, and the limit does not move after midnight.
            RuleFor(x => x.AuthorizationDate).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).GreaterThan(new DateTime(1870, 12, 31)).WithMessage(ValidationResources.ValueLaterThan).LessThan(DateTime.Today.AddDays(1)).WithMessage(ValidationResources.ValueEarlierThan).WithName("Authorization Date");
            // Accepts 0 to 99 beds inclusive. For example, 100 fails LessThan and -1 fails
            // GreaterThanOrEqualTo.
            RuleFor(x => x.NumberOfBedsAuthorized).GreaterThanOrEqualTo(0).WithMessage(ValidationResources.ValueGreaterThanOrEqualTo).LessThan(100).WithMessage(ValidationResources.ValueLessThan).WithName("Number of Beds");
            // A null or empty BedTypeId fails, even if AuthorizationBedType still holds an earlier
            // value.
            RuleFor(x => x.BedTypeId).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Bed Type");
        }

    }
}
