namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// A clinic provider to remove, by its id.
    /// </summary>
    public class RemoveClinicProvider
    {
        public string ClinicProviderId { get; set; }
    }
}
