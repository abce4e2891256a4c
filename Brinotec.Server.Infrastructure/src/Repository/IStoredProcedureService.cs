/*
 * Runs a named stored procedure with positional parameters and returns nothing.
 */
namespace Brinotec.Infrastructure.Repository
{
    public interface IStoredProcedureService
    {
        void Execute(string procedureName, params object[] param);
    }
}
