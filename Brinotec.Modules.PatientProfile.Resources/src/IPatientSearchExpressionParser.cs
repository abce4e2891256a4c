/*
 * Declares one method that combines an NHibernate IQuery with search text, an in-patient filter,
 * paging and facility values, returning an IQuery.
 */
using NHibernate;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public interface IPatientSearchExpressionParser
    {
        IQuery Parse(IQuery query, string searchText, int inPatientFilter, long skip, long take, string facility, bool restrictToFacility);
    }
}
