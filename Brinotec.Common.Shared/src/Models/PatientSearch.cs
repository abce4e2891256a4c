/*
 * Holds one patient record as bindable properties, each setter storing its field and raising
 * PropertyChanged with that property's name. Two read-only display properties build labels from
 * the name fields by appending the preferred name with an asterisk. RecordIsActive judges a record
 * by whether it has a health record number. ConvertToPatientBanner copies the current values into
 * a new PatientBanner, wrapping the plain eligibility, provider and sex strings in small objects.
 */
using System;
using System.ComponentModel;

namespace Brinotec.Common.Models
{
    public class PatientSearch: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields are written only by the matching setters, so any change made through a
        /// property raises a notification, while the conversion method reads the sex field
        /// directly.
        /// </summary>
        private string id;
        private string name;
        private string actualName;
        private string preferredName;
        /// <summary>
        /// Non-nullable, so it reads as DateTime.MinValue until assigned, whereas dateOfDeath stays
        /// null when no date is set.
        /// </summary>
        private DateTime dateOfBirth;
        private DateTime? dateOfDeath;
        private string socialSecurityNumber;
        private string sex;
        private string sexId;
        private string eligibilityStatus;
        private string printableSsn;
        /// <summary>
        /// Three states: true, false, or null when veteran status was never set.
        /// </summary>
        private bool? isVeteran;
        private string healthRecordNumber;
        private string healthRecordStatus;
        private DateTime dateOfLastUpdate;
        private string ssnVerificationStatus;
        private string lastUpdatedBy;
        private string primaryCareProvider;
        private string residencePhone;
        private long? currentAdmissionId;
        private string wardLocation;

        public virtual string ID
        {
            get { return id; }
            set
            {
                // Setters assign first and then notify, with no equality check, so handlers read
                // the new value and fire even when the same value is assigned again.
                id = value;
                RaisePropertyChanged("ID");
            }
        }

