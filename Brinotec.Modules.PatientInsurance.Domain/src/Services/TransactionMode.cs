/*
 * Test or production mode, passed to ITransactionBuilder.Build.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
   public enum TransactionMode
    {
        Test,
        Production,
    }
}
