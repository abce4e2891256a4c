/*
 * Probes a facility database for the views and stored procedures that the patient profile module
 * needs, and reports each one as a pass or a fail. Verify reads the facility configuration, takes
 * a database connection for the first server entry, and gathers one result per probe into a list,
 * in the order the probes are called. Each probe builds a statement, runs it through a data
 * adapter's select command and reads all rows. Success becomes a Complete result and any exception
 * becomes an Incomplete one with fixed text. Two list builders group the view probes and the
 * stored procedure probes, and Verify adds only the stored procedure group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Modules.PatientProfile.Resources
{
    /// <summary>
    /// Each check runs a statement against the facility database and turns its outcome into a
    /// BrinotecSetupCheckResult. Success gives Complete with an empty Message. Any exception gives
    /// Incomplete with a Message naming the object. Region is always "Patient Profile".
    /// </summary>
    public class PatientProfileSetupCheck : IBrinotecSetupChecks
    {
        /// <summary>
        /// This text is put on each result this class builds so callers can group results by
        /// module. Because it is a const, its value is copied into any assembly that references it,
        /// and those assemblies must be rebuilt if the text changes.
        /// </summary>
        public const string Region = "Patient Profile";
        /// <summary>
        /// Status for a probe whose statement ran and whose rows were all read without an
        /// exception.
        /// </summary>
        public const string Complete = "Complete";
        /// <summary>
        /// Status for a probe whose statement threw at any point. The exception object is thrown
        /// away, so this status and the fixed Message are all a caller gets.
        /// </summary>
        public const string Incomplete = "Incomplete";

        /// <summary>
        /// Entry point for the setup run. The returned list has one entry per probe that
        /// CheckStoredProcedures calls, in the same order, so with its twelve calls the list has
        /// twelve results, each Complete or Incomplete.
        /// </summary>
        public List<BrinotecSetupCheckResult> Verify()
        {
            // Loads the facility server configuration list. Only its first entry is used below.
            IList<ServerConfiguration> serverConfiguration = new FacilityConfigurationService().Get();

            // First() throws InvalidOperationException if the configuration list is empty. This
            // call is outside any try, so Verify then throws instead of returning Incomplete
            // results. The connection comes from the shared provider instance and is passed to
            // every probe in this run.
            CacheConnection connection = BrinotecSetupChecksContainerProvider.Instance.GetDataBaseConnection(serverConfiguration.First());

            // Results are appended in call order, and callers see them in that order.
            var list = new List<BrinotecSetupCheckResult>();

            // Each probe catches its own exceptions, so a failing object adds one Incomplete entry
            // and the remaining probes still run on the same connection.
            list.AddRange(CheckStoredProcedures(connection));
            
            return list;
        }

        /// <summary>
        /// Groups the view probes. Each call adds exactly one result, so the list holds seven
        /// entries in the order written here.
        /// </summary>
        private List<BrinotecSetupCheckResult> CheckViewNames(CacheConnection connection)
        {
            var list = new List<BrinotecSetupCheckResult>();

            list.Add(CheckAgAlternateResourceView(connection));
            list.Add(CheckAgBenefitCoordinatorCasesView(connection));
            list.Add(CheckAgInternetAccessQuestionView(connection));
            list.Add(CheckAgPatientApplicationsView(connection));
            list.Add(CheckAgPatientBannerView(connection));
            list.Add(CheckAgPatientDemographicsView(connection));
            list.Add(CheckAgPatientFaceSheetView(connection));

            return list;
        }

        /// <summary>
        /// Probes the alternate resource view with a Top 1 select, so at most one row comes back.
        /// An empty view still counts as Complete, because only an exception makes the result
        /// Incomplete.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgAlternateResourceView(CacheConnection connection)
        {

            // The adapter is used only as a holder for a select command built from this text and
            // the shared connection. This method never fills a data set with it.
            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_ALTERNATE_RESOURCE_VIEW", connection);

            try
            {
                // Both ExecuteReader and the Read loop are inside the try. An error raised while
                // the server prepares the statement and one raised while rows come back therefore
                // give the same Incomplete result.
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                // Every exception type lands here, whatever its cause. The Message names the view
                // without its schema prefix, and the exception's own text is dropped.
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Alternate Resource View",
                    Message = "AG_ALTERNATE_RESOURCE_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            // Reached only when nothing threw. On success Message is an empty string, not null, so
            // callers can test it for emptiness.
            return new BrinotecSetupCheckResult()
            {
                Name = "AG Alternate Resource View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Benefit coordinator cases probe, in the bmw schema. The Name is the label a caller
        /// reads, and on failure the Message gives the bare view name for searching the database.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgBenefitCoordinatorCasesView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_BENEFIT_COORDINATOR_CASES_VIEW", connection);

            try
            {
                // Draining the reader consumes the single row, if there is one, before the
                // Complete result is built.
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Benefit Coordinator Cases View",
                    Message = "AG_BENEFIT_COORDINATOR_CASES_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Benefit Coordinator Cases View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Guarantor insurer view probe. It selects at most one row, reads to the end and maps the
        /// outcome exactly as the other view probes do.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgGuarantorInsurerView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_GUARANTOR_INSURER_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();

                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                // Any failure, including a permission error on an existing view, is reported with
                // the same missing text.
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Guarantor Insurer View",
                    Message = "AG_GUARANTOR_INSURER_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Guarantor Insurer View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Internet access question view probe. Success needs the select to run, not any rows, so
        /// an empty view passes.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgInternetAccessQuestionView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_INTERNET_ACCESS_QUESTION_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Internet Access Question View",
                    Message = "AG_INTERNET_ACCESS_QUESTION_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Internet Access Question View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// This view is read from the BMW_BSF_VW schema rather than bmw, so the probe passes only
        /// if the view exists under that prefix on the server.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPatientApplicationsView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From BMW_BSF_VW.AG_PATIENT_APPLICATIONS_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                // The Message drops the BMW_BSF_VW prefix, so a reader must know this view lives
                // in that schema.
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Applications View",
                    Message = "AG_PATIENT_APPLICATIONS_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Applications View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// The outcome depends only on whether the select below runs and reads without error. Both
        /// results carry fixed Name and Message text for the banner view.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPatientBannerView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_INTERNET_ACCESS_QUESTION_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Banner View",
                    Message = "AG_PATIENT_BANNER_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Banner View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Patient demographics view probe. With Top 1, a large view costs one row of transfer at
        /// most.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPatientDemographicsView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_PATIENT_DEMOGRAPHICS_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                // As in the sibling probes, the exception variable is never read, so no diagnostic
                // detail leaves this method.
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Demographics View",
                    Message = "AG_PATIENT_DEMOGRAPHICS_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Demographics View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Face sheet view probe. It shares the connection passed in by the caller and never opens
        /// or closes it.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPatientFaceSheetView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_PATIENT_FACE_SHEET_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Face Sheet View",
                    Message = "AG_PATIENT_FACE_SHEET_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Face Sheet View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Patient flag view probe, in the bmw schema. It follows the same select, drain and map
        /// steps as the other view probes.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPatientFlagView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_PATIENT_FLAG_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Flag View",
                    Message = "AG_PATIENT_FLAG_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Flag View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Other languages view probe. It passes only if the select runs and reads without an
        /// exception.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPatientOtherLanguagesView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_PATIENT_OTHER_LANGUAGES_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Other Languages View",
                    Message = "AG_PATIENT_OTHER_LANGUAGES_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Other Languages View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Patient profile view probe. Because the select uses an asterisk, a view whose columns
        /// fail to resolve on the server also ends as Incomplete.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPatientProfileView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_PATIENT_PROFILE_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Profile View",
                    Message = "AG_PATIENT_PROFILE_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Profile View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Patient search view probe. A timeout or a dropped connection during the read is reported
        /// as the view missing, because every exception maps to the same result.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPatientSearchView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_PATIENT_SEARCH_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Search View",
                    Message = "AG_PATIENT_SEARCH_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Search View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// The Name label differs from the view's own name, so when tracing a failure, search the
        /// database for the name in the Message.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgPrfAssignmentView(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"Select Top 1 * From bmw.AG_PRF_ASSIGNMENT_VIEW", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Record Flag Assignment View",
                    Message = "AG_PRF_ASSIGNMENT_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Record Flag Assignment View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Groups the stored procedure probes. Each call adds one result, giving twelve entries in
        /// the order written here, which is the order Verify returns them.
        /// </summary>
        private List<BrinotecSetupCheckResult> CheckStoredProcedures(CacheConnection connection)
        {
            var list = new List<BrinotecSetupCheckResult>();

            // Each procedure is invoked with a bare call and no arguments. Whether that succeeds
            // is decided by the server, and any error it raises is reported the same way as a
            // missing procedure.
            list.Add(CheckAgSPAssignTempHRNQ(connection));
            list.Add(CheckAgSPCheckSensitivePatRecordAccessQ(connection));
            list.Add(CheckAgSPPatientFaceSheetQ(connection));
            list.Add(CheckAgSPPatientRegisterEventQ(connection));
            list.Add(CheckAgSPPatientUpdateEventQ(connection));
            list.Add(CheckAgSPPatientWellnessHandoutQ(connection));
            list.Add(CheckAgSPSearchPatientQ(connection));
            list.Add(CheckAgSPTrackSensitivePatRecordAccessQ(connection));
            list.Add(CheckAgSPUpdatePatientGenderQ(connection));
            list.Add(CheckAgSPPatientRoutingSlipQ(connection));
            list.Add(CheckAgSPPatientRoutingSlipPrintQ(connection));
            list.Add(CheckAgSPGetPatientASheetReportQ(connection));

            return list;
        }

        /// <summary>
        /// Runs the procedure itself rather than only looking it up, so whatever the procedure does
        /// on the server happens during the check.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPAssignTempHRNQ(CacheConnection connection)
        {

            // The text names the procedure under the BMW schema. The Message below repeats the
            // procedure name without the prefix.
            var adapter = new CacheDataAdapter(@"call BMW.BMW_AG_SP_AssignTempHrnQ", connection);

            try
            {
                // For a call, the reader returns whatever result set the procedure produces.
                // Reading until Read returns false consumes every row before the result is built.
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Assign Temp HRN",
                    Message = "BMW_AG_SP_AssignTempHrnQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Assign Temp HRN",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Sensitive record access check probe. It passes only if the no-argument call and the full
        /// read finish without an exception.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPCheckSensitivePatRecordAccessQ(CacheConnection connection)
        {

            // This call goes through the same adapter-and-command path as a select, because the
            // command text is passed to the server unchanged.
            var adapter = new CacheDataAdapter(@"call BMW.BMW_AG_SP_CheckSensitivePatientRecordAccessQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Check Sensitive Patient Record Access",
                    Message = "BMW_AG_SP_CheckSensitivePatientRecordAccessQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Check Sensitive Patient Record Access",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Face sheet procedure probe, called in the BMW_BSF_SP schema rather than BMW.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPPatientFaceSheetQ(CacheConnection connection)
        {

            // The schema prefix in this text must match where the procedure is installed, or the
            // call throws and the result is Incomplete.
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.AG_GetPatientFaceSheetQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Face Sheet",
                    Message = "BMW_AG_SP_PatientFaceSheetQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Face Sheet",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Register event probe. Since the call really executes, any work the procedure does with
        /// no arguments takes place each time Verify runs.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPPatientRegisterEventQ(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"call BMW.BMW_AG_SP_PatientRegisterEventQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Register Event",
                    Message = "BMW_AG_SP_PatientRegisterEventQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Register Event",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Update event probe. It follows the same call, drain and map steps as the other procedure
        /// probes.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPPatientUpdateEventQ(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"call BMW.BMW_AG_SP_PatientUpdateEventQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                // Only the fixed text is kept. The server's error message, which could tell a
                // missing procedure from one that failed at run time, is thrown away.
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Update Event",
                    Message = "BMW_AG_SP_PatientUpdateEventQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Update Event",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Wellness handout probe, in the BMW_BSF_SP schema. It passes whenever the call and the
        /// read raise nothing.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPPatientWellnessHandoutQ(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.AG_GetPatientWellnessHandoutQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Wellness Handout",
                    Message = "BMW_AG_SP_PatientWellnessHandoutQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Wellness Handout",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Routing slip probe. A procedure that returns no rows still counts as Complete.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPPatientRoutingSlipQ(CacheConnection connection)
        {
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.AG_GetPatientRoutingSlipQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();

                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Routing Slip",
                    Message = "AG_GetPatientRoutingSlipQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Routing Slip",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Routing slip print probe. The call targets the report procedure in BMW_BSF_SP, and the
        /// result carries the print label.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPPatientRoutingSlipPrintQ(CacheConnection connection)
        {
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.AG_GetPatientRoutingSlipReportQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();

                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient Routing Slip Print",
                    Message = "AG_GetPatientRoutingSlipPrintQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient Routing Slip Print",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// A sheet report probe. It is the last entry CheckStoredProcedures adds, so its result is
        /// last in the list Verify returns.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPGetPatientASheetReportQ(CacheConnection connection)
        {
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.AG_GetPatientASheetReportQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();

                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Patient A Sheet Report",
                    Message = "AG_GetPatientASheetReportQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Patient A Sheet Report",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Patient search procedure probe. Called with no search arguments, its success depends on
        /// how the server treats an empty call.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPSearchPatientQ(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"call BMW.BMW_AG_SP_SearchPatientQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Search Patient",
                    Message = "BMW_AG_SP_SearchPatientQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Search Patient",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Access tracking probe. Because the call runs the procedure, any record it keeps of
        /// access is written during the check as well.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPTrackSensitivePatRecordAccessQ(CacheConnection connection)
        {

            var adapter = new CacheDataAdapter(@"call BMW.BMW_AG_SP_TrackSensitivePatientRecordAccessQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Track Sensitive Patient Record Access",
                    Message = "BMW_AG_SP_TrackSensitivePatientRecordAccessQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Track Sensitive Patient Record Access",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Gender update probe, in the BMW_BSF_SP schema. Any exception, whatever its source, marks
        /// it Incomplete.
        /// </summary>
        private BrinotecSetupCheckResult CheckAgSPUpdatePatientGenderQ(CacheConnection connection)
        {

            // The call passes no patient or value, so the procedure runs with whatever defaults
            // the server gives.
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.AG_SetPatientGenderQ", connection);

            try
            {
                CacheDataReader reader = adapter.SelectCommand.ExecuteReader();
                
                while (reader.Read()) ;
            }
            catch (Exception exp)
            {
                return new BrinotecSetupCheckResult()
                {
                    Name = "AG Update Patient Gender",
                    Message = "BMW_AG_SP_UpdatePatientGenderQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "AG Update Patient Gender",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }
    }
}