        public virtual string Name
        {
            get
            {
                // Null is returned as String.Empty, so callers such as DisplayName can call
                // methods on Name without a null check.
                return String.IsNullOrEmpty(name) ? String.Empty : name;
            }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }                                                             
        }

        public virtual string ActualName
        {
            get { return actualName; }
            set
            {
                actualName = value;
                RaisePropertyChanged("ActualName");
            }
        }

        public virtual string PreferredName
        {
            get { return preferredName; }
            set
            {
                preferredName = value;
                RaisePropertyChanged("PreferredName");
            }
        }

        public virtual string DisplayActualName
        {
            get
            {
                // With ActualName "Smith, John" and PreferredName "Jack" this yields "Smith, John
                // - Jack*", and with no preferred name just "Smith, John". If ActualName is null,
                // the concatenation treats it as empty and gives " - Jack*".
                return string.IsNullOrEmpty(PreferredName) ? ActualName : ActualName + " - " + PreferredName + "*";
            }
        }

        public virtual string DisplayName
        {
            get
            {
                // The suffix is added only when Name is non-empty, equals ActualName exactly
                // (ordinal, case-sensitive) and a preferred name exists. Name "Smith, John",
                // ActualName "Smith, John", PreferredName "Jack" gives "Smith, John - Jack*",
                // while ActualName "SMITH, JOHN" gives plain "Smith, John". Changing Name,
                // ActualName or PreferredName raises only that property's own name.
                return string.IsNullOrEmpty(Name) || !Name.Equals(ActualName) || String.IsNullOrEmpty(PreferredName)
                           ? Name
                           : Name + " - " + PreferredName + "*";
            }
        }

        public virtual DateTime DateOfBirth
        {
            get { return dateOfBirth; }
            set
            {
                dateOfBirth = value;
                RaisePropertyChanged("DateOfBirth");
            }
        }

        public virtual DateTime? DateOfDeath
        {
            get { return dateOfDeath; }
            set
            {
                dateOfDeath = value;
                RaisePropertyChanged("DateOfDeath");
            }
        }

        public virtual string SocialSecurityNumber
        {
            get { return socialSecurityNumber; }
            set
            {
                socialSecurityNumber = value;
                RaisePropertyChanged("SocialSecurityNumber");
            }
        }

        public virtual string Sex
        {
            get { return sex; }
            set
            {
                sex = value;
                RaisePropertyChanged("Sex");
            }
        }

        public virtual string SexId
        {
            get { return sexId; }
            set
            {
                sexId = value;
                RaisePropertyChanged("SexId");
            }
        }

        public virtual string EligibilityStatus
        {
            get { return eligibilityStatus; }
            set
            {
                eligibilityStatus = value;
                RaisePropertyChanged("EligibilityStatus");
            }
        }

        public virtual string PrintableSsn
        {
            get { return printableSsn; }
            set
            {
                printableSsn = value;
                RaisePropertyChanged("PrintableSsn");
            }
        }

        public virtual bool? IsVeteran
        {
            get { return isVeteran; }
            set
            {
                isVeteran = value;
                RaisePropertyChanged("IsVeteran");
            }

        }

        public virtual string HealthRecordNumber
        {
            get { return healthRecordNumber; }
            set
            {
                healthRecordNumber = value;
                RaisePropertyChanged("HealthRecordNumber");
            }
        }

        public virtual string HealthRecordStatus
        {
            get { return healthRecordStatus; }
            set
            {
                healthRecordStatus = value;
                RaisePropertyChanged("HealthRecordStatus");
            }
        }

        public virtual DateTime DateOfLastUpdate
        {
            get { return dateOfLastUpdate; }
            set
            {
                dateOfLastUpdate = value;
                RaisePropertyChanged("DateOfLastUpdate");
            }
        }

        public virtual string SsnVerificationStatus
        {
            get { return ssnVerificationStatus; }
            set
            {
                ssnVerificationStatus = value;
                RaisePropertyChanged("SsnVerificationStatus");
            }
        }

        public virtual string LastUpdatedBy
        {
            get { return lastUpdatedBy; }
            set
            {
                lastUpdatedBy = value;
                RaisePropertyChanged("LastUpdatedBy");
            }
        }

        public virtual string PrimaryCareProvider
        {
            get { return primaryCareProvider; }
            set
            {
                primaryCareProvider = value;
                RaisePropertyChanged("PrimaryCareProvider");
            }
        }

        public virtual string ResidencePhone
        {
            get { return residencePhone; }
            set
            {
                residencePhone = value;
                RaisePropertyChanged("ResidencePhone");
            }
        }

        public virtual long? CurrentAdmissionId
        {
            get { return currentAdmissionId; }
            set
            {
                currentAdmissionId = value;
                RaisePropertyChanged("CurrentAdmissionId");
            }
        }

        public virtual string WardLocation
        {
            get { return wardLocation; }
            set
            {
                wardLocation = value;
                RaisePropertyChanged("WardLocation");
            }
        }

        /// <summary>
        /// Returns true exactly when HealthRecordNumber is neither null nor empty; the facility
        /// argument takes no part in the result.
        /// </summary>
        public virtual bool RecordIsActive(string facility)
        {
            return ! string.IsNullOrEmpty(HealthRecordNumber);
        }

        public virtual PatientBanner ConvertToPatientBanner()
        {
            // Builds a new banner from the current values. Because it reads through the Name
            // getter, a null name arrives as String.Empty. EligibilityStatus and
            // PrimaryCareProvider become objects with only Name set, and Sex is built from SexId
            // and the sex field.
            return new PatientBanner
                {
                    ID = ID,
                    ActualName = ActualName,
                    PreferredName = PreferredName,
                    DateOfBirth = DateOfBirth,
                    DateOfDeath = DateOfDeath,
                    DateOfLastUpdate = DateOfLastUpdate,
                    EligibilityStatus = new PatientEligibility {Name = EligibilityStatus},
                    HealthRecordNumber = HealthRecordNumber,
                    HealthRecordStatus = HealthRecordStatus,
                    IsVeteran = IsVeteran,
                    LastUpdatedBy = LastUpdatedBy,
                    Name = Name,
                    PrimaryCareProvider = new Person {Name = PrimaryCareProvider},
                    PrintableSsn = PrintableSsn,
                    ResidencePhone = ResidencePhone,
                    Sex = new Sex {Id = SexId, Name = sex},
                    SocialSecurityNumber = SocialSecurityNumber,
                    SsnVerificationStatus = SsnVerificationStatus,
                    CurrentAdmissionId = CurrentAdmissionId,
                    WardLocation = WardLocation
                };
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            // The event is null when nothing has subscribed, so the check prevents a
            // NullReferenceException on an unobserved instance. The handler is read twice, so a
            // handler removed on another thread between the check and the call could still leave
            // it null.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
