/*
 * Declares five empty domain event types. Each one signals its condition by type alone, which is
 * what handlers match on.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientInsurance.Domain.Events
{
    public class InsurerAlreadyExist : IDomainEvent
    {
    }

    public class EmployerGroupInsuranceMissingVisitType : IDomainEvent
    {

    }

    public class EmployerGroupInsuranceVisitTypeMissingGroupNumber : IDomainEvent
    {

    }

    public class PatientHasActiveMedicare : IDomainEvent
    {

    }

    public class PatientHasActiveRailroad : IDomainEvent
    {

    }
}
