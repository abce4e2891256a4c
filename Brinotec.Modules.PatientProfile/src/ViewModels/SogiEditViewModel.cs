/*
 * Drives a patient-profile editor for pronouns, legal sex, gender identity and sexual orientation,
 * either one section at a time or all four together in add mode. Initialize picks the mode from
 * the first non-empty navigation parameter, subscribes to the reference lists and the patient
 * profile, and fills the bindable properties when those streams complete. The setters of the
 * special gender identity and orientation flags keep each other consistent, and most id and date
 * setters re-run validation. On the default command, GetMessage turns the current state into one
 * outgoing message through AutoMapper, and a success response resets the patient workspace.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;

    using AutoMapper;

    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientProfile.Messages;
    using Brinotec.Modules.PatientProfile.Models;
    using Brinotec.Modules.PatientProfile.Resources;
    using Brinotec.Modules.PatientProfile.Validators;

    using Telerik.Windows.Controls;

    #endregion

    /// <summary>
    /// This is the SogiEdit ViewModel.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class SogiEditViewModel : PatientWorkspaceEditViewModel
    {
        /// <summary>
        /// Backing field for the free text of the OTH sexual orientation choice. IsOtherSO turns a
        /// null value into an empty string when it is cleared, and Initialize loads it from the
        /// stored OTH entry.
        /// </summary>
        private string _SOOther;
        /// <summary>
        /// Backing field for the free text of the OTH gender identity choice. It is handled the
        /// same way through IsOtherGI and the gender identity branch of Initialize.
        /// </summary>
        private string _GIOther;

        /// <summary>
        /// Latest date a bound date control may accept. The constructor sets it to one year after
        /// the day the view model is created.
        /// </summary>
        public System.DateTime MaxDateValue { get; set; }

        /// <summary>
        /// Earliest acceptable date. Initialize sets it from the open banner's date of birth, or to
        /// a fixed early date when that would leave it at DateTime.MinValue.
        /// </summary>
        public System.DateTime MinDateValue { get; set; }

        public System.DateTime DateOfBirth { get; set; }

        public string SOOther
        {
            get
            {
                return _SOOther;
            }
            set
            {
                // Validate runs on every assignment, including the empty-string assignment made by
                // IsOtherSO when that flag is cleared.
                _SOOther = value;
                RaisePropertyChanged(() => this.SOOther);
                Validate();
            }
        }
        public string GIOther
        {
            get
            {
                return _GIOther;
            }
            set
            {
                // As with SOOther, every assignment validates, including the one IsOtherGI makes
                // when it is cleared and the one the gender identity branch of Initialize makes
                // when it loads the stored text.
                _GIOther = value;
                RaisePropertyChanged(() => this.GIOther);
                Validate();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SogiEditViewModel"/> class.
        /// </summary>
        public SogiEditViewModel()
        {
            // Both selection collections are created here so that Initialize can Clear and refill
            // them, and the Set methods can test and enumerate them, before any data has arrived.
            SelectedGenderIdentityList = new ObservableCollection<ReferenceData>();
            SelectedSexualOrientationList = new ObservableCollection<ReferenceData>();
            // The validator is assigned before any setter in this class can run Validate, which
            // many of them do on every change.
            Validator = new SogiEditViewModelValidator();
            ConfirmationRequest = new InteractionRequest<Confirmation>();
            // Fixed at construction time. A view model created on a given day accepts dates up to
            // the same calendar day one year later.
            MaxDateValue = DateTime.Today.AddYears(1);
        }

        #region "Private Properties "

        /// <summary>
        /// The 'MessageId' property.
        private string _MessageId;
        #endregion

        #region "Public Properties "

        /// <summary>
        /// Gets the sogi message.
        /// </summary>
        /// <value>The sogi message.</value>
        /// <Date>07/09/2016</Date>
        public SetSogi ChangeMessage { get; set; }
        /// <summary>
        /// Gets the legal sex message.
        /// </summary>
        /// <value>The legal sex message.</value>
        /// <Date>07/09/2016</Date>
        public ChangeLegalSex LSMessage { get; set; }
        /// <summary>
        /// Gets the gender identity message.
        /// </summary>
        /// <value>The gender identity message.</value>
        /// <Date>07/09/2016</Date>
        public ChangeGenderIdentity GIMessage { get; set; }
        /// <summary>
        /// Gets the sexual orientation message.
        /// </summary>
        /// <value>The sexual orientation message.</value>
        /// <Date>07/09/2016</Date>
        public ChangeSexualOrientation SOMessage { get; set; }
        /// <summary>
        /// Gets the pronouns message.
        /// </summary>
        /// <value>The pronouns message.</value>
        /// <Date>07/09/2016</Date>
        public ChangePronouns PMessage { get; set; }
        /// <summary>
        /// Heading text. Initialize sets it to the name of the single section being edited, or to
        /// the combined label in add mode and in the fallback branch.
        /// </summary>
        public string SogiEditDisplay
        {
            get
            {
                return sogiEditDisplay;
            }
            set
            {
                this.sogiEditDisplay = value;
                RaisePropertyChanged(() => this.SogiEditDisplay);
            }
        }
        /// <summary>
        /// Gets or sets the demographics.
        /// </summary>
        /// <value>The demographics.</value>
        /// <Date>07/09/2016</Date>
        public PatientsProfile Demographics
        {
            get
            {
                return demographics;
            }
            set
            {
                // A null assignment is ignored entirely. The previous profile, the id strings and
                // the dates keep their values, and no notification is raised.
                if (value != null)
                {
                    if (value.GenderIdentities != null && value.GenderIdentities.Any())
                    {
                        // The ids of all stored gender identities are joined with "^". For
                        // example, stored ids 4 and 9 give "4^9". The entry date comes from the
                        // first stored identity only.
                        GenderIdentityId = string.Join("^", (value.GenderIdentities.Select(x => x.Name.Id).ToArray()));
                        DateEnteredGI = value.GenderIdentities.FirstOrDefault().DateEntered;
                    }
                    if (value.SexualOrientations != null && value.SexualOrientations.Any())
                    {
                        // Uses the same joining rule for sexual orientations. For example, a
                        // single stored id 2 gives "2" with no separator, and the date comes from
                        // the first entry.
                        SexualOrientationId = string.Join("^", (value.SexualOrientations.Select(x => x.Name.Id).ToArray()));
                        DateEnteredSO = value.SexualOrientations.FirstOrDefault().DateEntered;
                    }
                    // The field is stored before Mapper.Map copies the profile's members onto this
                    // view model, so any member the configured map writes replaces the id strings
                    // and dates set just above. The setter raises no change notification for
                    // Demographics itself.
                    demographics = value;
                    Mapper.Map(value, this);
                }
            }
        }
        /// <summary>
        /// Gets or sets the pronouns type.
        /// </summary>
        /// <value>The pronouns type.</value>
        /// <Date>07/09/2016</Date> 
        public string PronounsIdd
        {
            get
            {
                return pronounsIdd;
            }
            set
            {
                // The same value is written into PronounsId, whose setter notifies and validates,
                // so the two ids always stay equal after this setter runs.
                pronounsIdd = PronounsId = value;
                // IsOtherPronoun is cleared first. It is set back only when the list is loaded and
                // the chosen entry's code, upper-cased, equals "OTH". A code of "oth" gives true.
                // An id that is not in the list gives a null code, and therefore false.
                IsOtherPronoun = false;
                if (PronounsList != null)
                {
                    var Pro = PronounsList.Where(x => x.Id == value).FirstOrDefault()?.Code.ToUpper();
                    IsOtherPronoun = Pro == "OTH";
                }
                RaisePropertyChanged(() => this.PronounsIdd);
                
            }
        }
        /// <summary>
        /// Gets or sets the Legal Sex type.
        /// </summary>
        /// <value>The legal sex type.</value>
        /// <Date>07/09/2016</Date> 
        public string LegalSexIdd
        {
            get
            {
                return legalSexIdd;
            }
            set
            {
                // Mirrors the value into LegalSexId, which validates, so a choice made through
                // either property leaves both ids equal.
                legalSexIdd = LegalSexId = value;
                RaisePropertyChanged(() => this.LegalSexIdd);
            }
        }
        /// <summary>
        /// Gets or sets the LegalSex.
        /// </summary>
        /// <value>The LegalSex.</value>
        /// <Date>07/09/2016</Date>
        public LegalSexDetails LegalSex
        {
            get
            {
                return legalSex;
            }
            set
            {
                legalSex = value;
                RaisePropertyChanged(() => this.LegalSex);
            }
        }
        /// <summary>
        /// Gets or sets the Legal Sex Detail Id.
        /// </summary>
        /// <value>The Legal Sex type Detail id.</value>
        /// <Date>07/09/2016</Date> 
        public string LegalSexDetailId
        {
            get
            {
                return legalSexDetailId;
            }
            set
            {
                legalSexDetailId = value;
                // Looks up the detail with this ID among Demographics.LegalSexDetails.
                // Demographics must already be set, and First throws InvalidOperationException
                // when no detail has a matching ID.
                LegalSex = Demographics.LegalSexDetails.Where(x => x.ID == value).First();
                RaisePropertyChanged(() => this.LegalSexDetailId);
            }
        }
        /// <summary>
        /// Gets or sets the sexual orientation list text.
        /// </summary>
        /// <value>The sexual orientation list text.</value>
        /// <Date>07/09/2016</Date>
        public string SOListText
        {
            get
            {
                return sOListText;
            }
            set
            {
                sOListText = value;
                RaisePropertyChanged(() => this.SOListText);
            }
        }
        /// <summary>
        /// Gets or sets the gender identity list text.
        /// </summary>
        /// <value>The gender identity list text.</value>
        /// <Date>07/09/2016</Date> 
        public string GIListText
        {
            get
            {
                return gIListText;
            }
            set
            {
                gIListText = value;
                RaisePropertyChanged(() => this.GIListText);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is dta Unk].
        /// </summary>
        /// <value><c>true</c> if [is dta Unk]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsDtaUnk
        {
            get
            {
                return isDtaUnk;
            }
            set
            {
                isDtaUnk = value;
                RaisePropertyChanged(() => this.IsDtaUnk);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [is dta gi].
        /// </summary>
        /// <value><c>true</c> if [is dta gi]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsDtaGI
        {
            get
            {
                return isDtaGI;
            }
            set
            {
                isDtaGI = value;
                RaisePropertyChanged(() => this.IsDtaGI);
                // Setting the flag to true clears the other three. IsUnknownGI=false first sets
                // IsDtaUnk back to true through its own setter, and the next line then sets it to
                // false. The end state is IsDtaGI true and IsDtaUnk, IsUnknownGI and IsOtherGI
                // false, and it depends on this order.
                if (value)
                {
                    IsUnknownGI = false;
                    IsDtaUnk = false;
                    IsOtherGI = false;
                }
                else
                    IsDtaUnk = true;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [is unknown gi].
        /// </summary>
        /// <value><c>true</c> if [is unknown gi]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date> 
        public bool IsUnknownGI
        {
            get
            {
                return isUnknownGI;
            }
            set
            {
                isUnknownGI = value;
                RaisePropertyChanged(() => this.IsUnknownGI);
                // Mirrors IsDtaGI. Setting it to true runs IsDtaGI=false, which sets IsDtaUnk to
                // true; the next line then makes it false. The mutual calls end because the false
                // branch never touches the partner flag.
                if (value)
                {
                    IsDtaGI = false;
                    IsDtaUnk = false;
                    IsOtherGI = false;
                }
                else
                    IsDtaUnk = true;
            }
        }
        /// <summary>
        /// Gets or sets the dta gi.
        /// </summary>
        /// <value>The dta gi.</value>
        /// <Date>07/09/2016</Date>
        public string DtaGI
        {
            get
            {
                return dtaGI;
            }
            set
            {
                dtaGI = value;
                RaisePropertyChanged(() => this.DtaGI);
            }
        }
        /// <summary>
        /// Gets or sets the unknown gi.
        /// </summary>
        /// <value>The unknown gi.</value>
        /// <Date>07/09/2016</Date>
        public string UnknownGI
        {
            get
            {
                return unknownGI;
            }
            set
            {
                unknownGI = value;
                RaisePropertyChanged(() => this.UnknownGI);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is dta unk so].
        /// </summary>
        /// <value><c>true</c> if [is dta unk so]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsDtaUnkSO
        {
            get
            {
                return isDtaUnkSO;
            }
            set
            {
                // This plain flag is the orientation counterpart of IsDtaUnk. IsDtaSO and
                // IsUnknownSO set it to true when cleared and to false when set.
                isDtaUnkSO = value;
                RaisePropertyChanged(() => this.IsDtaUnkSO);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is dta so].
        /// </summary>
        /// <value><c>true</c> if [is dta so]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsDtaSO
        {
            get
            {
                return isDtaSO;
            }
            set
            {
                isDtaSO = value;
                RaisePropertyChanged(() => this.IsDtaSO);
                // Works like IsDtaGI for orientation. The assignment IsUnknownSO=false turns
                // IsDtaUnkSO on, and the line after it turns it off again, so setting this flag to
                // true leaves only this flag on.
                if (value)
                {
                    IsUnknownSO = false;
                    IsDtaUnkSO = false;
                    IsOtherSO = false;
                }
                else
                    IsDtaUnkSO = true;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [is unknown so].
        /// </summary>
        /// <value><c>true</c> if [is unknown so]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsUnknownSO
        {
            get
            {
                return isUnknownSO;
            }
            set
            {
                isUnknownSO = value;
                RaisePropertyChanged(() => this.IsUnknownSO);
                // Works like IsUnknownGI. There is no equality check, so assigning the same value
                // again still notifies and re-runs these side effects.
                if (value)
                {
                    IsDtaSO = false;
                    IsDtaUnkSO = false;
                    IsOtherSO = false;
                }
                else
                    IsDtaUnkSO = true;
            }
        }
        /// <summary>
        /// Gets or sets the dta so.
        /// </summary>
        /// <value>The dta so.</value>
        /// <Date>07/09/2016</Date>
        public string DtaSO
        {
            get
            {
                return dtaSO;
            }
            set
            {
                dtaSO = value;
                RaisePropertyChanged(() => this.DtaSO);
            }
        }
        /// <summary>
        /// Gets or sets the unknown so.
        /// </summary>
        /// <value>The unknown so.</value>
        /// <Date>07/09/2016</Date>
        public string UnknownSO
        {
            get
            {
                return unknownSO;
            }
            set
            {
                unknownSO = value;
                RaisePropertyChanged(() => this.UnknownSO);
            }
        }
        /// <summary>
        /// Gets or sets the other gi.
        /// </summary>
        /// <value>The other gi.</value>
        /// <Date>07/09/2016</Date>
        public string OtherGI
        {
            get
            {
                return otherGI;
            }
            set
            {
                otherGI = value;
                RaisePropertyChanged(() => this.OtherGI);
            }
        }
        /// <summary>
        /// Gets or sets the other so.
        /// </summary>
        /// <value>The other so.</value>
        /// <Date>07/09/2016</Date>
        public string OtherSO
        {
            get
            {
                return otherSO;
            }
            set
            {
                otherSO = value;
                RaisePropertyChanged(() => this.OtherSO);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [show pronouns].
        /// </summary>
        /// <value><c>true</c> if [show pronouns]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool ShowPronouns
        {
            get
            {
                return showPronouns;
            }
            set
            {
                showPronouns = value;
                RaisePropertyChanged(() => this.ShowPronouns);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [show legal sex].
        /// </summary>
        /// <value><c>true</c> if [show legal sex]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool ShowLegalSex
        {
            get
            {
                return showLegalSex;
            }
            set
            {
                showLegalSex = value;
                RaisePropertyChanged(() => this.ShowLegalSex);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [show gender identity].
        /// </summary>
        /// <value><c>true</c> if [show gender identity]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool ShowGenderIdentity
        {
            get
            {
                return showGenderIdentity;
            }
            set
            {
                showGenderIdentity = value;
                RaisePropertyChanged(() => this.ShowGenderIdentity);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [show sexual orientation].
        /// </summary>
        /// <value><c>true</c> if [show sexual orientation]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool ShowSexualOrientation
        {
            get
            {
                return showSexualOrientation;
            }
            set
            {
                showSexualOrientation = value;
                RaisePropertyChanged(() => this.ShowSexualOrientation);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is add.
        /// </summary>
        /// <value><c>true</c> if this instance is add; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsAdd
        {
            get
            {
                return isAdd;
            }
            set
            {
                isAdd = value;
                RaisePropertyChanged(() => this.IsAdd);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is OtherPronoun.
        /// </summary>
        /// <value><c>true</c> if this instance is OtherPronoun; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsOtherPronoun
        {
            get
            {
                return isOtherPronoun;
            }
            set
            {
                isOtherPronoun = value;
                RaisePropertyChanged(() => this.IsOtherPronoun);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [is other gi].
        /// </summary>
        /// <value><c>true</c> if [is other gi]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsOtherGI
        {
            get
            {
                return isOtherGI;
            }
            set
            {
                isOtherGI = value;
                // When the flag is cleared, a null GIOther becomes an empty string and non-empty
                // text is kept. GIOther's setter runs either way, so Validate runs too. Unlike the
                // other special flags, this setter changes no other flag.
                if (!value)
                {
                    GIOther = string.IsNullOrEmpty(GIOther) ? string.Empty : GIOther;
                }
                RaisePropertyChanged(() => this.IsOtherGI);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [is other so].
        /// </summary>
        /// <value><c>true</c> if [is other so]; otherwise, <c>false</c>.</value>
        /// <Date>07/09/2016</Date>
        public bool IsOtherSO
        {
            get
            {
                return isOtherSO;
            }
            set
            {
                isOtherSO = value;
                // Follows the same rule for orientation. Clearing the flag with SOOther null
                // yields "", clearing it with "abc" keeps "abc", and both paths validate.
                if (!value)
                {
                    SOOther = string.IsNullOrEmpty(SOOther) ? string.Empty : SOOther;
                }
                RaisePropertyChanged(() => this.IsOtherSO);
            }
        }

        /// <summary>
        /// This list is the lookup source for the "OTH" check in PronounsIdd. Assigning it does not
        /// re-evaluate IsOtherPronoun, so PronounsIdd has to be set after the list, as Initialize
        /// does.
        /// </summary>
        public List<ReferenceData> PronounsList { get { return pronounsList; } set { this.pronounsList = value; RaisePropertyChanged(() => this.PronounsList); } }

        /// <summary>
        /// Gets or sets the legal sex list.
        /// </summary>
        /// <value>The legal sex list.</value>
        /// <Date>07/09/2016</Date> 
        public List<ReferenceData> LegalSexList { get { return legalSexList; } set { this.legalSexList = value; RaisePropertyChanged(() => this.LegalSexList); } }
        /// <summary>
        /// Gets or sets the legal document.
        /// </summary>
        /// <value>The Legal Sex Indicator list.</value>
        /// <Date>07/09/2016</Date> 
        public List<EligibilityModifiers> LegalDocumentList { get { return legalDocumentList; } set { this.legalDocumentList = value; RaisePropertyChanged(() => this.LegalDocumentList); Validate(); } }
        /// <summary>
        /// Gets or sets the legal sex type.
        /// </summary>
        /// <value>The legal sex type.</value>
        /// <Date>07/09/2016</Date> 
        public List<LegalSexDetails> LegalSexDetail { get { return legalSexDetail; } set { this.legalSexDetail = value; RaisePropertyChanged(() => LegalSexDetail); } }
        /// <summary>
        /// Gets or sets the gender identity list.
        /// </summary>
        /// <value>The gender identity list.</value>
        /// <Date>07/09/2016</Date> 
        public List<ReferenceData> GenderIdentityList { get { return genderIdentityList; } set { this.genderIdentityList = value; RaisePropertyChanged(() => GenderIdentityList); } }
        /// <summary>
        /// Gets or sets the gender identity list.
        /// </summary>
        /// <value>The gender identity list.</value>
        /// <Date>07/09/2016</Date> 
        public List<ReferenceData> CompleteGenderIdentityList { get { return completegenderIdentityList; } set { this.completegenderIdentityList = value; RaisePropertyChanged(() => CompleteGenderIdentityList); } }
        /// <summary>
        /// Gets the selected gender identity list.
        /// </summary>
        /// <Date>07/09/2016</Date> 
        public ObservableCollection<ReferenceData> SelectedGenderIdentityList { get { return selectedGenderIdentityList; } set { selectedGenderIdentityList = value; RaisePropertyChanged(() => SelectedGenderIdentityList); } }
        /// <summary>
        /// Gets or sets the sexual orientation list.
        /// </summary>
        /// <value>The sexual orientation list.</value>
        /// <Date>07/09/2016</Date> 
        public List<ReferenceData> SexualOrientationList { get { return sexualOrientationList; } set { this.sexualOrientationList = value; RaisePropertyChanged(() => SexualOrientationList); } }
        /// <summary>
        /// Gets or sets the sexual orientation list.
        /// </summary>
        /// <value>The sexual orientation list.</value>
        /// <Date>07/09/2016</Date> 
        public List<ReferenceData> CompleteSexualOrientationList { get { return completeSexualOrientationList; } set { this.completeSexualOrientationList = value; RaisePropertyChanged(() => CompleteSexualOrientationList); } }
        /// <summary>
        /// Gets the selected sexual orientation list.
        /// </summary>
        /// <value>The selected sexual orientation list.</value>
        /// <Date>07/09/2016</Date> 
        public ObservableCollection<ReferenceData> SelectedSexualOrientationList { get { return selectedSexualOrientationList; } set { selectedSexualOrientationList = value; RaisePropertyChanged(() => SelectedSexualOrientationList); } }

        /// <summary>
        /// The 'PronounsOther' property.
        private string _PronounsOther;

        /// <summary>
        /// The 'PronounsId' property.
        private string _PronounsId;

        /// <summary>
        /// The 'LegalSexId' property.
        private string _LegalSexId;

        /// <summary>
        /// The 'EffectiveDateLS' property.
        private DateTime? _EffectiveDateLS;

        /// <summary>
        /// The 'DateEnteredLS' property.
        private DateTime _DateEnteredLS;

        /// <summary>
        /// The 'LegalDocumentId' property.
        private long? _LegalDocumentId;

        /// <summary>
        /// The 'GenderIdentityId' property.
        private string _GenderIdentityId;

        /// <summary>
        /// The 'DateEnteredGI' property.
        private DateTime _DateEnteredGI;

        /// <summary>
        /// The 'SexualOrientationId' property.
        private string _SexualOrientationId;

        /// <summary>
        /// The 'DateEnteredSO' property.
        private DateTime _DateEnteredSO;
        #endregion

        #region "Auto Generated Public Properties "

        /// <summary>
        /// Gets or sets the 'MessageId' property.
        /// </summary>
        /// <value>The 'MessageId' property.</value>
        public string MessageId
        {
            get
            {
                return _MessageId;
            }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => this.MessageId);
                // Like every property in this region, each assignment notifies and then runs
                // Validate. Initialize, the Demographics setter and GetMessage's helpers therefore
                // trigger validation many times while filling values.
                Validate();
            }
        }
        /// <summary>
        /// Gets or sets the 'PronounsOther' property.
        /// </summary>
        /// <value>The 'PronounsOther' property.</value>
        public string PronounsOther
        {
            get
            {
                return _PronounsOther;
            }
            set
            {
                _PronounsOther = value;
                RaisePropertyChanged(() => this.PronounsOther);
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the 'PronounsId' property.
        /// </summary>
        /// <value>The 'PronounsId' property.</value>
        public string PronounsId
        {
            get
            {
                return _PronounsId;
            }
            set
            {
                _PronounsId = value;
                RaisePropertyChanged(() => this.PronounsId);
                // Also written by PronounsIdd, so a pronoun choice made through either property is
                // validated.
                Validate();
            }
        }
        /// <summary>
        /// Gets or sets the 'LegalSexId' property.
        /// </summary>
        /// <value>The 'LegalSexId' property.</value>
        public string LegalSexId
        {
            get
            {
                return _LegalSexId;
            }
            set
            {
                _LegalSexId = value;
                RaisePropertyChanged(() => this.LegalSexId);
                // Written by LegalSexIdd and by the legal sex branch of Initialize, which sets it
                // together with LegalSexIdd from the chosen detail.
                Validate();
            }
        }
        /// <summary>
        /// Gets or sets the 'EffectiveDateLS' property.
        /// </summary>
        /// <value>The 'EffectiveDateLS' property.</value>
        public DateTime? EffectiveDateLS
        {
            get
            {
                return _EffectiveDateLS;
            }
            set
            {
                // Nullable. Add mode resets it to null on each data emission, and the legal sex
                // branch copies it from the chosen detail.
                _EffectiveDateLS = value;
                RaisePropertyChanged(() => this.EffectiveDateLS);
                Validate();
            }
        }
        /// <summary>
        /// Gets or sets the 'DateEnteredLS' property.
        /// </summary>
        /// <value>The 'DateEnteredLS' property.</value>
        public DateTime DateEnteredLS
        {
            get
            {
                return _DateEnteredLS;
            }
            set
            {
                _DateEnteredLS = value;
                RaisePropertyChanged(() => this.DateEnteredLS);
                // Add mode sets it to today. The legal sex branch copies the chosen detail's entry
                // date.
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the 'LegalDocumentId' property.
        /// </summary>
        /// <value>The 'LegalDocumentId' property.</value>
        public long? LegalDocumentId
        {
            get
            {
                return _LegalDocumentId;
            }
            set
            {
                _LegalDocumentId = value;
                RaisePropertyChanged(() => this.LegalDocumentId);
                // The legal sex branch of Initialize assigns long.MinValue here when the chosen
                // detail has no source.
                Validate();
            }
        }
        /// <summary>
        /// Gets or sets the 'GenderIdentityId' property.
        /// </summary>
        /// <value>The 'GenderIdentityId' property.</value>
        public string GenderIdentityId
        {
            get
            {
                return _GenderIdentityId;
            }
            set
            {
                // Holds "^"-joined ids. It is set by the Demographics setter, by the gender
                // identity navigation parameter, and by SetGenderIdentity just before a message is
                // mapped.
                _GenderIdentityId = value;
                RaisePropertyChanged(() => this.GenderIdentityId);
                Validate();
            }
        }
        /// <summary>
        /// Gets or sets the 'DateEnteredGI' property.
        /// </summary>
        /// <value>The 'DateEnteredGI' property.</value>
        public DateTime DateEnteredGI
        {
            get
            {
                return _DateEnteredGI;
            }
            set
            {
                _DateEnteredGI = value;
                RaisePropertyChanged(() => this.DateEnteredGI);
                // Taken from the first stored identity by the Demographics setter, then replaced
                // with today in add mode.
                Validate();
            }
        }
        /// <summary>
        /// Gets or sets the 'SexualOrientationId' property.
        /// </summary>
        /// <value>The 'SexualOrientationId' property.</value>
        public string SexualOrientationId
        {
            get
            {
                return _SexualOrientationId;
            }
            set
            {
                _SexualOrientationId = value;
                RaisePropertyChanged(() => this.SexualOrientationId);
                // Holds "^"-joined orientation ids. It has the same sources as GenderIdentityId,
                // with SetSexualOrientation rebuilding it before mapping.
                Validate();
            }
        }
        /// <summary>
        /// Gets or sets the 'DateEnteredSO' property.
        /// </summary>
        /// <value>The 'DateEnteredSO' property.</value>
        public DateTime DateEnteredSO
        {
            get
            {
                return _DateEnteredSO;
            }
            set
            {
                _DateEnteredSO = value;
                RaisePropertyChanged(() => this.DateEnteredSO);
                // Taken from the first stored orientation, then replaced with today in add mode.
                Validate();
            }
        }
        #endregion

        #region "Private Fields "

        /// <summary>
        /// Backing fields for the notifying properties above. Writing a field directly skips that
        /// property's notification, validation and side effects.
        /// </summary>
        private string sogiEditDisplay;
        private PatientsProfile demographics;
        private string pronounsIdd;
        private string legalSexIdd;
        private LegalSexDetails legalSex;
        private string legalSexDetailId;
        private string sOListText;
        private string gIListText;
        /// <summary>
        /// Changed through the GI flag setters: clearing IsDtaGI or IsUnknownGI sets it to true,
        /// and setting either flag sets it to false.
        /// </summary>
        private bool isDtaUnk;
        private bool isDtaGI;
        private bool isUnknownGI;
        private string dtaGI;
        private string unknownGI;
        private bool isDtaUnkSO;
        private bool isDtaSO;
        private bool isUnknownSO;
        private string dtaSO;
        private string unknownSO;
        private string otherGI;
        private string otherSO;
        private bool showPronouns;
        private bool showLegalSex;
        private bool showGenderIdentity;
        private bool showSexualOrientation;
        private bool isAdd;
        private bool isOtherPronoun;
        private bool isOtherGI;
        private bool isOtherSO;
        private List<ReferenceData> pronounsList;
        private List<ReferenceData> legalSexList;
        private List<EligibilityModifiers> legalDocumentList;
        private List<LegalSexDetails> legalSexDetail;
        /// <summary>
        /// Initialize narrows this list to exclude UNK, ASKU and OTH entries, while
        /// completegenderIdentityList keeps every entry; the Set methods look up the special codes
        /// in the complete list.
        /// </summary>
        private List<ReferenceData> genderIdentityList;
        private List<ReferenceData> completegenderIdentityList;
        /// <summary>
        /// Holds the regular gender identities chosen for the patient. Initialize refills the same
        /// instance rather than replacing it.
        /// </summary>
        private ObservableCollection<ReferenceData> selectedGenderIdentityList;
        /// <summary>
        /// Narrowed the same way as the gender identity list. completeSexualOrientationList keeps
        /// the UNK, ASKU and OTH entries that SetSexualOrientation looks up.
        /// </summary>
        private List<ReferenceData> sexualOrientationList;
        private List<ReferenceData> completeSexualOrientationList;
        private ObservableCollection<ReferenceData> selectedSexualOrientationList;
        #endregion

        #region Methods

        /// <summary>
        /// To String
        /// </summary>
        /// <returns> string </returns>
        /// <Date>07/09/2016</Date>        
        public override string ToString()
        {
            // This fixed title is also the caption of the error notification raised by
            // ExecuteDefaultCommand.
            return "SO/GI";
        }

        /// <summary>
        /// Executes the default command.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <Date>7/9/2016</Date>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // With nothing changed, keep-alive is dropped and the patient workspace is reset
            // without validating or sending anything.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }
            // A failed validation or a null message ends the command here, without sending and
            // without calling DefaultCommandCompletedObserver.OnCompleted.
            if (!Validate())
                return;
            // GetMessage is called once here to test for null and again below for the message that
            // is sent. Each call builds a new message object and re-derives the id strings, so the
            // second result is what MessageService receives.
            if (GetMessage() == null)
                return;
            MessageService.Execute(GetMessage()).Subscribe(res =>
            {
                // Only the first response is inspected. On Success, a PatientProfileChangedEvent
                // is published before keep-alive is dropped and the workspace is reset.
                if (res[0].ResponseType == ResponseType.Success)
                {
                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.PatientDetails));
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    // The response code is the key into PatientProfileErrorStrings, and the
                    // notification is captioned with ToString's fixed title.
                    RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
                // Completion is signalled after both success and failure responses, once the
                // workspace or error handling above has run.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }
        /// <summary> Sets the gender identity.</summary>
        /// <Date>07/09/2016</Date>
        public void SetGenderIdentity()
        {
            // The starting value is "" when adding and "@" when editing. The two exclusive flags
            // return at once with a single id, ignoring any selections and the Other flag.
            GenderIdentityId = IsAdd ? "" : "@";
            if (IsDtaGI)
            {
                // Needs CompleteGenderIdentityList loaded with an entry coded ASKU. For example,
                // if that entry's id is 8, GenderIdentityId becomes "8".
                GenderIdentityId = CompleteGenderIdentityList.Where(x => x.Code == "ASKU").FirstOrDefault().Id;
                return;
            }
            if (IsUnknownGI)
            {
                GenderIdentityId = CompleteGenderIdentityList.Where(x => x.Code == "UNK").FirstOrDefault().Id;
                return;
            }
            // Selected entries replace the starting value with their ids joined by "^". With no
            // selection, the "" or "@" start remains.
            if (SelectedGenderIdentityList != null && SelectedGenderIdentityList.Any())
            {
                GenderIdentityId = string.Join("^", (SelectedGenderIdentityList.Select(x => x.Id).ToArray()));
            }
            // The OTH id is appended, or used alone when nothing was selected. Editing with
            // selections 3 and 7 gives "3^7^" plus the OTH id, and "@" or "" becomes just the OTH
            // id. The ?. gives a null id when the list has no OTH entry.
            if (IsOtherGI)
            {
                GenderIdentityId = (GenderIdentityId == "@" || string.IsNullOrEmpty(GenderIdentityId)) ? CompleteGenderIdentityList.Where(x => x.Code == "OTH").FirstOrDefault()?.Id : GenderIdentityId + "^" + CompleteGenderIdentityList.Where(x => x.Code == "OTH").FirstOrDefault()?.Id;
            }
        }
        /// <summary> Sets the sexual orientation.</summary>
        /// <Date>07/09/2016</Date>
        public void SetSexualOrientation()
        {
            // Applies the same rules as SetGenderIdentity to SexualOrientationId and the
            // orientation lists.
            SexualOrientationId = IsAdd ? "" : "@";
            if (IsDtaSO)
            {
                SexualOrientationId = CompleteSexualOrientationList.Where(x => x.Code == "ASKU").FirstOrDefault().Id;
                return;
            }

            if (IsUnknownSO)
            {
                // Unknown wins over any selection. In add mode with the flag set and entries
                // chosen, the result is still just the UNK entry's id.
                SexualOrientationId = CompleteSexualOrientationList.Where(x => x.Code == "UNK").FirstOrDefault().Id;
                return;
            }
            if (SelectedSexualOrientationList != null && SelectedSexualOrientationList.Any())
            {
                SexualOrientationId = string.Join("^", (SelectedSexualOrientationList.Select(x => x.Id).ToArray()));
            }
            if (IsOtherSO)
            {
                // Worked example: add mode with no selection and Other checked starts from "", so
                // the result is the OTH id alone. With selection 5, it becomes "5^" followed by
                // the OTH id.
                SexualOrientationId = (SexualOrientationId == "@" || string.IsNullOrEmpty(SexualOrientationId)) ? CompleteSexualOrientationList.Where(x => x.Code == "OTH").FirstOrDefault()?.Id : SexualOrientationId + "^" + CompleteSexualOrientationList.Where(x => x.Code == "OTH").FirstOrDefault()?.Id;
            }
        }
        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <returns> IMessage </returns>
        /// <Date>07/09/2016</Date>
        public IMessage GetMessage()
        {
            // The order of checks decides the message type. In add mode all four Show flags are
            // also true, so IsAdd must be tested first or a pronouns-only message would be
            // returned.
            if (IsAdd)
            {
                ChangeMessage = new SetSogi();
                // Both id strings are rebuilt before Mapper.Map copies this view model into the
                // new message, so the mapping sees the current selections rather than the values
                // loaded at start.
                SetGenderIdentity();
                SetSexualOrientation();
                Mapper.Map(this, ChangeMessage);
                return ChangeMessage;
            }
            if (ShowPronouns)
            {
                // Pronoun and legal sex messages need no derivation step. Their ids are kept in
                // step by the PronounsIdd and LegalSexIdd setters.
                PMessage = new ChangePronouns();
                Mapper.Map(this, PMessage);
                return PMessage;
            }
            if (ShowLegalSex)
            {
                LSMessage = new ChangeLegalSex();
                Mapper.Map(this, LSMessage);
                return LSMessage;
            }
            if (ShowGenderIdentity)
            {
                GIMessage = new ChangeGenderIdentity();
                // Only the section being edited has its id string rebuilt. The sexual orientation
                // id is left as loaded.
                SetGenderIdentity();
                Mapper.Map(this, GIMessage);
                return GIMessage;
            }
            if (ShowSexualOrientation)
            {
                SOMessage = new ChangeSexualOrientation();
                SetSexualOrientation();
                Mapper.Map(this, SOMessage);
                return SOMessage;
            }
            // Reached when no Show flag is set, as in the fallback branch of Initialize.
            // ExecuteDefaultCommand then stops without sending.
            return null;
        }
        /// <summary>
        /// Triggers when Prism framework initiates. This method is executed after the constructor.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <Date>07/09/2016</Date>
        public override void Initialize(NavigationContext navigationContext)
        {
            // The base initialization runs first. The code below relies on members such as
            // PatientId, DataQueryService and PatientWorkspaceService.
            base.Initialize(navigationContext);
            IsBusy = true;

            // A chained assignment runs right to left. IsUnknownSO, IsDtaSO, IsUnknownGI and
            // IsDtaGI are cleared first, and their setters turn IsDtaUnkSO and IsDtaUnk on. Those
            // two sit further left, so they are assigned false afterwards and every flag ends
            // false.
            ShowPronouns = ShowLegalSex = ShowGenderIdentity = ShowSexualOrientation = IsAdd = IsDtaUnk = IsOtherGI = IsOtherSO = IsDtaUnkSO = IsDtaGI = IsUnknownGI = IsDtaSO = IsUnknownSO = false;
            // The profile stream is shared by every branch. The eligibility stream is used only by
            // the legal sex and add branches, and each emission keeps modifiers whose Code
            // contains an upper-case "S", since string.Contains is case-sensitive.
            var demogrphics = DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", PatientId, true, 5);
            var Eligibility = DataQueryService.GetCachedDataItems<EligibilityModifiers>("EligibilityModifier/Search", "~all", false, 480)
                .Select(x => x.Where(y => y.Code.Contains("S")));

            // Nothing is loaded unless the patient has an open banner tile. Otherwise only the
            // busy flag, the focus flags and the date bounds below are applied.
            var bannerDict = PatientWorkspaceService.OpenPatientTiles;
            if (bannerDict.ContainsKey(PatientId))
            {
                // The first non-empty parameter, checked in the order pronouns, legal sex, gender
                // identity, sexual orientation and add, picks the branch. Only that branch's
                // sources are subscribed.
                if (navigationContext.Parameters != null && !string.IsNullOrEmpty(navigationContext.Parameters["PatientPronounsId"]))
                {
                    SogiEditDisplay = "Pronouns";
                    // CombineLatest emits once every source has produced a value and completes
                    // only when all sources complete. The completion handler therefore sees the
                    // last list and profile assigned in onNext.
                    Observable.CombineLatest<object>(Ref.Pronouns, demogrphics)
                        .Subscribe(
                        xlist =>
                        {                            
                            PronounsList = xlist[0] as List<ReferenceData>;
                            // Assigning Demographics runs its setter, which derives the id strings
                            // and maps the profile onto this view model.
                            Demographics = xlist[1] as PatientsProfile;
                        },
                        () =>
                        {
                            ShowPronouns = true;
                            if (Demographics != null && Demographics.Pronouns != null)
                            {
                                // Going through PronounsIdd also sets PronounsId and works out
                                // IsOtherPronoun against PronounsList, which onNext has already
                                // filled.
                                PronounsIdd = Demographics.Pronouns.Id;
                                PronounsOther = Demographics.PronounsOther;
                            }
                        });
                }
                else if (navigationContext.Parameters != null && !string.IsNullOrEmpty(navigationContext.Parameters["PatientLegalSexId"]))
                {
                    SogiEditDisplay = "Legal Sex";
                    Observable.CombineLatest<object>(Ref.LegalSex, Eligibility, demogrphics)
                        .Subscribe(
                        xlist =>
                        {
                            LegalSexList = xlist[0] as List<ReferenceData>;
                            // The filtered eligibility sequence is copied into a list. The
                            // LegalDocumentList setter then validates.
                            LegalDocumentList = (xlist[1] as IEnumerable<EligibilityModifiers>).ToList();
                            Demographics = xlist[2] as PatientsProfile;
                        },
                        () =>
                        {
                            ShowLegalSex = true;
                            if (Demographics != null && Demographics?.LegalSexDetails.Any() == true)
                            {
                                if (!string.IsNullOrEmpty(navigationContext.Parameters["PatientLegalSexId"]))
                                {
                                    // The detail shown is the one whose ID equals the
                                    // PatientLegalSexId parameter. First throws
                                    // InvalidOperationException if the profile has no such detail.
                                    this.LegalSex = Demographics.LegalSexDetails.Where(x => x.ID == (navigationContext.Parameters["PatientLegalSexId"]).ToString()).First();
                                }
                                else
                                {
                                    this.LegalSex = Demographics.LegalSexDetails?.Where(x => x.Name != null).OrderByDescending(y => y.EffectiveDate).First();
                                }
                                if (LegalSex != null && LegalSex.Name != null)
                                {
                                    // Copies the detail into the edit fields. LegalSexIdd also
                                    // writes LegalSexId, and a detail without a source gives
                                    // LegalDocumentId the value long.MinValue.
                                    LegalSexId = LegalSexIdd = LegalSex.Name.Id;
                                    LegalDocumentId = LegalSex.Source?.ID ?? long.MinValue;
                                    DateEnteredLS = LegalSex.DateEntered;
                                    EffectiveDateLS = LegalSex.EffectiveDate;
                                }
                            }
                        });

                }
                else if (navigationContext.Parameters != null && !string.IsNullOrEmpty(navigationContext.Parameters["PatientGenderIdentityId"]))
                {
                    SogiEditDisplay = "Gender Identity";
                    Observable.CombineLatest<object>(Ref.GenderIdentity, demogrphics)
                        .Subscribe(
                        xlist =>
                        {
                            // Both properties start as the same list instance. GenderIdentityList
                            // is later replaced by a filtered copy, so the complete list keeps the
                            // special entries.
                            GenderIdentityList = CompleteGenderIdentityList = xlist[0] as List<ReferenceData>;
                            Demographics = xlist[1] as PatientsProfile;
                        },
                        () =>
                        {
                            GIListText = "";
                            // IsDtaUnk is set to true before the profile is read. The loop below
                            // turns it off through IsDtaGI or IsUnknownGI when a stored entry has
                            // one of those codes.
                            ShowGenderIdentity = IsDtaUnk = true;
                            if (IsDtaGI || IsUnknownGI)
                            {
                                IsDtaUnk = false;
                            }
                            if (Demographics != null && Demographics.GenderIdentities != null && Demographics.GenderIdentities?.Any() == true)
                            {
                                // The edit fields are filled only when the profile has at least
                                // one gender identity. The id string comes from the navigation
                                // parameter rather than being rebuilt.
                                GenderIdentityId = navigationContext.Parameters["PatientGenderIdentityId"];
                                // The labels for the three special choices come from the complete
                                // list, so each lookup needs its code to be present there.
                                OtherGI = CompleteGenderIdentityList.Where(x => x.Code == "OTH").FirstOrDefault().Name;
                                DtaGI = CompleteGenderIdentityList.Where(x => x.Code == "ASKU").FirstOrDefault().Name;
                                UnknownGI = CompleteGenderIdentityList.Where(x => x.Code == "UNK").FirstOrDefault().Name;
                                // Keeps entries whose code matches a complete-list entry not coded
                                // UNK, ASKU or OTH. For example, codes A, B, OTH and UNK give A
                                // and B.
                                GenderIdentityList = GenderIdentityList.Where(x => CompleteGenderIdentityList.FirstOrDefault(y => x.Code == y.Code && y.Code != "UNK" && y.Code != "ASKU" && y.Code != "OTH") != null).ToList();
                                ObservableCollection<ReferenceData> SelectedGenderIdentityListTemp = new ObservableCollection<ReferenceData>();
                                // Each stored identity is routed by code, and order matters.
                                // Stored [OTH, ASKU] ends with IsOtherGI false because IsDtaGI
                                // clears it, while [ASKU, OTH] ends with both flags true.
                                foreach (GenderIdentities item in Demographics.GenderIdentities)
                                {
                                    if (item.Name.Code == "ASKU")
                                    {
                                        IsDtaGI = true;
                                    }
                                    else if (item.Name.Code == "UNK")
                                    {
                                        IsUnknownGI = true;
                                    }
                                    else if (item.Name.Code == "OTH")
                                    {
                                        IsOtherGI = true;
                                        // The Other text comes from the first stored OTH entry.
                                        // Assigning it runs GIOther's validation.
                                        GIOther = Demographics.GenderIdentities.Where(x => x.Name.Code == "OTH").FirstOrDefault().Other;
                                    }
                                    else
                                        SelectedGenderIdentityListTemp.Add(GenderIdentityList.First(x => x.Id == item.Name.Id));
                                }
                                // The temporary collection is copied into the existing
                                // SelectedGenderIdentityList, so the instance created in the
                                // constructor is kept. A stored regular id absent from the
                                // filtered list makes First throw earlier.
                                SelectedGenderIdentityList.Clear();
                                SelectedGenderIdentityList.AddRange(SelectedGenderIdentityListTemp);
                            }
                        });
                }
                else if (navigationContext.Parameters != null && !string.IsNullOrEmpty(navigationContext.Parameters["PatientSexualOrientationId"]))
                {
                    SogiEditDisplay = "Sexual Orientation";
                    Observable.CombineLatest<object>(Ref.SexualOrientation, demogrphics)
                        .Subscribe(
                        xlist =>
                        {
                            // Both properties share one list at first. The completion handler
                            // replaces SexualOrientationList with a filtered copy.
                            SexualOrientationList = CompleteSexualOrientationList = xlist[0] as List<ReferenceData>;
                            Demographics = xlist[1] as PatientsProfile;
                        },
                        () =>
                        {
                            SOListText = "";
                            // IsDtaUnkSO is turned on before the profile is read. IsDtaSO or
                            // IsUnknownSO turn it off in the loop when a stored entry carries ASKU
                            // or UNK.
                            ShowSexualOrientation = IsDtaUnkSO = true;
                            if (IsDtaSO || IsUnknownSO)
                            {
                                IsDtaUnkSO = false;
                            }
                            if (Demographics != null && Demographics.SexualOrientations != null && Demographics.SexualOrientations?.Any() == true)
                            {
                                // The edit fields are filled only when at least one orientation is
                                // stored, and the id string is taken from the navigation
                                // parameter.
                                SexualOrientationId = navigationContext.Parameters["PatientSexualOrientationId"];
                                OtherSO = CompleteSexualOrientationList.Where(x => x.Code == "OTH").FirstOrDefault().Name;
                                DtaSO = CompleteSexualOrientationList.Where(x => x.Code == "ASKU").FirstOrDefault().Name;
                                UnknownSO = CompleteSexualOrientationList.Where(x => x.Code == "UNK").FirstOrDefault().Name;
                                // Removes the UNK, ASKU and OTH entries from the selectable list.
                                // CompleteSexualOrientationList keeps them for the label lookups
                                // above and for SetSexualOrientation.
                                SexualOrientationList = SexualOrientationList.Where(x => CompleteSexualOrientationList.FirstOrDefault(y => x.Code == y.Code && y.Code != "UNK" && y.Code != "ASKU" && y.Code != "OTH") != null).ToList();
                                ObservableCollection<ReferenceData> SelectedSexualOrientationListTemp = new ObservableCollection<ReferenceData>();
                                // The routing matches the gender identity loop. A later ASKU or
                                // UNK entry clears IsOtherSO, and any other code must exist in the
                                // filtered list or First throws.
                                foreach (SexualOrientations item in Demographics.SexualOrientations)
                                {
                                    if (item.Name.Code == "ASKU")
                                    {
                                        IsDtaSO = true;
                                    }
                                    else if (item.Name.Code == "UNK")
                                    {
                                        IsUnknownSO = true;
                                    }
                                    else if (item.Name.Code == "OTH")
                                    {
                                        IsOtherSO = true;
                                        SOOther = Demographics.SexualOrientations.Where(x => x.Name.Code == "OTH").FirstOrDefault().Other;
                                    }
                                    else
                                        SelectedSexualOrientationListTemp.Add(SexualOrientationList.First(x => x.Id == item.Name.Id));
                                }
                                SelectedSexualOrientationList.Clear();
                                // Unlike the gender identity branch, the collection instance
                                // itself is replaced and a change notification is raised for
                                // SelectedSexualOrientationList. The Clear above acts on the old
                                // instance.
                                SelectedSexualOrientationList = SelectedSexualOrientationListTemp;
                            }
                        });

                }
                else if (navigationContext.Parameters != null && !string.IsNullOrEmpty(navigationContext.Parameters["PatientAddSogi"]))
                {
                    // IsAdd is set before subscribing, so GetMessage builds a SetSogi message and
                    // the Set methods start their id strings from "".
                    IsAdd = true;
                    GIListText = "Gender Identity";
                    SOListText = "Sexual Orientation";
                    SogiEditDisplay = "Sexual Orientation/Gender Identity";
                    // Six sources are combined, and their positions in xlist fix the casts below.
                    Observable.CombineLatest<object>(Ref.Pronouns, Ref.LegalSex, Ref.GenderIdentity, Ref.SexualOrientation, Eligibility, demogrphics)
                        .Subscribe(
                        xlist =>
                        {
                            PronounsList = xlist[0] as List<ReferenceData>;                            
                            LegalSexList = xlist[1] as List<ReferenceData>;
                            GenderIdentityList = CompleteGenderIdentityList = xlist[2] as List<ReferenceData>;
                            SexualOrientationList = CompleteSexualOrientationList = xlist[3] as List<ReferenceData>;
                            LegalDocumentList = (xlist[4] as IEnumerable<EligibilityModifiers>).ToList();
                            Demographics = xlist[5] as PatientsProfile;
                            // The dates are assigned after Demographics so that today replaces the
                            // entry dates its setter took from the stored profile. This repeats on
                            // every emission, as does clearing EffectiveDateLS.
                            DateEnteredGI = DateEnteredLS = DateEnteredSO = DateTime.Today;
                            EffectiveDateLS = null;
                        },
                        () =>
                        {
                            // All four sections are shown. The special labels and the filtered
                            // lists are derived only when the complete lists were loaded and are
                            // not empty.
                            ShowPronouns = ShowLegalSex = ShowGenderIdentity = ShowSexualOrientation = IsDtaUnk = IsDtaUnkSO = true;
                            if (CompleteGenderIdentityList != null && CompleteGenderIdentityList.Any())
                            {
                                OtherGI = CompleteGenderIdentityList.Where(x => x.Code == "OTH").FirstOrDefault().Name;
                                DtaGI = CompleteGenderIdentityList.Where(x => x.Code == "ASKU").FirstOrDefault().Name;
                                UnknownGI = CompleteGenderIdentityList.Where(x => x.Code == "UNK").FirstOrDefault().Name;
                                GenderIdentityList = GenderIdentityList.Where(gi => CompleteGenderIdentityList.FirstOrDefault(x => gi.Code == x.Code && x.Code != "UNK" && x.Code != "ASKU" && x.Code != "OTH") != null).ToList();
                            }
                            if (CompleteSexualOrientationList != null && CompleteSexualOrientationList.Any())
                            {
                                OtherSO = CompleteSexualOrientationList.Where(x => x.Code == "OTH").FirstOrDefault().Name;
                                DtaSO = CompleteSexualOrientationList.Where(x => x.Code == "ASKU").FirstOrDefault().Name;
                                UnknownSO = CompleteSexualOrientationList.Where(x => x.Code == "UNK").FirstOrDefault().Name;
                                SexualOrientationList = SexualOrientationList.Where(so => CompleteSexualOrientationList.FirstOrDefault(x => so.Code == x.Code && x.Code != "UNK" && x.Code != "ASKU" && x.Code != "OTH") != null).ToList();
                            }
                        });
                }
                else
                {
                    // With no recognised parameter, only the heading is set and no data is loaded.
                    // GetMessage will then return null because every Show flag is still false.
                    SogiEditDisplay = "Sexual Orientation/Gender Identity";
                }

            }

            // Cleared as soon as the subscriptions are set up, without waiting for their
            // completion handlers.
            IsBusy = false;

            BeginDirtyTracking();

            SetSecondaryFocus = false;
            SetDefaultFocus = true;

            // Reads the banner again from the dictionary captured earlier. It is null when the
            // patient has no open tile.
            PatientBanner Banner = bannerDict.ContainsKey(PatientId) ? bannerDict[PatientId] : null;
            if (Banner != null)
            {
                MinDateValue = Banner.DateOfBirth;
            }
            // When there is no banner, or its birth date is DateTime.MinValue, a fixed early date
            // becomes the lower bound instead.
            if (MinDateValue == DateTime.MinValue)
            {
                MinDateValue = new DateTime(1870, 12, 31);
            }
        }
        #endregion Methods
    }
}
