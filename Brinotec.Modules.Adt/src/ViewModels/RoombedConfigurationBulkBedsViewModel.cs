/*
 * Holds the input for creating a range of room beds in one step: a ward, a description, a start
 * and end room number, an optional prefix of up to three characters and an optional
 * comma-separated list of single-character suffixes. Each input setter raises a change
 * notification and then calls Validate. The constructor assigns
 * RoombedConfigurationBulkBedsViewModelValidator as Validator, and its rules bound these values.
 * Ward lookup runs through WardSearchCommand, and matches are kept in WardSearchResults.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Common.Models;


namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class RoombedConfigurationBulkBedsViewModel : EditViewModel
   {
        /// <summary>
        /// Accepts single letters or digits separated by commas, and each comma may be followed by
        /// one whitespace character. For example, "A", "A,B" and "1, 2" match, while "AB", "A,,B"
        /// and a trailing comma do not.
        /// </summary>
        public const string CharacterSequenceRegex = @"^[0-9a-zA-Z]([,][\s]?[0-9a-zA-Z])*$";

        private List<ReferenceData> descriptionList;
        private List<RoomBed> roomBedList;
        private ObservableCollection<WardLocation> wardSearchResults;
        private WardLocation selectedAddWard;

        /// <summary>
        /// The collections start empty rather than null, so bindings can read them before any data
        /// arrives.
        /// </summary>
        public RoombedConfigurationBulkBedsViewModel()
        {
            Validator = new RoombedConfigurationBulkBedsViewModelValidator();
            RoomBedList = new List<RoomBed>();
            DescriptionList = new List<ReferenceData>();
            WardSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnWardSearch);
            WardSearchResults = new ObservableCollection<WardLocation>();
        }

        public void BeginTracking()
        {
            BeginDirtyTracking();
        }

        /// <summary>
        /// Runs Validate on every read instead of caching the result, so it reflects the latest
        /// values.
        /// </summary>
        public bool IsValid { get { return Validate(); } }

        public bool Dirty { get { return IsDirty; } }


        public List<ReferenceData> DescriptionList
        {
            get { return descriptionList; }
            set
            {
                descriptionList = value;
                RaisePropertyChanged(() => DescriptionList);
            }
        }

        public List<RoomBed> RoomBedList
        {
            get { return roomBedList; }
            set
            {
                roomBedList = value;
                RaisePropertyChanged(() => RoomBedList);
            }
        }

        public ObservableCollection<WardLocation> WardSearchResults
        {
            get { return wardSearchResults; }
            set
            {
                wardSearchResults = value;
                RaisePropertyChanged(() => WardSearchResults);
            }
        }

        public DelegateCommand<AutoCompleteSearchCommandArgs> WardSearchCommand { get; private set; }

        public WardLocation SelectedAddWard { get { return selectedAddWard; } set { selectedAddWard = value; RaisePropertyChanged(() => SelectedAddWard); } }


        string _MessageId;
        /// <summary>
        /// Like the setters below, it raises the change notification first and then calls Validate,
        /// so errors refresh on each edit.
        /// </summary>
        public string MessageId { get { return _MessageId; } set { _MessageId = value; RaisePropertyChanged(() => MessageId); Validate(); } }
        int _RoomNumberStart;
        /// <summary>
        /// Both room numbers default to 0, which fails the start rule until a positive value is
        /// entered.
        /// </summary>
        public int RoomNumberStart { get { return _RoomNumberStart; } set { _RoomNumberStart = value; RaisePropertyChanged(() => RoomNumberStart); Validate(); } }
        int _RoomNumberEnd;
        public int RoomNumberEnd { get { return _RoomNumberEnd; } set { _RoomNumberEnd = value; RaisePropertyChanged(() => RoomNumberEnd); Validate(); } }
        string _Prefix;
        public string Prefix { get { return _Prefix; } set { _Prefix = value; RaisePropertyChanged(() => Prefix); Validate(); } }
        string _SuffixString;
        public string SuffixString { get { return _SuffixString; } set { _SuffixString = value; RaisePropertyChanged(() => SuffixString); Validate(); } }
        string _DescriptionId;
        public string DescriptionId { get { return _DescriptionId; } set { _DescriptionId = value; RaisePropertyChanged(() => DescriptionId); Validate(); } }       
        string _WardLocationId;
        public string WardLocationId { get { return _WardLocationId; } set { _WardLocationId = value; RaisePropertyChanged(() => WardLocationId); Validate(); } }
    }

    /// <summary>
    /// Rules for the bulk form, where the optional text fields are checked only when they hold
    /// non-whitespace text.
    /// </summary>
    public class RoombedConfigurationBulkBedsViewModelValidator : AbstractValidator<RoombedConfigurationBulkBedsViewModel>
    {
        public RoombedConfigurationBulkBedsViewModelValidator()
        {
            
            // Skipped for null or whitespace; otherwise a prefix longer than three characters,
            // such as "ABCD", fails.
            RuleFor(x => x.Prefix).Length(0, 3).When(x =>
            {return !string.IsNullOrWhiteSpace(x.Prefix);})
             .WithMessage(Resources.ValidationResources.StringRange)
             .WithName("Room Prefix");

            // With start 5 and end 3, both this rule and the end rule fail, so the error shows on
            // both fields.
            RuleFor(x => x.RoomNumberStart).GreaterThan(0)
                .WithMessage(Resources.ValidationResources.ValueGreaterThan, "Starting Room Number", 0)
                .LessThanOrEqualTo(x => x.RoomNumberEnd)
                .WithMessage(ValidationResources.ValueLessThanOrEqualTo, "Starting Room Number", "Ending Room Number")
                .WithName("Starting Room Number");

            RuleFor(x => x.RoomNumberEnd).GreaterThanOrEqualTo(x => x.RoomNumberStart)
                .WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Ending Room Number", "Starting Room Number")
                .WithName("Ending Room Number");

            // Both checks reject null, and NotEmpty also rejects an empty string.
            RuleFor(x => x.DescriptionId)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField).WithName("Description");

            // Skipped when blank; otherwise the whole string must match CharacterSequenceRegex, so
            // "A,B" passes and "A-B" fails.
            RuleFor(x => x.SuffixString)
                .Matches(RoombedConfigurationBulkBedsViewModel.CharacterSequenceRegex)
                .When(viewModel =>
                {return !string.IsNullOrWhiteSpace(viewModel.SuffixString);})
                .WithMessage(ValidationResources.MatchesValidationFormat, "Suffix Values", "a comma seperated list (A,B)").WithName("Suffix Values");
        }
    }

}
