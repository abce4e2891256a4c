namespace Brinotec.Client.Infrastructure.Events
{
    /// <summary>
    /// Values run from 0 (Profile) to 22 (SOGI); add members at the end so existing numbers stay
    /// the same.
    /// </summary>
    public enum ProfileData
    {
        Profile,
        PersonalDetail,
        Language,
        Address,
        InternetAccess,
        EmergencyContact,
        FamilyInfo,
        NextOfKin,
        TribalMembership,
        Alias,
        LegalName,
        HealthRecordNumber,
        RestrictedHealthInfo,
        NoticeOfPrivacyPractices,
        DeathInfo,
        AdvanceDirectives,
        LegalDocuments,
        VeteranInfo,
        MigrantInfo,
        HomelessInfo,
        PatientRecordFlag,
        PreferredName,
        SOGI
    }
}
