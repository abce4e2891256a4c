/*
 * Serves patient-profile lookups and checks through two injected collaborators: IQueryRepository
 * reads reference rows by fixed ids and runs LINQ duplicate and existence checks, and IUnitOfWork
 * supplies the NHibernate session whose named queries generate HRNs and record gender, legal sex,
 * gender identity and sexual orientation. The duplicate checks count matching rows while excluding
 * the record being edited, so a record never conflicts with itself. The pseudo SSN is built in
 * memory with no data access. Named queries take positional parameters, so the order of
 * SetParameter calls must match each query definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.PatientProfile.Models;
using NHibernate;

namespace Brinotec.Modules.PatientProfile.Services
{

    public class PatientProfileService : IPatientProfileService
    {

        /// <summary>
        /// Used for every read: reference rows by id, and LINQ queries for the duplicate and
        /// existence checks.
        /// </summary>
        private readonly IQueryRepository repository;
        /// <summary>
        /// Supplies the NHibernate session in which every named query of this class runs.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;

        public PatientProfileService( IQueryRepository repository, IUnitOfWork unitOfWork )
        {
            this.repository = repository;
            this.unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Get default eligibility
        /// </summary>
        /// <returns></returns>
        public PatientEligibility DefaultEligibility()
        {
            return repository.LoadById<PatientEligibility>( "D" );
        }

        /// <summary>
        /// Gets the default reason for no Social Security Number
        /// </summary>
        /// <returns></returns>
        public ReasonForNoSSN DefaultReasonForNoSSN()
        {
            return repository.LoadById<ReasonForNoSSN>( "1" );
        }

        /// <summary>
        /// Gets the "Emergency" beneficiary entity.
        /// </summary>
        /// <returns></returns>
        public Beneficiary EmergencyBeneficiary()
        {
            return repository.LoadById<Beneficiary>( "6" );
        }

        /// <summary>
        /// Gets the Native American beneficiary entity.
        /// </summary>
        /// <returns></returns>
        public Beneficiary NativeBeneficiary()
        {
            return repository.LoadById<Beneficiary>( "1" );
        }

        /// <summary>
        /// Gets the "Deactive" Patient record status.
        /// </summary>
        /// <returns></returns>
        public HealthRecordStatus DeactiveStatus()
        {
            // Unlike the neighbouring lookups, this one goes through GetById rather than LoadById.
            return repository.GetById<HealthRecordStatus>( "D" );
        }

        public Tribe DefaultTribe()
        {
            return repository.LoadById<Tribe>( "1" );
        }

        public string DefaultQuantum()
        {
            // A constant rather than a stored value, so callers comparing quantum text must match
            // this exact uppercase string.
            return "NONE";
        }

        public bool IsSSNDuplicate( string ssn, long entityId )
        {
            // Counts banner rows with the same SSN whose string ID differs from the edited
            // entity's id. For example, entityId 42 is compared as "42", so that record is skipped
            // and any other match returns true.
            return ( repository.Query<PatientBanner>()
                .Where( x => x.SocialSecurityNumber == ssn && x.ID != entityId.ToString() )
                .Count() ) > 0;
        }

        /// <summary>
        /// Checks to see whether the hrn number aready exists.
        /// </summary>
        /// <param name="hrn">Health Record Number</param>
        /// <param name="facilityId">Facility Id</param>
        /// <param name="entityId">Current health record number entity Id</param>
        /// <returns>true id duplicate exists; false otherwise</returns>
        public bool IsHRNDuplicate( string hrn, string facilityId, string entityId )
        {
            // Uppercasing first lets a lowercase t prefix be handled like T. A null hrn throws
            // here, and an empty one throws at the first-character check below.
            string sourceHrn = hrn.ToUpper();
            List<string> recordNumberCheckList = new List<string>();

            if ( hrn.Length == 6 )
            {
                if ( sourceHrn[0].ToString() == "0" ||
                     sourceHrn[0].ToString() == "T" )
                {
                    // TrimStart removes the whole leading run of '0' and 'T' characters, not just
                    // one, so "T0123" becomes "123".
                    sourceHrn = sourceHrn.TrimStart( '0', 'T' );
                }
            }
            else
            {
                if ( sourceHrn[0].ToString() == "0" ||
                     sourceHrn[0].ToString() == "T" )
                {
                    sourceHrn = sourceHrn.TrimStart( '0', 'T' );
                }
            }
            // Pads with zeros up to five characters and records every shorter form on the way, so
            // stored numbers with fewer leading zeros also match. For example, "123" adds "123"
            // and "0123" and ends as "00123".
            while ( sourceHrn.Length < 5 )
            {
                recordNumberCheckList.Add( sourceHrn );
                sourceHrn = "0" + sourceHrn;
            }
            // Adds the final five-character (or longer) form itself.
            if ( !recordNumberCheckList.Contains( sourceHrn ) )
                recordNumberCheckList.Add( sourceHrn );
            // Five-character forms also get zero- and T-prefixed six-character variants.
            // Continuing the example, the list becomes "123", "0123", "00123", "000123", "T00123".
            // A seven-character input such as "1234567" is checked only as itself.
            if ( sourceHrn.Length < 6 )
            {
                recordNumberCheckList.Add( "0" + sourceHrn );
                recordNumberCheckList.Add( "T" + sourceHrn );
            }

            // Any variant counts as a duplicate, but only within the same facility and excluding
            // the HRN entity being edited.
            return ( repository.Query<HealthRecordNumber>()
                                .Where( x => x.Facility.Id == facilityId && x.ID != entityId &&
                                             recordNumberCheckList.Contains( x.RecordNumber ) )
                                .Count() ) > 0;
        }

        public string GetPseudoSsn( string firstName, string middle, string lastName, DateTime dob )
        {
            // Builds one digit per name initial (0 when that name is null or empty), then the
            // birth date as MMddyy, then a "P" suffix. For example, John, no middle name, Smith, 7
            // March 1980 gives "4", "0", "7", "030780", "P", which is "407030780P". An unset birth
            // date (default(DateTime)) becomes "000000".
            StringBuilder pseudoSsn = new StringBuilder();

            // first, middle, last Names
            pseudoSsn.Append( !string.IsNullOrEmpty( firstName ) ? GetNumberFromAlpha( char.Parse( firstName.Substring( 0, 1 ) ) ) : 0 );
            pseudoSsn.Append( !string.IsNullOrEmpty( middle ) ? GetNumberFromAlpha( char.Parse( middle.Substring( 0, 1 ) ) ) : 0 );
            pseudoSsn.Append( !string.IsNullOrEmpty( lastName ) ? GetNumberFromAlpha( char.Parse( lastName.Substring( 0, 1 ) ) ) : 0 );

            // date of birth
            pseudoSsn.Append( dob != default(DateTime) ? dob.ToString( "MMddyy" ) : "000000" );

            // suffix
            pseudoSsn.Append( "P" );

            return pseudoSsn.ToString();
        }

        /// <summary>
        /// Maps uppercase letters in consecutive three-letter groups to 1 through 8, with Y and Z
        /// giving 9. The comparisons are case-sensitive, so a lowercase initial, a digit or any
        /// other character gives 0.
        /// </summary>
        private static int GetNumberFromAlpha( char c )
        {
            if ( c >= 'A' && c <= 'C' ) { return 1; }
            else if ( c >= 'D' && c <= 'F' ) { return 2; }
            else if ( c >= 'G' && c <= 'I' ) { return 3; }
            else if ( c >= 'J' && c <= 'L' ) { return 4; }
            else if ( c >= 'M' && c <= 'O' ) { return 5; }
            else if ( c >= 'P' && c <= 'R' ) { return 6; }
            else if ( c >= 'S' && c <= 'U' ) { return 7; }
            else if ( c >= 'V' && c <= 'X' ) { return 8; }
            else if ( c >= 'Y' && c <= 'Z' ) { return 9; }
            else { return 0; }
        }

        public bool IsAddressComplete( string entityId )
        {
            PatientDemographics pat = this.repository.GetById<PatientDemographics>( entityId );

            if ( pat == null )
            {
                return false;
            }

            Address patAddr = pat.Address;

            if ( patAddr == null )
            {
                return false;   // patAddr should not be null
            }

            if ( string.IsNullOrWhiteSpace( patAddr.StreetLine1 ) )
            {
                return false;
            }

            if ( string.IsNullOrWhiteSpace( patAddr.City ) )
            {
                return false;
            }

            if ( patAddr.State == null )
            {
                return false;
            }

            // State.Id must convert to an integer. Ids up to 51 require ZipCode and larger ids
            // require NonUsZipCode. For example, id 12 with a blank ZipCode is incomplete even
            // when NonUsZipCode is filled.
            long state = Convert.ToInt64( patAddr.State.Id );

            // if state is a US state
            if ( state <= 51 && string.IsNullOrWhiteSpace( patAddr.ZipCode ) )
            {
                return false;
            }
            // if state is NOT a US state
            else if ( state > 51 && string.IsNullOrWhiteSpace( patAddr.NonUsZipCode ) )
            {
                return false;
            }

            return true;
        }

        public bool IsEmployerExist(string name, long entityId)
        {
            // Requires an exact name match through Equals. The employer whose ID equals entityId
            // is excluded, so an employer being edited does not match itself.
            return (repository.Query<Employer>().Where(x => x.Name.Equals(name) && x.ID != entityId).Count()) > 0;
        }

        #region Stored Procedure: Generate HRNs [rspdu_generateHRN]

        /// <summary>
        /// Name passed to GetNamedQuery, so a named query with exactly this name must exist in the
        /// session's mappings.
        /// </summary>
        private static string GenerateHrnSql
        {
            get { return "GenerateHrn"; }
        }

        public bool GenerateHrn( long patientId, string divisionId )
        {
            IQuery query = unitOfWork.Session.GetNamedQuery( GenerateHrnSql );
            // Positional parameters: the patient id goes first and the division id second.
            query.SetParameter( 0, patientId );
            query.SetParameter( 1, divisionId );

            object queryResult = query.UniqueResult();

            // Only a single result whose text is "1" counts as success; a null result or any other
            // value gives false.
            return queryResult != null && queryResult.ToString() == "1";
        }

        #endregion Stored Procedure: Generate HRNs [rspdu_generateHRN]

        public RaceAndEthnicityCollectionMethod DefaultCollectionMethod()
        {
            return repository.GetById<RaceAndEthnicityCollectionMethod>( "1" );
        }

        public void ChangePatientGender(long patientId)
        {
            // UniqueResult executes the query and its return value is discarded, so the caller
            // gets no result back.
            IQuery query = unitOfWork.Session.GetNamedQuery("UpdatePatientGender");
            query.SetParameter(0, patientId);
            query.UniqueResult();
        }

        #region Stored Procedure: Set LegalSex [rspdu_PatientLegalSex]

        private static string PatientLegalSexQ
        {
            get { return "PatientLegalSex"; }
        }

        public string SetLegalSex(string patientId, string legalsex, string source, DateTime? effectiveDate, DateTime dateEntered)
        {
            // TryParse overwrites these initial values, since it sets its out argument even when
            // parsing fails; the fallback branches use DateTime.Today directly.
            DateTime effective = DateTime.Today;
            DateTime entered = DateTime.Today;

            string _dateEntered = string.Empty;
            string _effectiveDate = string.Empty;

            // A null effectiveDate formats as an empty string, so TryParse fails and today's date
            // is used. Otherwise the value round-trips through the current culture's text form, is
            // cut to its date part, passed to ToInternal and stripped of periods.
            if (DateTime.TryParse(effectiveDate.ToString(), out effective))
                _effectiveDate = effective.Date.ToInternal().Replace(".", "");
            else
                _effectiveDate = DateTime.Today.Date.ToInternal().Replace(".", "");

            // dateEntered cannot be null, so this branch normally parses; the today fallback
            // applies only if the culture round-trip fails.
            if (DateTime.TryParse(dateEntered.ToString(), out entered))
                _dateEntered = entered.Date.ToInternal().Replace(".", "");
            else
                _dateEntered = DateTime.Today.Date.ToInternal().Replace(".", "");

            IQuery query = unitOfWork.Session.GetNamedQuery(PatientLegalSexQ);
            // The parameter order must match the named query: patient, legal sex, source,
            // effective date, then date entered.
            query.SetParameter(0, patientId);
            query.SetParameter(1, legalsex);
            query.SetParameter(2, source);
            query.SetParameter(3, _effectiveDate);
            query.SetParameter(4, _dateEntered); 

            // A null query result makes ToString throw NullReferenceException rather than return
            // null.
            return query.UniqueResult().ToString();
        }

        #endregion Stored Procedure: Set LegalSex [rspdu_PatientLegalSex]

        #region Stored Procedure: Set GenderIdentity [rspdu_PatientGenderIdentity]

        private static string PatientGenderIdentityQ
        {
            get { return "PatientGenderIdentity"; }
        }

        public string SetGenderIdentity(string patientId, string genderidentity, string other, DateTime dateEntered)
        {
            DateTime entered;

            string _dateEntered = string.Empty;

            // Handles the date entered the same way as SetLegalSex: the time is dropped and
            // periods are removed from the ToInternal text.
            if (DateTime.TryParse(dateEntered.ToString(), out entered))
                _dateEntered = entered.Date.ToInternal().Replace(".", "");
            else
                _dateEntered = DateTime.Today.Date.ToInternal().Replace(".", "");

            // The parameter order must match the named query: patient, gender identity, other
            // text, then date entered. As in SetLegalSex, a null result throws on ToString.
            IQuery query = unitOfWork.Session.GetNamedQuery(PatientGenderIdentityQ);
            query.SetParameter(0, patientId);
            query.SetParameter(1, genderidentity);
            query.SetParameter(2, other);
            query.SetParameter(3, _dateEntered);

            return query.UniqueResult().ToString();
        }

        #endregion Stored Procedure: Set GenderIdentity [rspdu_PatientGenderIdentity]

        #region Stored Procedure: Set SexualOrientation [rspdu_PatientSexualOrientation]

        private static string PatientSexualOrientationQ
        {
            get { return "PatientSexualOrientation"; }
        }

        public string SetSexualOrientation(string patientId, string sexualorientation, string other, DateTime dateEntered)
        {
            DateTime entered;

            string _dateEntered = string.Empty;

            if (DateTime.TryParse(dateEntered.ToString(), out entered))
                _dateEntered = entered.Date.ToInternal().Replace(".", "");
            else
                _dateEntered = DateTime.Today.Date.ToInternal().Replace(".", "");

            // Uses the same parameter order as SetGenderIdentity, with sexual orientation in place
            // of gender identity, and the same throw on a null result.
            IQuery query = unitOfWork.Session.GetNamedQuery(PatientSexualOrientationQ);
            query.SetParameter(0, patientId);
            query.SetParameter(1, sexualorientation);
            query.SetParameter(2, other);
            query.SetParameter(3, _dateEntered);

            return query.UniqueResult().ToString();
        }

        #endregion Stored Procedure: Set SexualOrientation [rspdu_PatientSexualOrientation]
    }
}
