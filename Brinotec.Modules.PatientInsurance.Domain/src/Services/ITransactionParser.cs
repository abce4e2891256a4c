/*
 * Parses an X12 stream into an OopFactory eligibility benefit document.
 */
using OopFactory.X12.Hipaa.Eligibility;
using System.IO;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public interface ITransactionParser
    {
        EligibilityBenefitDocument ParseTransaction(Stream stream);
    }
}
