/*
 * Calls the host's lookup endpoints directly through HostClient and checks the JSON rows they
 * return against known sample data. Options and Read build the query text the client would send:
 * the options in a fixed order, then div. Each test gets its own instance of the class, so each
 * logs in with a new HostClient in the constructor and disposes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Common.Tests
{
    /// <summary>
    /// The lists and searches the client's pick lists and search boxes read, with the query options
    /// QueryProvider writes ($filter, $orderby, $skip, $top, then div).
    /// </summary>
    public class LookupTests : IDisposable
    {
        private readonly HostClient host = new HostClient();

        public LookupTests()
        {
            host.Login( "BRINO1234", "BRINOTEC#1" );
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void ReferenceData_lists_all_and_searches_by_name()
        {
            // ~all returns the whole list; the codes are sorted here because no order is
            // requested.
            Assert.Equal( new[] { "F", "M", "U" }, Read( "ReferenceData/Sex/~all" ).Select( x => (string) x["Code"] ).OrderBy( x => x ) );
            // A search text in place of ~all narrows the list, here to the one state that matches
            // "cal".
            Assert.Equal( new[] { "CALIFORNIA" }, Names( "ReferenceData/State/cal" ) );
        }

        [Fact]
        public void ReferenceData_searches_a_list_that_keeps_no_names_by_code()
        {
            // The lowercase "e11" still finds E11.9, so this list is matched on its codes without
            // regard to case.
            Assert.Equal( new[] { "E11.9" }, Read( "ReferenceData/IcdDiagnosis/e11" ).Select( x => (string) x["Code"] ) );
        }

        [Fact]
        public void ReferenceData_of_an_unregistered_list_is_empty()
        {
            // An unknown list name gives an empty array rather than an error.
            Assert.Empty( Read( "ReferenceData/NoSuchList/~all" ) );
        }

        [Fact]
        public void Person_search_applies_the_query_options()
        {
            // With a filter for providers, ordering by Name, skip 1 and top 1, the answer is the
            // second provider by name.
            var query = Options( "IsProvider eq true", "Name", 1, 1 );

            Assert.Equal( new[] { "SMITH,JOHN A" }, Names( "Person/Search/~all?" + query ) );
        }

        [Fact]
        public void PersonSearch_finds_by_name_and_pages_as_asked()
        {
            // Only $top is sent, so the search text alone picks the rows.
            var people = Read( "PersonSearch/Search/SMI?" + Options( null, null, null, 10 ) );

            Assert.Equal( "SMITH,JOHN A", (string) people.Single()["DisplayName"] );
        }

        [Fact]
        public void PersonSearch_labels_people_found_by_ssn_code_npi_or_service_section()
        {
            // DisplayName is the matched value (SSN, code, NPI or service section), two spaces,
            // then the name.
            Assert.Equal( "666000003  JONES,MARY", DisplayName( "PersonSearch/Search/666000003", "JONES,MARY" ) );
            Assert.Equal( "JS1  SMITH,JOHN A", DisplayName( "PersonSearch/Search/JS1", "SMITH,JOHN A" ) );
            Assert.Equal( "1987654329  JONES,MARY", DisplayName( "PersonSearch/Search/1987654329", "JONES,MARY" ) );
            // No name or code starts with MEDICAL: the people of that service section come instead.
            Assert.Equal( "MEDICAL ADMINISTRATION  SMITH,JOHN A", DisplayName( "PersonSearch/Search/MEDICAL", "SMITH,JOHN A" ) );
        }

        [Fact]
        public void Employer_is_read_by_id_and_searched()
        {
            // Read by id returns a single object, indexed here directly by "Name".
            Assert.Equal( "ACME CONSTRUCTION", (string) Read( "Employer/1" )["Name"] );
            // The filter's trailing space is escaped and sent as written; the host still applies
            // the filter.
            Assert.Equal( new[] { "DESERT FOODS" }, Names( "Employer/Search/~all?" + Options( "substringof('FOOD',Name) eq true ", null, null, null ) ) );
        }

        [Fact]
        public void Insurer_is_read_by_id_and_searched()
        {
            Assert.Equal( "BLUE SHIELD", (string) Read( "Insurer/3" )["Name"] );
            // Single throws unless exactly one insurer matches the filter.
            var insurer = Read( "Insurer/Search/~all?" + Options( "Name eq 'MEDICARE'", null, null, null ) ).Single();
            Assert.Equal( "MC002", (string) insurer["ControlNumber"] );
        }

        [Fact]
        public void HospitalLocation_search_finds_the_locations_of_the_institution()
        {
            // Contains, because other locations of the institution may also match "3".
            Assert.Contains( "3 WEST", Names( "HospitalLocation/Search/3?" + Options( "Institution/ID eq 500", null, null, null ) ) );
        }

        [Fact]
        public void FacilityTreatingSpecialty_search_by_name_and_by_code()
        {
            Assert.Equal( new[] { "GENERAL MEDICINE" }, Names( "FacilityTreatingSpecialty/Search/~all?" + Options( null, "Name", 1, 1 ) ) );
            // A search by code labels the row with that code in front of the name.
            Assert.Equal( "03  OBSTETRICS", (string) Read( "FacilityTreatingSpecialty/Search/03" ).Single()["DisplayName"] );
        }

        [Fact]
        public void FacilityTreatingSpecialty_lists_admitting_observation_and_other_specialties_apart()
        {
            // SearchADT, SearchWithObs and SearchWithNonObs each return a different set of
            // specialties, shown by what each list does and does not contain.
            var admitting = Names( "FacilityTreatingSpecialty/SearchADT/~all" );
            Assert.Contains( "GENERAL MEDICINE", admitting );
            Assert.DoesNotContain( "AMBULATORY CARE", admitting );

            var observation = Names( "FacilityTreatingSpecialty/SearchWithObs/~all" );
            Assert.Contains( "OBSTETRICS", observation );
            Assert.DoesNotContain( "GENERAL MEDICINE", observation );

            var other = Names( "FacilityTreatingSpecialty/SearchWithNonObs/~all" );
            Assert.Contains( "GENERAL MEDICINE", other );
            Assert.DoesNotContain( "OBSTETRICS", other );
        }

        [Fact]
        public void MedicalCenterDivision_lists_the_divisions_of_the_facility()
        {
            // A bare path: Read adds "?div=", and exactly one division comes back, belonging to
            // institution 500.
            var division = Read( "MedicalCenterDivision" ).Single();
            Assert.Equal( 500, (long) division["Institution"]["ID"] );
        }

        [Fact]
        public void Wards_search_leaves_out_wards_out_of_service()
        {
            var wards = Names( "Wards/Search/~all?" + Options( null, "Name", null, null ) );
            Assert.Contains( "3 WEST", wards );
            Assert.DoesNotContain( "4 EAST", wards );
            // The search text "3" also leaves out the out-of-service ward and finds only 3 WEST.
            Assert.Equal( new[] { "3 WEST" }, Names( "Wards/Search/3" ) );
        }

        [Fact]
        public void MandatoryFieldSite_lists_the_required_fields_of_the_site()
        {
            var site = Read( "MandatoryFieldSite/500" ).Single();
            // Each site row holds a RequiredFieldName array whose items carry the field name under
            // "RequiredField".
            var fields = site["RequiredFieldName"].Select( x => (string) x["RequiredField"] );
            Assert.Equal( new[] { "DATE OF BIRTH", "SOCIAL SECURITY NUMBER" }, fields.OrderBy( x => x ) );
        }

        [Fact]
        public void PwhType_search_applies_the_query_options()
        {
            // Ordered by Name descending and limited to the first row, this gives the last type by
            // name.
            Assert.Equal( new[] { "WOMENS HEALTH" }, Names( "PwhType/Search/~all?" + Options( null, "Name desc", null, 1 ) ) );
        }

        [Fact]
        public void SystemParameters_give_the_lock_out_time()
        {
            Assert.Equal( 900, (int) Read( "SystemParameters" )["LockOutTime"] );
        }

        /// <summary>The query QueryProvider's ExpressionParser writes for Where/OrderBy/Skip/Take.</summary>
        private static string Options( string filter, string orderBy, int? skip, int? top )
        {
            // Options that are null are left out, and the rest are joined by "&". Example:
            // Options("IsProvider eq true", "Name", 1, 1) gives
            // "$filter=IsProvider%20eq%20true&$orderby=Name&$skip=1&$top=1".
            var options = new List<string>();
            if ( filter != null ) options.Add( "$filter=" + Uri.EscapeDataString( filter ) );
            if ( orderBy != null ) options.Add( "$orderby=" + Uri.EscapeDataString( orderBy ) );
            if ( skip != null ) options.Add( "$skip=" + skip );
            if ( top != null ) options.Add( "$top=" + top );
            return string.Join( "&", options );
        }

        /// <summary>GET with the division appended as QueryProvider appends it.</summary>
        private JToken Read( string path )
        {
            // "Employer/1" becomes "Employer/1?div=" plus the division, while a path that already
            // has options gets "&div=" instead. The result is a JToken because by-id reads answer
            // with an object and searches with an array.
            return host.Get( path + ( path.Contains( "?" ) ? "&" : "?" ) + "div=" + host.Division );
        }

        private string[] Names( string path )
        {
            // The names come in the order the host returns its rows.
            return Read( path ).Select( x => (string) x["Name"] ).ToArray();
        }

        private string DisplayName( string path, string name )
        {
            // Single throws unless exactly one row has this name, so a name that matches twice
            // fails the test.
            return (string) Read( path ).Single( x => (string) x["Name"] == name )["DisplayName"];
        }
    }
}
