namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// A provider to add to a clinic.
    /// </summary>
    public class AddClinicProvider
    {
        public string ProviderId { get; set; }

        public bool? DefaultProvider { get; set; }
    }
}
