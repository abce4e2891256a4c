using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    /// <summary>
    /// Builds one day's census row per treating specialty; a specialty appears only if at least one
    /// of its counts is non-zero.
    /// </summary>
    public class AdsService : IAdsService 
    {
        private readonly IQueryRepository repository;

        public AdsService(IQueryRepository repository)
        {
            this.repository = repository;
        }



        public List<ClientModel> GetAdsStats(DateTime date, long institutionId)
        {
            // Both ends are inclusive: for midnight of the 5th the window runs 00:00:00 to
            // 23:59:59, and the day before ends at 23:59:59 of the 4th.
            DateTime startDate = date;
            DateTime endDate = date.AddDays(1).AddSeconds(-1);            
            DateTime previousEnd = endDate.AddDays(-1);

            // Only the movements on wards of the institution count.
            var admissions = repository.Query<AdsMovement>().Where(x => x.WardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "1" && x.Datetime >= startDate && x.Datetime <= endDate).ToList();
            var transferOuts = repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "3" && x.Datetime >= startDate && x.Datetime <= endDate).ToList();
            // Movements tied to the admission's own check-in are left out, so an admission is not
            // also counted as a transfer in, and so are those that keep the previous specialty
            // (provider changes).
            var transferIns = repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "6" && x.FacilityTreatingSpecialty != null && x.FacilityTreatingSpecialty != x.PreviousFacilityTreatingSpecialty && (x.RelatedPhysicalMovement == null || (x.RelatedPhysicalMovement != null && x.RelatedPhysicalMovement != x.AdmissionCheckInMovement)) && x.Datetime >= startDate && x.Datetime <= endDate).ToList();
            // Ward moves between a ward of the institution and one of another carry the stay in or out
            // under the specialty it has then.
            var wardTransfers = repository.Query<AdsMovement>().Where(x => x.Transaction.Id == "2" && x.Datetime >= startDate && x.Datetime <= endDate).ToList()
                .Where(x => (x.WardLocation.Division.Institution.ID == institutionId) != (x.PreviousWardLocation.Division.Institution.ID == institutionId)).ToList();
            // Patients carried over from the prior day, each by the ward and treating specialty its
            // stay has at the end of that day: those of its latest movement by then, ordered by the
            // movement's own time, as the view's dates are days.
            var previous = repository.Query<AdsMovement>().Where(x => x.Datetime <= previousEnd && (x.DischargeCheckOutMovement == null || (x.DischargeDateTime.HasValue && x.DischargeDateTime >= startDate)))
                .Join(repository.Query<InpatientMovement>(), x => x.IEN, y => y.ID, (x, y) => new { Movement = x, y.Datetime }).ToList()
                .GroupBy(x => x.Movement.AdmissionCheckInMovement).Select(x => x.OrderBy(y => y.Datetime).ThenBy(y => y.Movement.IEN).Last().Movement)
                .Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId);
            
            Dictionary<FacilityTreatingSpecialty, ClientModel> dict = new Dictionary<FacilityTreatingSpecialty, ClientModel>();

            foreach (var previousGroup in previous.GroupBy(x => x.CurrentFacilityTreatingSpecialty))
            {
                FacilityTreatingSpecialty service = previousGroup.Key;
                if (service != null)
                {
                    dict[service] = new ClientModel() { Service = service, PreviousDayCount = previousGroup.Count() };
                }
            }

            // Each specialty forms one group, so the counts below are assigned rather than added;
            // null specialties are skipped throughout.
            foreach (var admissionGroup in admissions.GroupBy(x => x.FacilityTreatingSpecialtyOnAdmission))
            {
                FacilityTreatingSpecialty service = admissionGroup.Key;
                if (service != null)
                {
                    if (dict.ContainsKey(service))
                    {
                        ClientModel value = dict[service];
                        value.AdmittedCount = admissionGroup.Count();
                        dict[service] = value;
                    }
                    else
                    {
                        dict[service] = new ClientModel() {Service = service, AdmittedCount = admissionGroup.Count()};
                    }
                }
            }

            foreach (var transferInGroup in transferIns.Select(x => x.FacilityTreatingSpecialty).Concat(wardTransfers.Where(x => x.WardLocation.Division.Institution.ID == institutionId).Select(x => x.CurrentFacilityTreatingSpecialty)).GroupBy(x => x))
            {
                FacilityTreatingSpecialty service = transferInGroup.Key;
                if (service != null)
                {
                    if (dict.ContainsKey(service))
                    {
                        ClientModel value = dict[service];
                        value.TransferInCount = transferInGroup.Count();
                        dict[service] = value;
                    }
                    else
                    {
                        dict[service] = new ClientModel() { Service = service, TransferInCount = transferInGroup.Count() };
                    }
                }
            }

            // Transfer-out counts come from the same transfer-in movements, keyed by the specialty
            // the patient left, and from the ward moves out of the institution.
            foreach (var transferOutGroup in transferIns.Select(x => x.PreviousFacilityTreatingSpecialty).Concat(wardTransfers.Where(x => x.WardLocation.Division.Institution.ID != institutionId).Select(x => x.CurrentFacilityTreatingSpecialty)).GroupBy(x => x))
            {
                FacilityTreatingSpecialty service = transferOutGroup.Key;
                if (service != null)
                {
                    if (dict.ContainsKey(service))
                    {
                        ClientModel value = dict[service];
                        value.TransferOutCount = transferOutGroup.Count();
                        dict[service] = value;
                    }
                    else
                    {
                        dict[service] = new ClientModel() { Service = service, TransferOutCount = transferOutGroup.Count() };
                    }
                }
            }

            // Transaction "3" movements are split by type: ID 12 counts as a death, every other
            // type as a discharge.
            foreach (var admissionGroup in transferOuts.GroupBy(x => x.CurrentFacilityTreatingSpecialty))
            {
                FacilityTreatingSpecialty service = admissionGroup.Key;
                if (service != null)
                {
                    if (dict.ContainsKey(service))
                    {
                        ClientModel value = dict[service];
                        value.DeathCount = admissionGroup.Count(x => x.MasMovementType.ID == MasMovementType.Death);
                        value.DischargeCount = admissionGroup.Count(x => x.MasMovementType.ID != MasMovementType.Death);
                        dict[service] = value;
                    }
                    else
                    {
                        dict[service] = new ClientModel() { Service = service, DeathCount = admissionGroup.Count(x => x.MasMovementType.ID == MasMovementType.Death), DischargeCount = admissionGroup.Count(x => x.MasMovementType.ID != MasMovementType.Death) };
                    }
                }
            }

            // A count with nothing to count is 0, so every row gets its remaining count.
            foreach (var model in dict.Values)
            {
                model.PreviousDayCount = model.PreviousDayCount ?? 0;
                model.AdmittedCount = model.AdmittedCount ?? 0;
                model.TransferOutCount = model.TransferOutCount ?? 0;
                model.TransferInCount = model.TransferInCount ?? 0;
                model.DeathCount = model.DeathCount ?? 0;
                model.DischargeCount = model.DischargeCount ?? 0;
                model.CalculateRemainingCount();
            }

            // Sorted by specialty name; every key here is non-null.
            return new List<ClientModel>(dict.Values.OrderBy(x => x.Service.Name));
        }
    }
}
