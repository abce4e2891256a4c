namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// A user to remove from a clinic, by his person id.
    /// </summary>
    public class RemoveClinicUser
    {
        public string ClinicUserId { get; set; }
    }
}
