namespace Brinotec.Common
{
    /// <summary>
    /// The kind of insurer a patient's alternate resource belongs to.
    /// </summary>
    public enum PatientInsurerType
    {
        Private,
        NHIS,
        SHA,
        ComplementaryInsurer
    }
}
