namespace Brinotec.Client.Infrastructure.Events
{
    /// <summary>
    /// Names mirror PatientRecordErrorRegions, but the values are implicit integers 0 to 9, not
    /// those codes.
    /// </summary>
    public enum AlternateResourceData
    {
        Medicare,
        Medicaid,
        Railroad,
        Private,
        ThirdPartyLiability,
        WorkmanComp,
        Guarantor,
        AOBandROI,
        MSP,
        HealthPlan
    }
}
