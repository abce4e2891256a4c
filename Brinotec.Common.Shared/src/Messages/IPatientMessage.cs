namespace Brinotec.Common.Messages
{
    /// <summary>
    /// A message about one patient; the command service audits it.
    /// </summary>
    public interface IPatientMessage
    {
        string PatientId { get; set; }
    }
}
