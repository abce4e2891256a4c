/*
 * Checks that the scheduling module's database objects exist. It takes the first configured
 * facility server, opens a connection through the setup-checks container and probes a fixed set of
 * stored procedures on it. Each probe runs its call, reads every row and turns the outcome into
 * one result tagged with the Scheduling region: Complete when nothing throws, Incomplete with a
 * message when anything does. All probes share the one connection and run one after another in
 * list order. A separate group of view probes follows the same pattern against views and the class
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Modules.Scheduling.Resources
{
    /// <summary>
    /// Each check produces exactly one result object, so the number of results equals the number of
    /// objects probed.
    /// </summary>
    public class SchedulingSetupCheck : IBrinotecSetupChecks
    {
        /// <summary>
        /// Region value stamped on every result this class builds.
        /// </summary>
        public const string Region = "Scheduling";
        /// <summary>
        /// Status strings: Complete for a probe that ran without an exception, Incomplete for one
        /// that threw.
        /// </summary>
        public const string Complete = "Complete";
        public const string Incomplete = "Incomplete";
        /// <summary>
        /// Builds the full result list by gathering the stored-procedure probe results into one
        /// list.
        /// </summary>
        public List<BrinotecSetupCheckResult> Verify()
        {
            var facilityConfigurationService = new FacilityConfigurationService();

            var servers = facilityConfigurationService.Get();
            // Only the first server returned by the facility configuration is checked. LINQ First
            // throws InvalidOperationException if the configuration returns no servers. The
            // connection is obtained once and handed to every probe.
            var connection =
                BrinotecSetupChecksContainerProvider.Instance.GetDataBaseConnection(
                    servers.First());
            var list = new List<BrinotecSetupCheckResult>();

            // Stored Procedures In Database
            list.AddRange(CheckStoredProcedures(connection));
            return list;
        }

        /// <summary>
        /// Runs the five procedure probes in the order listed, and their results appear in that
        /// order. Each probe catches its own exception, so one missing procedure does not stop the
        /// rest from being checked.
        /// </summary>
        private List<BrinotecSetupCheckResult> CheckStoredProcedures(CacheConnection connection)
        {
            return new List<BrinotecSetupCheckResult>
            {
                CheckBsdxSPSchedulingAddHolidayQ(connection),
                CheckBsdxSPSchedulingRemoveHolidayQ(connection),
                CheckBsdSPGetSchedulingAvailableSlotsQ(connection),
                CheckBsdSPGetSchedulingAccessBlocksQ(connection),
                CheckBsdSPGetConfigAccessBlocksQ(connection)
            };
        }

        /// <summary>
        /// Probes the add-holiday procedure with a bare call that passes no arguments. The status
        /// depends only on whether executing and reading throw: any exception, whatever its cause,
        /// becomes an Incomplete result.
        /// </summary>
        private BrinotecSetupCheckResult CheckBsdxSPSchedulingAddHolidayQ(CacheConnection connection)
        {
            var adapter = new CacheDataAdapter("call BMW_BSF_SP.BSD_SetSchedulingAddHolidayQ", connection);
            try
            {
                var rdr = adapter.SelectCommand.ExecuteReader();
                // Rows are read and discarded. Draining the reader means errors raised while
                // fetching rows also land in the catch below.
                while (rdr.Read())
                {
                }
            }
            catch (Exception)
            {
                // Incomplete results carry a message about the missing object, while Complete
                // results carry an empty message.
                return new BrinotecSetupCheckResult
                {
                    Name = "BSDX Scheduling Add Holiday",
                    Message = "BMW_ABM_SP_SchedulingAddHolidayQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }
            return new BrinotecSetupCheckResult
            {
                Name = "BSDX Scheduling Add Holiday",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same probe shape as the add-holiday check, for the remove-holiday procedure; only the
        /// call text, name and message differ.
        /// </summary>
        private BrinotecSetupCheckResult CheckBsdxSPSchedulingRemoveHolidayQ(CacheConnection connection)
        {
            var adapter = new CacheDataAdapter("call BMW_BSF_SP.BSD_SetSchedulingRemoveHolidayQ", connection);
            try
            {
                var rdr = adapter.SelectCommand.ExecuteReader();
                while (rdr.Read())
                {
                }
            }
            catch (Exception)
            {
                return new BrinotecSetupCheckResult
                {
                    Name = "BSDX Scheduling Remove Holiday",
                    Message = "BSD_SetSchedulingRemoveHolidayQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }
            return new BrinotecSetupCheckResult
            {
                Name = "BSDX Scheduling Remove Holiday",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same probe shape, for the procedure that returns scheduling access blocks.
        /// </summary>
        private BrinotecSetupCheckResult CheckBsdSPGetSchedulingAccessBlocksQ(CacheConnection connection)
        {
            var adapter = new CacheDataAdapter("call BMW_BSF_SP.BSD_GetSchedulingAccessBlocksQ", connection);
            try
            {
                var rdr = adapter.SelectCommand.ExecuteReader();
                while (rdr.Read())
                {
                }
            }
            catch (Exception)
            {
                return new BrinotecSetupCheckResult
                {
                    Name = "BSDX Scheduling Access Blocks",
                    Message = "BSD_GetSchedulingAccessBlocksQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }
            return new BrinotecSetupCheckResult
            {
                Name = "BSDX Scheduling Access Blocks",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same probe shape, for the procedure that returns configuration access blocks.
        /// </summary>
        private BrinotecSetupCheckResult CheckBsdSPGetConfigAccessBlocksQ(CacheConnection connection)
        {
            var adapter = new CacheDataAdapter("call BMW_BSF_SP.BSD_GetConfigAccessBlocksQ", connection);
            try
            {
                var rdr = adapter.SelectCommand.ExecuteReader();
                while (rdr.Read())
                {
                }
            }
            catch (Exception)
            {
                return new BrinotecSetupCheckResult
                {
                    Name = "BSDX Scheduling Config Access Blocks",
                    Message = "BSD_GetConfigAccessBlocksQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }
            return new BrinotecSetupCheckResult
            {
                Name = "BSDX Scheduling Config Access Blocks",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        /// <summary>
        /// Same probe shape, for the procedure that returns available scheduling slots.
        /// </summary>
        private BrinotecSetupCheckResult CheckBsdSPGetSchedulingAvailableSlotsQ(CacheConnection connection)
        {
            var adapter = new CacheDataAdapter("call BMW_BSF_SP.BSD_GetSchedulingAvailableSlotsQ", connection);
            try
            {
                var rdr = adapter.SelectCommand.ExecuteReader();
                while (rdr.Read())
                {
                }
            }
            catch (Exception)
            {
                return new BrinotecSetupCheckResult
                {
                    Name = "BSDX Scheduling Available Slots",
                    Message = "BSD_GetSchedulingAvailableSlotsQ is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }
            return new BrinotecSetupCheckResult
            {
                Name = "BSDX Scheduling Available Slots",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        #region View Name Checks

        /// <summary>
        /// Builds results for three views in fixed order (appointment, clinic workload, waiting
        /// list), one result per view.
        /// </summary>
        private List<BrinotecSetupCheckResult> CheckViewNames(CacheConnection connection)
        {
            return new List<BrinotecSetupCheckResult>
            {
                CheckBsdxAppointmentView(connection),
                CheckBsdxClinicWorkloadView(connection),
                CheckBsdxWaitingListView(connection)
            };
        }

        /// <summary>
        /// Unlike the other two view checks, this one queries the class dictionary instead of
        /// selecting from the view itself.
        /// </summary>
        private BrinotecSetupCheckResult CheckBsdxAppointmentView(CacheConnection connection)
        {
            // Underscores are stripped and the name is upper-cased, so BSDX_APPOINTMENT_VIEW
            // becomes BSDXAPPOINTMENTVIEW and the pattern becomes 'BMW.BSDXAPPOINTMENTVIEW'.
            // Because underscores are removed, the pattern holds no LIKE wildcard characters.
            var viewName = ("BSDX_APPOINTMENT_VIEW").Replace("_", "").ToUpper();
            var adapter =
                new CacheDataAdapter(
                    "Select id From %Dictionary.CompiledClass where id like 'BMW." + viewName +
                    "'", connection);
            try
            {
                var rdr = adapter.SelectCommand.ExecuteReader();
                while (rdr.Read())
                {
                    var rdrVal = rdr[0];
                }
            }
            catch (Exception)
            {
                return new BrinotecSetupCheckResult
                {
                    Name = "BSDX Appointment View",
                    Message = "BMW_BSDX_APPOINTMENT_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }
            return new BrinotecSetupCheckResult
            {
                Name = "BSDX Appointment View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        private BrinotecSetupCheckResult CheckBsdxClinicWorkloadView(CacheConnection connection)
        {
            // Counting rows makes the database resolve and run the clinic workload view. The count
            // is read and discarded; only whether an exception occurs decides the status.
            var adapter =
                new CacheDataAdapter(
                    "Select Count(1) From bmw." + "BSDX_CLINIC_WORKLOAD_VIEW",
                    connection);
            try
            {
                var rdr = adapter.SelectCommand.ExecuteReader();
                while (rdr.Read())
                {
                }
            }
            catch (Exception)
            {
                return new BrinotecSetupCheckResult
                {
                    Name = "BSDX Clinic Workload View",
                    Message = "BMW_BSDX_CLINIC_WORKLOAD_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }
            return new BrinotecSetupCheckResult
            {
                Name = "BSDX Clinic Workload View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }

        private BrinotecSetupCheckResult CheckBsdxWaitingListView(CacheConnection connection)
        {
            // Top 1 keeps the waiting list probe to at most one row while still running the view's
            // query.
            var adapter = new CacheDataAdapter(
                "Select Top 1 * From bmw." + "BSDX_WAITING_LIST_VIEW",
                connection);
            try
            {
                var rdr = adapter.SelectCommand.ExecuteReader();
                while (rdr.Read())
                {
                }
            }
            catch (Exception)
            {
                return new BrinotecSetupCheckResult
                {
                    Name = "BSDX Waiting List View",
                    Message = "BMW_BSDX_WAITING_LIST_VIEW is missing",
                    Region = Region,
                    Status = Incomplete
                };
            }
            return new BrinotecSetupCheckResult
            {
                Name = "BSDX Waiting List View",
                Message = "",
                Region = Region,
                Status = Complete
            };
        }
        #endregion
    }
}
