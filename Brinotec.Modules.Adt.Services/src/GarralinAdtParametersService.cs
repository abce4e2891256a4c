/*
 * Supplies Garralin ADT parameter records, either as a hard-coded set of defaults or as the stored
 * record for an institution looked up through the query repository.
 */
namespace Brinotec.Modules.Adt.Services
{
    using System.Linq;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Modules.Adt.Shared.Models;

    public class GarralinAdtParametersService : IGarralinAdtParametersService
    {
        private readonly IQueryRepository repository;

        public GarralinAdtParametersService(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public GarralinAdtParameters DefaultParameters()
        {
            // Builds a new object from fixed values on each call, without touching the repository,
            // so a caller can change the result without affecting later calls. Delinquency is set
            // at 20 days, and the only flags set to false are BillPrepTracked, DateBilledUsedInIce
            // and DateBillPrepUsedInIce.
            return new GarralinAdtParameters
                       {
                           DaysToDelinquency = 20,
                           CreateIncompleteChartAtDischarge = true,
                           FinalASheetDefault = new FinalASheetDefault { Id = "1", Code = "1", Name = "A SHEET ONLY" },
                           BillPrepTracked = false,
                           DaySurgeryPatientsInIce = true,
                           DateChartRecievedInIce = true,
                           DateChartTaggedUsedInIce = true,
                           DateInsuranceIdentified = true,
                           ReadyToCodeDateInIce = true,
                           DateChartCodedUsedInIce = true,
                           DateBilledUsedInIce = false,
                           DateBillPrepUsedInIce = false
                       };
        }

        public GarralinAdtParameters ParametersForDivision(long institutionIen)
        {
            // Matches on the division's institution ID and returns the first match, or null when
            // no stored record exists for that institution.
            return this.repository.Query<GarralinAdtParameters>().FirstOrDefault(x => x.Division.Institution.ID == institutionIen);
        }
    }
}
