/*
 * Builds a one-day census summary of patient movements for one institution. GetAdsStats runs four
 * repository queries over the day window: carried-over stays, admissions, discharges and
 * transfers. It sorts each query's rows by treating-specialty name into inpatient, observation or
 * newborn rows, fills a total row, and then asks each row to work out its remaining count. The
 * four rows sit at fixed positions in a list, and every counting loop writes into them by index,
 * so the list order and the index numbers must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    /// <summary>
    /// Computes daily admission, discharge and transfer totals from movement data reached through
    /// the query repository, keeping no state between calls beyond that repository.
    /// </summary>
    public class AdsTotalService : IAdsTotalService
    {
        /// <summary>
        /// Source of all movement data; each call to GetAdsStats issues four separate queries
        /// through it and materializes them with ToList.
        /// </summary>
        private readonly IQueryRepository repository;

        public AdsTotalService(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Returns four rows in the order inpatient, observation, total, newborn. All counts start
        /// at zero, so a day with no matching movements yields four zero rows before
        /// CalculateRemainingCount runs.
        /// </summary>
        public List<ReportAdsTotalsModel> GetAdsStats(DateTime id, long institutionId)
        {
            //for reporting purposes, the day starts exactly at id
            var start = id;
            // With id at midnight, start is 00:00:00 and end is 23:59:59 of the same day.
            var end = id.AddDays(1).AddSeconds(-1);

            // Patients carried over from the prior day: the movement is dated before start
            // and is either still open or has a discharge time on or after start.
            var previous = repository.Query<AdsMovement>().Where(x => x.WardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "1" && x.Datetime < start && (x.DischargeCheckOutMovement == null || (x.DischargeDateTime.HasValue && x.DischargeDateTime >= start))).ToList();
            // Admissions use the same transaction code and ward-location institution test as the
            // carried-over query, but their movement time must fall inside the inclusive start to
            // end window.
            var admission = repository.Query<AdsMovement>().Where(x => x.WardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "1" && x.Datetime >= start && x.Datetime <= end).ToList();
            // Discharges and transfers match the institution through CurrentWardLocation rather
            // than WardLocation.
            var discharge = repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "3" && x.Datetime >= start && x.Datetime <= end).ToList();
            // Only transfers with a treating specialty set are kept. The last test excludes
            // movements whose admission check-in movement is the same as their related physical
            // movement.
            var transfer = repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "6" && x.FacilityTreatingSpecialty != null && x.Datetime >= start && x.Datetime <= end && x.AdmissionCheckInMovement != x.RelatedPhysicalMovement).ToList();

            // Index matters: 0 is inpatient, 1 observation, 2 total and 3 newborn, and the switch
            // statements below address rows by these positions.
            var result = new List<ReportAdsTotalsModel>
            {
                new ReportAdsTotalsModel {ServiceCategory = "Inpatient Totals:", PreviousDayCount = 0, AdmittedCount = 0, DeathCount = 0, DischargeCount = 0, RemainingCount = 0, TransferInCount = 0, TransferOutCount = 0},
                new ReportAdsTotalsModel {ServiceCategory = "Observation Totals:", PreviousDayCount = 0, AdmittedCount = 0, DeathCount = 0, DischargeCount = 0, RemainingCount = 0, TransferInCount = 0, TransferOutCount = 0},
                new ReportAdsTotalsModel {ServiceCategory = "Total:", PreviousDayCount = 0, AdmittedCount = 0, DeathCount = 0, DischargeCount = 0, RemainingCount = 0, TransferInCount = 0, TransferOutCount = 0},
                new ReportAdsTotalsModel {ServiceCategory = "Newborn Totals:", PreviousDayCount = 0, AdmittedCount = 0, DeathCount = 0, DischargeCount = 0, RemainingCount = 0, TransferInCount = 0, TransferOutCount = 0}
            };

            #region previous
            //Set PreviousCount
            foreach (var group in previous.GroupBy(x => x.PreviousFacilityTreatingSpecialty))
            {
                var key = group.Key;
                // Movements with no previous treating specialty are not counted in any row.
                if (key == null)
                    continue;

                // The first of the two markers found in the specialty name wins, checked in the
                // listed order with case-sensitive Contains. For example, "NEWBORN NURSERY" gives
                // NEWBORN, a name holding both markers gives OBSERVATION, and "Medicine" finds
                // neither and becomes INPATIENT.
                var type = (new[] { "OBSERVATION", "NEWBORN" }.FirstOrDefault(s => key.Name.Contains(s)));
                type = (string.IsNullOrEmpty(type)) ? "INPATIENT" : type;

                if (result == null) continue;
                // Each group holds every carried-over movement sharing one previous specialty, so
                // the whole group size is added to the chosen row.
                switch (type.ToUpper())
                {
                    case "OBSERVATION":
                        result[1].PreviousDayCount += group.Count();
                        break;
                    case "NEWBORN":
                        result[3].PreviousDayCount += group.Count();
                        break;
                    default:
                        result[0].PreviousDayCount += group.Count();
                        break;
                }
            }
            #endregion
            #region admission
            //Set AdmittedCount
            foreach (var group in admission.GroupBy(x => x.CurrentFacilityTreatingSpecialty))
            {
                // Admissions are bucketed by current treating specialty, whereas carried-over
                // stays above use the previous one; a null key drops the group.
                var key = group.Key;
                if (key == null)
                    continue;

                var type = (new[] { "OBSERVATION", "NEWBORN" }.FirstOrDefault(s => key.Name.Contains(s)));
                type = (string.IsNullOrEmpty(type)) ? "INPATIENT" : type;

                if (result == null) continue;
                switch (type.ToUpper())
                {
                    case "OBSERVATION":
                        result[1].AdmittedCount += group.Count();
                        break;
                    case "NEWBORN":
                        result[3].AdmittedCount += group.Count();
                        break;
                    default:
                        result[0].AdmittedCount += group.Count();
                        break;
                }
            }
            #endregion
            #region transfer out
            //Set TransferOutCount
            foreach (var group in transfer.Where(x => x.PreviousFacilityTreatingSpecialty != null).GroupBy(x => x.PreviousFacilityTreatingSpecialty))
            {
                // The Where above already removes null previous specialties. A transfer without
                // one therefore adds only to a transfer-in count below; otherwise the same
                // transfer is counted out of its old specialty and into its new one.
                var key = group.Key;
                if (key == null)
                    continue;

                var type = (new[] { "OBSERVATION", "NEWBORN" }.FirstOrDefault(s => key.Name.Contains(s)));
                type = (string.IsNullOrEmpty(type)) ? "INPATIENT" : type;

                if (result == null) continue;
                switch (type.ToUpper())
                {
                    case "OBSERVATION":
                        result[1].TransferOutCount += group.Count();
                        break;
                    case "NEWBORN":
                        result[3].TransferOutCount += group.Count();
                        break;
                    default:
                        result[0].TransferOutCount += group.Count();
                        break;
                }
            }
            #endregion
            #region transfer in
            //Set TransferInCount
            foreach (var group in transfer.GroupBy(x => x.FacilityTreatingSpecialty))
            {
                // Transfer-in uses the specialty the patient moved to, which the transfer query
                // already required to be non-null.
                var key = group.Key;
                if (key == null)
                    continue;

                var type = (new[] { "OBSERVATION", "NEWBORN" }.FirstOrDefault(s => key.Name.Contains(s)));
                type = (string.IsNullOrEmpty(type)) ? "INPATIENT" : type;

                if (result == null) continue;
                switch (type.ToUpper())
                {
                    case "OBSERVATION":
                        result[1].TransferInCount += group.Count();
                        break;
                    case "NEWBORN":
                        result[3].TransferInCount += group.Count();
                        break;
                    default:
                        result[0].TransferInCount += group.Count();
                        break;
                }
            }
            #endregion
            #region discharge
            //Set DischargeCount
            foreach (var group in discharge.GroupBy(x => x.CurrentFacilityTreatingSpecialty))
            {
                // Discharges are bucketed by current treating specialty, and a null key drops the
                // whole group, deaths included.
                var key = group.Key;
                if (key == null)
                    continue;

                var type = (new[] { "OBSERVATION", "NEWBORN" }.FirstOrDefault(s => key.Name.Contains(s)));
                type = (string.IsNullOrEmpty(type)) ? "INPATIENT" : type;

                if (result == null) continue;
                switch (type.ToUpper())
                {
                    case "OBSERVATION":
                        // Every discharge movement lands in exactly one of DeathCount or
                        // DischargeCount, split on whether its movement type is the Death type; a
                        // group of 5 with 1 death adds 1 and 4.
                        result[1].DeathCount += group.Count(x => x.MasMovementType.ID == MasMovementType.Death);
                        result[1].DischargeCount += group.Count(x => x.MasMovementType.ID != MasMovementType.Death);
                        break;
                    case "NEWBORN":
                        result[3].DeathCount += group.Count(x => x.MasMovementType.ID == MasMovementType.Death);
                        result[3].DischargeCount += group.Count(x => x.MasMovementType.ID != MasMovementType.Death);
                        break;
                    default:
                        result[0].DeathCount += group.Count(x => x.MasMovementType.ID == MasMovementType.Death);
                        result[0].DischargeCount += group.Count(x => x.MasMovementType.ID != MasMovementType.Death);
                        break;
                }
            }
            #endregion

            //Set Totals
            result[2].AdmittedCount = result[0].AdmittedCount + result[1].AdmittedCount;
            // Like the admitted total above, this and the following totals add rows 0 and 1 only,
            // so newborn counts never reach the total row; for example, 4 inpatient and 1
            // observation deaths give 5. The total row's remaining count is left to
            // CalculateRemainingCount.
            result[2].DeathCount = result[0].DeathCount + result[1].DeathCount;
            result[2].DischargeCount = result[0].DischargeCount + result[1].DischargeCount;
            result[2].PreviousDayCount = result[0].PreviousDayCount + result[1].PreviousDayCount;
            result[2].TransferInCount = result[0].TransferInCount + result[1].TransferInCount;
            result[2].TransferOutCount = result[0].TransferOutCount + result[1].TransferOutCount;


            foreach (var model in result)
            {
                // Remaining counts are computed by the model only after every other field,
                // including those of the total row, is final.
                model.CalculateRemainingCount();
            }

            // A new list is built from result, but it holds the same row objects.
            return new List<ReportAdsTotalsModel>(result);
        }
    }
}
