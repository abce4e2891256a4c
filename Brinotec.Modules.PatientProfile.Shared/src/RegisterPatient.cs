/*
 * Carries the data captured when a new patient is registered: name parts, identifiers,
 * demographics, tribe and community, birthplace, address, phones, and race and ethnicity maps.
 * Unlike the other messages here, it does not implement IPatientMessage and has no PatientId. Its
 * only logic is FullName, which builds a display name from the name parts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Registering a new Patient")]
    public class RegisterPatient : IMessage
    {
        public string MessageId { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Suffix { get; set; }

        public string MiddleInitial { get; set; }

        public string SocialSecurityNumber { get; set; }

        public string LocationOfHome { get; set; }

        public string GenderId { get; set; }

        public DateTime DateOfBirth { get; set; }

        public string HealthRecordNumber { get; set; }

        public string Prefix { get; set; }

        public string MaritalStatusId { get; set; }

        public string EligibilityStatusId { get; set; }

        public string ReasonForNoSsnId { get; set; }

        public string BeneficiaryId { get; set; }

        public string TribeOfMembershipId { get; set; }

        public string TribalEnrollmentNumber { get; set; }

        public string IndianBloodQuantum { get; set; }

        public string TribeQuantum { get; set; }

        public long PresentCommunityId { get; set; }

        /// <summary>
        /// An unset value is DateTime.MinValue, not null, because the type is not nullable.
        /// </summary>
        public DateTime PresentCommunityjoiningDate { get; set; }

        public string PlaceOfBirthCity { get; set; }

        public string PlaceOfBirthStateId { get; set; }

        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string StateId { get; set; }

        public string RxResidenceId { get; set; }

        public string ZipCode { get; set; }

        public string NonUsZipCode { get; set; }

        public string ResidencePhone { get; set; }

        public string WorkPhone { get; set; }

        /// <summary>
        /// The type is nullable, so an unset answer stays null and can be told apart from false.
        /// </summary>
        public bool? IsVeteran { get; set; }

        public string DivisionId { get; set; }

        public string RaceId { get; set; }

        public string RaceMethodOfCollectionId { get; set; }

        public string PrimaryLanguageId { get; set; }

        /// <summary>
        /// FullName is read-only and rebuilt on every get, so it always matches the current name
        /// parts. A null or empty part is skipped along with its separator.
        /// </summary>
        public string FullName
        {
            get
            {
                var fullName = new StringBuilder();

                // PREFIX + LASTNAME,  + FIRSTNAME + MIDDLEINIT + SUFFIX

                if (!String.IsNullOrEmpty(Prefix))
                {
                    fullName = fullName.Append(Prefix).Append(" ");
                }
                if (!String.IsNullOrEmpty(LastName))
                {
                    // The comma goes straight after LastName with no space, so LastName "Doe" and
                    // FirstName "Jane" give "Doe,Jane ".
                    fullName = fullName.Append(LastName).Append(",");
                }
                if (!String.IsNullOrEmpty(FirstName))
                {
                    fullName = fullName.Append(FirstName).Append(" ");
                }
                if (!String.IsNullOrEmpty(MiddleInitial))
                {
                    fullName = fullName.Append(MiddleInitial).Append(" ");
                }
                if (!String.IsNullOrEmpty(Suffix))
                {
                    fullName = fullName.Append(Suffix);
                }

                // Trim removes spaces and commas only at the two ends. With Prefix "Dr", LastName
                // "Doe", FirstName "Jane" and MiddleInitial "B", the builder holds "Dr Doe,Jane B
                // " and the result is "Dr Doe,Jane B". With only LastName set, "Doe," becomes
                // "Doe". With every part empty, the result is an empty string.
                return fullName.ToString().Trim(new char[] { ' ', ',' });
            }
        }

        /// <summary>
        /// These maps hold string keys and string values. Nothing here fills or checks them, so
        /// they stay null unless the sender sets them.
        /// </summary>
        public Dictionary<string, String> RaceInformation { get; set; }

        public Dictionary<string, String> EthnicityInformation { get; set; }
    }
}
