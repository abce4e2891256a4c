/*
 * Holds a patient's banner summary as a bindable model: each setter stores its field and then
 * raises PropertyChanged with the property's name, so a bound view refreshes after every
 * assignment. The status checks read the single HealthRecordNumber and HealthRecordStatus pair and
 * the per-facility HealthRecordNumbers list against a facility id. Update copies another banner in
 * through the setters, then picks this facility's number from the copied list, and SetHRN turns a
 * status id into display text.
 */
namespace Brinotec.Common.Models
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using FluentDateTime;
	using System.ComponentModel;

	public class PatientBanner : Model<string>, INotifyPropertyChanged
	{
		string name;
		string displayName;
		string actualName;
		string preferredName;
		DateTime dateOfBirth;
		DateTime? dateOfDeath;
		string socialSecurityNumber;
		Sex sex;
		PatientEligibility eligibilityStatus;
		string printableSsn;
		bool? isVeteran;
		string healthRecordNumber;
		string healthRecordStatus;
		DateTime dateOfLastUpdate;
		string ssnVerificationStatus;
		bool rhi;
		bool sensitive;
		bool hasFlags;
		IList<HealthRecordNumber> healthRecordNumbers;
		string lastUpdatedBy;
		Person primaryCareProvider;
		string residencePhone;
		Condition condition;
		long? currentAdmissionId;
		string wardLocation;
		string mbiNumber;

		/// <summary>
		/// Starts with an empty list so that HealthRecordNumbers, which calls ToList on the field,
		/// and the checks that call Any on it work on a fresh instance.
		/// </summary>
		public PatientBanner()
		{
			healthRecordNumbers = new List<HealthRecordNumber>();
		}

		public string Name
		{
			get { return name; }
			set { 
				name = value; 
				RaisePropertyChanged("Name"); 
			}
		}

		public string DisplayName
		{
			// Derived from the two name fields: actual name "A" with preferred name "B" gives "A -
			// B*", and a null or empty preferred name gives just "A". The value stored by the
			// setter is not what this returns.
			get {
				if (!string.IsNullOrEmpty (preferredName)) {
					return actualName + " - " + preferredName + "*";
				}
				return actualName;
			}
			set {
				displayName = value; 
				RaisePropertyChanged("DisplayName");
			}
		}

		public string ActualName
		{
			get { return actualName; }
			set { 
				actualName = value; 
				RaisePropertyChanged("ActualName");
			}
		}

		public string PreferredName
		{
			get { return preferredName; }
			set {
				preferredName = value;
				RaisePropertyChanged("PreferredName");
			}
		}

		public DateTime DateOfBirth
		{
			get { return dateOfBirth; }
			set {
				dateOfBirth = value;
				RaisePropertyChanged("DateOfBirth");
			}
		}

		public DateTime? DateOfDeath
		{
			get { return dateOfDeath; }
			set {
				dateOfDeath = value;
				RaisePropertyChanged("DateOfDeath");
			}
		}

		public string SocialSecurityNumber
		{
			get { return socialSecurityNumber; }
			set
			{
				socialSecurityNumber = value;
				RaisePropertyChanged("SocialSecurityNumber");
			}
		}

		public Sex Sex
		{
			get { return sex; }
			set
			{
				sex = value;
				RaisePropertyChanged("Sex");
			}
		}

		public PatientEligibility EligibilityStatus
		{
			get { return eligibilityStatus; }
			set
			{
				eligibilityStatus = value;
				RaisePropertyChanged("EligibilityStatus");
			}
		}

		public string PrintableSsn
		{
			get { return printableSsn; }
			set
			{
				printableSsn = value;
				RaisePropertyChanged("PrintableSsn");
			}
		}

		public bool? IsVeteran
		{
			get { return isVeteran; }
			set
			{
				isVeteran = value;
				RaisePropertyChanged("IsVeteran");
			}
		}

		public string HealthRecordNumber
		{
			get { return healthRecordNumber; }
			set
			{
				healthRecordNumber = value;
				RaisePropertyChanged("HealthRecordNumber");
			}
		}

		public string HealthRecordStatus
		{
			get { return healthRecordStatus; }
			set
			{
				healthRecordStatus = value;
				RaisePropertyChanged("HealthRecordStatus");
			}
		}

		public DateTime DateOfLastUpdate
		{
			get { return dateOfLastUpdate; }
			set
			{
				dateOfLastUpdate = value;
				RaisePropertyChanged("DateOfLastUpdate");
			}
		}

		public string SsnVerificationStatus
		{
			get { return ssnVerificationStatus; }
			set
			{
				ssnVerificationStatus = value;
				RaisePropertyChanged("SsnVerificationStatus");
			}
		}

		public bool Rhi
		{
			get { return rhi; }
			set
			{
				rhi = value;
				RaisePropertyChanged("Rhi");
			}
		}

		public bool Sensitive
		{
			get { return sensitive; }
			set
			{
				sensitive = value;
				RaisePropertyChanged("Sensitive");
			}
		}

		public bool HasFlags
		{
			get { return hasFlags; }
			set
			{
				hasFlags = value;
				RaisePropertyChanged("HasFlags");
			}
		}

		public List<HealthRecordNumber> HealthRecordNumbers
		{
			// Returns a new list on each read, so adding to or removing from the result leaves the
			// banner unchanged; assign through the setter instead.
			get { return healthRecordNumbers.ToList(); }
			set
			{
				healthRecordNumbers = value;
				RaisePropertyChanged("HealthRecordNumbers");
			}
		}

		public string LastUpdatedBy
		{
			get { return lastUpdatedBy; }
			set
			{
				lastUpdatedBy = value;
				RaisePropertyChanged("LastUpdatedBy");
			}
		}

		public Person PrimaryCareProvider
		{
			get { return primaryCareProvider; }
			set
			{
				primaryCareProvider = value;
				RaisePropertyChanged("PrimaryCareProvider");
			}
		}

		public string ResidencePhone
		{
			get { return residencePhone; }
			set
			{
				residencePhone = value;
				RaisePropertyChanged("ResidencePhone");
			}
		}

		public Condition Condition
		{
			get { return condition; }
			set
			{
				condition = value;
				RaisePropertyChanged("Condition");
			}
		}

		public long? CurrentAdmissionId
		{
			get { return currentAdmissionId; }
			set
			{
				currentAdmissionId = value;
				RaisePropertyChanged("CurrentAdmissionId");
			}
		}

		public string WardLocation
		{
			get { return wardLocation; }
			set
			{
				wardLocation = value;
				RaisePropertyChanged("WardLocation");
			}
		}
	    public string MbiNumber
	    {
	        get { return mbiNumber; }
            set
            {
                mbiNumber = value;
                RaisePropertyChanged("MbiNumber");
            }
	    }

	    /// <summary>
	    /// Requires no date of death and a last update within the last years years, or none
	    /// recorded. Then a set HealthRecordNumber decides by its status; without one, this
	    /// facility needs an entry in the list with no status.
	    /// </summary>
	    public virtual bool RecordIsActive(string facility, int years = 3)
		{
			// With years 3, a last update four years ago is not after the cutoff of today minus
			// three years and gives false; default(DateTime) counts as unrecorded and passes.
			if (!DateOfDeath.HasValue && (DateOfLastUpdate.IsAfter(DateTime.Today.AddYears( -years) ) || DateOfLastUpdate == default(DateTime) ))
			{
				if (!string.IsNullOrEmpty( HealthRecordNumber ))
				{
					if ( string.IsNullOrEmpty( HealthRecordStatus ))
					{
						return true;
					}
					// ToUpper makes the match case-insensitive, so "Inactive" and "Deleted" from
					// SetHRN are caught; "Merged" and any other text fall through to true.
					switch(HealthRecordStatus.ToUpper())
					{
						case "INACTIVE":
							return false;
						case "INACTIVATED":
						case "DELETED":
							return false;
						
					}
					return true;
				}

				return (HealthRecordNumbers.Any(x => x.Facility.Id == facility && x.Status == null));
			}

			return false;
		}

		/// <summary>
		/// Not the negation of RecordIsActive: date of death and the single HealthRecordNumber are
		/// ignored. A last update older than years (default 20) counts as inactive outright;
		/// otherwise only an entry for this facility carrying a status does.
		/// </summary>
		public virtual bool RecordIsInActive(string facility, int years = 20)
		{
			if ( (DateOfLastUpdate.IsAfter(DateTime.Today.AddYears(-years)) || DateOfLastUpdate == default(DateTime)))
			{
				if ( HealthRecordNumbers != null)
				{
					return  (HealthRecordNumbers.Any(x => x.Facility.Id == facility && x.Status != null));
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// A non-empty list alone decides, by whether an entry belongs to facility; only an empty
		/// list falls back to whether the single HealthRecordNumber is set.
		/// </summary>
		public virtual bool IsRegistered(string facility)
		{
			if (HealthRecordNumbers.Any())
			{
				return (HealthRecordNumbers.Any(x => x.Facility.Id == facility));
			}
			return !string.IsNullOrEmpty(this.HealthRecordNumber);
		}
		
		/// <summary>
		/// Every copied value goes through its setter and raises PropertyChanged. DateOfDeath,
		/// ResidencePhone, Condition and CurrentAdmissionId are not copied, and a null
		/// updatedPatient changes nothing.
		/// </summary>
		public void Update(PatientBanner updatedPatient, string facilityId)
		{
			if (updatedPatient != null )
			{
				Name = updatedPatient.Name;
				ActualName = updatedPatient.ActualName;
				PreferredName = updatedPatient.preferredName;
				DisplayName = updatedPatient.DisplayName;
				DateOfBirth = updatedPatient.DateOfBirth;
				SocialSecurityNumber = updatedPatient.SocialSecurityNumber;
				Sex = updatedPatient.Sex;
				EligibilityStatus = updatedPatient.EligibilityStatus;
				PrintableSsn = updatedPatient.PrintableSsn;
				IsVeteran = updatedPatient.IsVeteran;
				DateOfLastUpdate = updatedPatient.DateOfLastUpdate;
				SsnVerificationStatus = updatedPatient.SsnVerificationStatus;
				Rhi = updatedPatient.Rhi;
				Sensitive = updatedPatient.Sensitive;
				HealthRecordNumbers = updatedPatient.HealthRecordNumbers;
				PrimaryCareProvider = updatedPatient.PrimaryCareProvider;
				HasFlags = updatedPatient.HasFlags;
				WardLocation = updatedPatient.WardLocation;
				MbiNumber = updatedPatient.MbiNumber;
					
				// Searches the list just copied; the first entry for facilityId supplies number
				// and status name, and with no match the previous HealthRecordNumber and
				// HealthRecordStatus stay.
				var hrn = (from x in HealthRecordNumbers where x.Facility.Id == facilityId select x).FirstOrDefault();
				if ( hrn != null )
				{
					HealthRecordNumber = hrn.RecordNumber;
					HealthRecordStatus = (hrn.Status != null ? hrn.Status.Name : null);
				};

				// An empty string is stored as null.
				LastUpdatedBy = string.IsNullOrEmpty(updatedPatient.LastUpdatedBy) ? null : updatedPatient.LastUpdatedBy;
			}
		}

		/// <summary>
		/// Related objects are reduced to their Name, or null when absent; PreferredName, the
		/// flags, the record list, Condition and MbiNumber are not carried over.
		/// </summary>
		public PatientSearch ConvertToPatientSearch()
		{
			return new PatientSearch
			{
				ID = ID,
				ActualName = ActualName,
				DateOfBirth = DateOfBirth,
				DateOfDeath = DateOfDeath,
				DateOfLastUpdate = DateOfLastUpdate,
				EligibilityStatus = (EligibilityStatus != null ? EligibilityStatus.Name : null),
				HealthRecordNumber = HealthRecordNumber,
				HealthRecordStatus = HealthRecordStatus,
				IsVeteran = IsVeteran,
				LastUpdatedBy = LastUpdatedBy,
				Name = Name,
				PrimaryCareProvider = PrimaryCareProvider != null ? PrimaryCareProvider.Name : null,
				PrintableSsn = PrintableSsn,
				ResidencePhone = ResidencePhone,
				Sex = Sex != null ? Sex.Name : null,
				SocialSecurityNumber = SocialSecurityNumber,
				SsnVerificationStatus = SsnVerificationStatus,
				CurrentAdmissionId = CurrentAdmissionId,
				WardLocation = WardLocation
			};
		}

		/// <summary>
		/// Status comes from the list entry matching both hrn and facilityId: id I, D or M becomes
		/// Inactive, Deleted or Merged. Any other id leaves HealthRecordStatus as it was; an empty
		/// hrn, no match or a null status clears it.
		/// </summary>
		public virtual void SetHRN(string hrn, string facilityId)
		{
			HealthRecordNumber = hrn;

			if (!string.IsNullOrEmpty(hrn))
			{
				var healthRecrodNumber = HealthRecordNumbers.FirstOrDefault(x => x.RecordNumber == hrn && x.Facility.Id == facilityId);
				if (healthRecrodNumber != null && healthRecrodNumber.Status != null)
				{
					switch (healthRecrodNumber.Status.Id)
					{
						case "I": HealthRecordStatus = "Inactive"; break;
						case "D": HealthRecordStatus = "Deleted"; break;
						case "M": HealthRecordStatus = "Merged"; break;
					}
				}
				else
				{
					HealthRecordStatus = null;
				}
			}
			else
			{
				HealthRecordStatus = null;
			}
		}

		/// <summary>
		/// Same mapping without a list lookup; a null argument keeps the current number and clears
		/// only the status.
		/// </summary>
		public virtual void SetHRN(HealthRecordNumber recordNumber)
		{
			if (recordNumber != null)
			{
				this.HealthRecordNumber = recordNumber.RecordNumber;
			}

			if (recordNumber != null && recordNumber.Status != null)
			{
				switch (recordNumber.Status.Id)
				{
					case "I": HealthRecordStatus = "Inactive"; break;
					case "D": HealthRecordStatus = "Deleted"; break;
					case "M": HealthRecordStatus = "Merged"; break;
				}
			}
			else
			{
				HealthRecordStatus = null;
			}

		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The handler is copied to a local first so a subscriber removed between the null check
		/// and the call cannot cause a null invocation.
		/// </summary>
		void RaisePropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}


	}
}
