/*
 * Probes the ADT database for a set of procedures and reports each one as a setup-check result.
 * Verify takes the first facility configuration and asks the shared setup-check provider for a
 * Caché connection to it. It hands that single connection to CheckStoredProcedures, which calls
 * each check in turn and collects the results. Every check follows the same steps: it builds a
 * CacheDataAdapter around a call statement with no arguments, executes it, drains the reader, and
 * maps success to Complete and any exception to Incomplete. The checks share only the connection
 * and the region and status constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Service;
using InterSystems.Data.CacheClient;

namespace Brinotec.Modules.Adt.Resources
{
    /// <summary>
    /// Checks whether the ADT database procedures are present. Each check reports one result under
    /// the "ADT" region.
    /// </summary>
    public class AdmissionDischargeTransferSetupCheck : IBrinotecSetupChecks
    {
        /// <summary>
        /// Stamped on every result this class builds, whatever its status.
        /// </summary>
        public const string Region = "ADT";
        /// <summary>
        /// The two status values used here: Complete when the call and the read loop both finish
        /// without an exception, Incomplete otherwise.
        /// </summary>
        public const string Complete = "Complete";
        public const string Incomplete = "Incomplete";

        /// <summary>
        /// Only the first configuration returned is used, so only one facility's database is probed
        /// even when several are configured. When Verify returns, the list holds one entry per
        /// check listed in CheckStoredProcedures, passed or failed.
        /// </summary>
        public List<BrinotecSetupCheckResult> Verify()
        {
            // First() throws if no facility configuration exists, so at least one must be present.
            var configurations = new FacilityConfigurationService().Get();

            // Every check shares this one connection, and nothing in this class opens, closes or
            // disposes it.
            var admissionConnection = BrinotecSetupChecksContainerProvider.Instance.GetDataBaseConnection(configurations.First());

            // An exception while fetching configurations or the connection escapes Verify. Only
            // the per-procedure calls are turned into results.
            return CheckStoredProcedures(admissionConnection);
        }

        /// <summary>
        /// Runs every procedure check and returns one result per procedure, in the order listed.
        /// Each check catches its own exception, so one failure does not stop the rest.
        /// </summary>
        private List<BrinotecSetupCheckResult> CheckStoredProcedures(CacheConnection connection)
        {
            // The returned results follow this order: cancel, edit, incomplete chart count,
            // discharge, ADS report, admission, ward transfer, specialty transfer. This differs
            // from the order in which the methods are declared.
            var results = new List<BrinotecSetupCheckResult>()
            {
                CheckBdgSPCancelMovementQ(connection),
                CheckBdgSPEditMovementQ(connection),
                CheckBdgSPIncompleteChartStatisticsCountQ(connection),
                CheckBdgSetPatientMovementDischargeQ(connection),
                CheckBdgSPGetAdsReportQ(connection),
                CheckBdgSetPatientAdmissionQ(connection),
                CheckBdgSetPatientTransferQ(connection),
                CheckBdgSetPatientSpecialtyTransferQ(connection)
            };

            return results;
        }

        /// <summary>
        /// Calls the procedure with no arguments. Any exception, such as an absent procedure,
        /// rejected arguments or a connection failure, is reported as Incomplete with a message
        /// naming the procedure.
        /// </summary>
        private BrinotecSetupCheckResult CheckBdgSPCancelMovementQ(CacheConnection connection)
        {
            //Checks for BMW_BDG_SP_CancelMovementQ
            var adapter = new CacheDataAdapter(@"call BMW.BMW_BDG_SP_CancelMovementQ", connection);
            // The adapter is built before the try, so only failures while executing or reading
            // become an Incomplete result. The caught exception's details are not kept in the
            // result.
            try
            {
                // Reads every row so that errors raised while results stream also count as a
                // failure, not only errors raised at execution.
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                // Name matches the success branch exactly, so the Complete and Incomplete results
                // for one procedure share a Name and differ only in Status and Message.
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Cancel Movement",
                    Message = "BMW_BDG_SP_CancelMovementQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            // Success carries an empty message. Only Incomplete results name the procedure in
            // Message.
            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Cancel Movement",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same pattern as the cancel check, for the edit-movement procedure.
        /// </summary>
        private BrinotecSetupCheckResult CheckBdgSPEditMovementQ(CacheConnection connection)
        {
            //Checks for BMW_BDG_SP_EditMovementQ
            var adapter = new CacheDataAdapter(@"call BMW.BMW_BDG_SP_EditMovementQ", connection);
            // Like the cancel check, this calls a procedure in the BMW schema whose name carries
            // the BMW_BDG_SP_ prefix. The other checks call into BMW_BSF_SP.
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                // Message gives the procedure name without its schema, as the other checks do.
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Edit Movement",
                    Message = "BMW_BDG_SP_EditMovementQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Edit Movement",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same pattern, for the admission procedure in the BMW_BSF_SP schema.
        /// </summary>
        private BrinotecSetupCheckResult CheckBdgSetPatientAdmissionQ(CacheConnection connection)
        {
            //Checks for BDG_SetPatientAdmissionQ
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.BDG_SetPatientAdmissionQ", connection);
            // A procedure that exists but throws when called with no arguments is still reported
            // here as missing, because the message text does not vary with the cause of the
            // exception.
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                // Names ending in API mark the admission, both transfer and discharge checks,
                // setting them apart from the report and statistics checks.
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Patient Admission API",
                    Message = "BDG_SetPatientAdmissionQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Patient Admission API",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same pattern, for the ward-transfer procedure.
        /// </summary>
        private BrinotecSetupCheckResult CheckBdgSetPatientTransferQ(CacheConnection connection)
        {
            //Checks for BDG_SetPatientTransferQ
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.BDG_SetPatientTransferQ", connection);
            // Shares the BMW_BSF_SP schema with the admission check. Only the procedure name and
            // the result Name differ.
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Patient Transfer Ward API",
                    Message = "BDG_SetPatientTransferQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Patient Transfer Ward API",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same pattern, for the specialty-transfer procedure.
        /// </summary>
        private BrinotecSetupCheckResult CheckBdgSetPatientSpecialtyTransferQ(CacheConnection connection)
        {
            //Checks for BSF_SP.BDG_SetPatientSpecialtyTransferQ
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.BDG_SetPatientSpecialtyTransferQ", connection);
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                // Specialty in this Name, against Ward in the ward transfer check, is what tells
                // the two transfer results apart.
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Patient Transfer Specialty API",
                    Message = "BDG_SetPatientSpecialtyTransferQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Patient Transfer Specialty API",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same pattern, for the discharge procedure.
        /// </summary>
        private BrinotecSetupCheckResult CheckBdgSetPatientMovementDischargeQ(CacheConnection connection)
        {
            //Checks for BDG_SetPatientMovementDischargeQ
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.BDG_SetPatientMovementDischargeQ", connection);
            // The call targets BDG_SetPatientMovementDischargeQ while the result Name reads
            // Patient Discharge API. Search by either string to trace a failed check.
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Patient Discharge API",
                    Message = "BDG_SetPatientMovementDischargeQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Patient Discharge API",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same pattern, for the ADS report procedure.
        /// </summary>
        private BrinotecSetupCheckResult CheckBdgSPGetAdsReportQ(CacheConnection connection)
        {
            //Checks for Bdg_GetAdsReportQ
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.Bdg_GetAdsReportQ", connection);
            // The procedure name is written with Bdg_ in mixed case, unlike the BDG_ procedures
            // beside it. The result Name for this check is BDG Ads Report.
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Ads Report",
                    Message = "Bdg_GetAdsReportQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Ads Report",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same pattern, for the incomplete chart statistics count procedure.
        /// </summary>
        private BrinotecSetupCheckResult CheckBdgSPIncompleteChartStatisticsCountQ(CacheConnection connection)
        {
            //Checks for AG_GetIncompleteChartStatisticsCountQ
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.AG_GetIncompleteChartStatisticsCountQ", connection);
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Incomplete Chart Statistics Count",
                    Message = "BMW_BDG_SP_IncompleteChartStatisticsCountQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            // Returned only when the count procedure ran and every row was read.
            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Incomplete Chart Statistics Count",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Calls the same procedure as CheckBdgSPIncompleteChartStatisticsCountQ and builds results
        /// with the same Name, Message and Region, so its output matches that check's, result for
        /// result.
        /// </summary>
        private BrinotecSetupCheckResult BdgSPIncompleteChartStatisticsQ(CacheConnection connection)
        {
            //Checks for AG_GetIncompleteChartStatisticsCountQ
            var adapter = new CacheDataAdapter(@"call BMW_BSF_SP.AG_GetIncompleteChartStatisticsCountQ", connection);
            try
            {
                var reader = adapter.SelectCommand.ExecuteReader();
                while (reader.Read())
                {

                }
            }
            catch (Exception)
            {
                var result = new BrinotecSetupCheckResult()
                {
                    Name = "BDG Incomplete Chart Statistics Count",
                    Message = "BMW_BDG_SP_IncompleteChartStatisticsCountQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
                return result;
            }

            return new BrinotecSetupCheckResult()
            {
                Name = "BDG Incomplete Chart Statistics Count",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }
    }
}
