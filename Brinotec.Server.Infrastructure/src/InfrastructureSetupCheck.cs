/*
 * Runs setup checks against the first configured facility's database and reports each outcome as a
 * BrinotecSetupCheckResult. Verify gets that connection through
 * BrinotecSetupChecksContainerProvider, then runs the clock check, the patient check and a
 * comparison of view names, in that order. Application view names come from IViewDefinition
 * classes found by reflection, and database view names come from a class dictionary query. The two
 * lists must match as exact strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure.Service;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Infrastructure
{
    public class InfrastructureSetupCheck : IBrinotecSetupChecks
    {
        /// <summary>
        /// Status strings put on every result: Complete marks a passed check, Incomplete a failed
        /// or errored one.
        /// </summary>
        public const string Complete = "Complete";
        public const string Incomplete = "Incomplete";
        
        public List<BrinotecSetupCheckResult> Verify()
        {
            var facilityService = new FacilityConfigurationService();
            var facilities = facilityService.Get();

            // Only the first facility returned is checked. First throws when the list is empty,
            // and because this runs before the try block, that exception reaches the caller
            // instead of becoming a result.
            var Connection = BrinotecSetupChecksContainerProvider.Instance.
                GetDataBaseConnection(facilities.First());

            var misResults = new List<BrinotecSetupCheckResult>();

            // The time and patient checks catch their own errors, so an exception landing here
            // comes from the view lookups. It replaces all view results with one 'Exception'
            // entry, while results added before it are kept.
            try
            {
                var dateTimeResult = CheckDataApplicationAndDataBaseTime(Connection);
                misResults.Add(dateTimeResult);

                var patientsResult = CheckPatientsWithMissingBIndex(Connection);
                misResults.Add(patientsResult);

                var views= GetListOfViewsFromDatabase(Connection);

                // Each application view yields one result: Complete when the database list holds
                // the identical string, Incomplete otherwise. Database views with no application
                // counterpart produce no result.
                foreach (var appView in GetListOfViewsFromApplication())
                {
                    if (views.Any(dv => dv == appView))
                    {
                        misResults.Add(new BrinotecSetupCheckResult { Name = appView, Status = Complete });    
                    }
                    else
                    {
                        misResults.Add(new BrinotecSetupCheckResult { Message = "View Mismatch/NotFound", Name = appView, Status = Incomplete });
                    }
                }
            }
            catch (Exception ex)
            {
                misResults.Add(new BrinotecSetupCheckResult { Message = ex.ToString(), Name = "Exception", Status = Incomplete });
            }
           
            return misResults;
        }

        private BrinotecSetupCheckResult CheckDataApplicationAndDataBaseTime(CacheConnection connection)
        {
            // Asks the database for its current time through a stored procedure call and compares
            // it with this server's local clock.
            const string Query = "call BMW_BSF_SP.Core_GetDatabaseTimeQ()";
            var adapter = new CacheDataAdapter(Query, connection);
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {
                    // The first column is parsed as text with DateTime.Parse under the current
                    // culture. A value it can't parse throws and becomes an Incomplete result
                    // carrying the exception text.
                    var returnDate = DateTime.Parse(reader[0].ToString());
                    // Both bounds are inclusive, giving a ten-minute window centred on local now:
                    // a database time 4 minutes ahead or behind passes, one 6 minutes off does
                    // not. Any row inside the window returns Complete at once.
                    if (returnDate >= DateTime.Now.AddMinutes(-5))
                    {
                        if (returnDate <= DateTime.Now.AddMinutes(5))
                        {
                            return new BrinotecSetupCheckResult { Message = "", Name = "Date Time Concurrency Check", Status = Complete };
                        }
                    }
                }

                // Reached when no row was returned or none fell inside the window.
                return new BrinotecSetupCheckResult { Message = "The database and application server date and time settings do not match", Name = "Date Time Concurrency Check", Status = Incomplete };
            }
            catch (Exception ex)
            {
                return new BrinotecSetupCheckResult { Message = ex.ToString(), Name = "Date Time Concurrency Check", Status = Incomplete };
            }
        }

        private BrinotecSetupCheckResult CheckPatientsWithMissingBIndex(CacheConnection connection)
        {
            // Lists rows of bmw.va_patient that have a date of birth but no bmw.patient row whose
            // name equals their ien. The left join with the null test keeps only those unmatched
            // rows.
            const string Query = "Select va.ien, va.name, va.date_of_birth, p.name from bmw.va_patient va left join bmw.patient p on va.ien = p.name where p.name is null and va.Date_Of_Birth is not null";
            var adapter = new CacheDataAdapter(Query, connection);

            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();

                List<string> missingPatients = new List<string>();
                while (reader.Read())
                {
                    var ien = reader[0];
                    var name = reader[1];
                    var dob = reader[2];
                    var patient_name = reader[3];
                    
                    // Only ien and name reach the message, one line per unmatched patient, such as
                    // 'IEN = 42, Name = X'.
                    missingPatients.Add("IEN = " + ien + ", Name = " + name);
                }

                // Any unmatched row makes the check Incomplete; an empty result set makes it
                // Complete.
                if (missingPatients.Count > 0)
                {
                    string message = "";
                    foreach (var missingPatient in missingPatients)
                    {
                        message = message + missingPatient + System.Environment.NewLine;
                    }

                    // TrimEnd strips the newline characters appended after the last entry, so the
                    // message ends with that entry's text.
                    message = message.TrimEnd(System.Environment.NewLine.ToCharArray());
                    
                    return new BrinotecSetupCheckResult { Message = message, Name = "Patient B Index Check", Status = Incomplete };
                }
                else
                {
                    return new BrinotecSetupCheckResult { Message = "Query Failed", Name = "Patient B Index Check", Status = Complete };
                }
            }
            catch (Exception ex)
            {
                return new BrinotecSetupCheckResult { Message = ex.ToString(), Name = "Patient B Index Check", Status = Incomplete };
            }
        }

        private List<string> GetListOfViewsFromDatabase(CacheConnection connection)
        {
            // Reads the Parent column of every parameter definition named BmwVersion from the
            // class dictionary, and those parent class names serve as the database's view list.
            // Exceptions are not caught here and go to Verify's catch.
            const string QueryCMWVersion = "Select Parent From %Dictionary.ParameterDefinition where name = 'BmwVersion'";
            var adapter2 = new CacheDataAdapter(QueryCMWVersion, connection);

            List<string> output = new List<string>();
            var reader = adapter2.SelectCommand.ExecuteReader();
            while (reader.Read())
            {
                var dbView = reader[0].ToString();

                // Empty names are skipped, including DBNull values, whose ToString is an empty
                // string.
                if (!string.IsNullOrEmpty(dbView))
                {
                    output.Add(dbView);
                }
            }

            return output;
        }

        /// <summary>
        /// Builds the expected view names from every class implementing an interface named
        /// IViewDefinition. Only assemblies returned by AssemblyLocator.GetBinFolderAssemblies
        /// whose full name contains '.Mappings' are searched. GetInterface matches by simple name,
        /// so the interface's namespace is not checked.
        /// </summary>
        private List<string> GetListOfViewsFromApplication()
        {
            var List = new List<string>();

            foreach (var classType in AssemblyLocator.GetBinFolderAssemblies()
                                                     .Where(x => x.FullName.Contains(".Mappings"))
                                                     .SelectMany(x => x.GetTypes().Where(y => y.IsClass 
                                                                                        && y.GetInterface("IViewDefinition") != null)))
            {
                // Each such class is instantiated through its public parameterless constructor
                // just to read Name. A class without one makes CreateInstance throw, which ends
                // the view comparison in Verify's catch.
                var instance = Activator.CreateInstance(classType) as IViewDefinition;
                // Underscores are removed and the result is upper-cased under the current culture
                // before the prefix is added, so a Name of 'Patient_Visit' is expected in the
                // database as 'BMW.BSF.VW.PATIENTVISIT'.
                List.Add("BMW.BSF.VW." + instance.Name.Replace("_","").ToUpper());
            }

            return List;
        }
    }
}
