namespace Brinotec.Modules.Scheduling.Services
{
    using Brinotec.Modules.Scheduling.Signals;

    public partial class AvailabilityProvider
    {
        /// <summary>
        /// A pushed change of a resource's access blocks reloads its tracked range when the
        /// changed week overlaps it.
        /// </summary>
        private void OnAccessBlockSignal(AccessBlockSignal signal)
        {
            AvailabilityData active;
            lock (this)
            {
                if (signal.ResourceId == null || !this.activeSubscriptions.TryGetValue(signal.ResourceId, out active))
                {
                    return;
                }
            }

            if (signal.WeekStartDateTime <= active.End && signal.WeekEndDateTime >= active.Start)
            {
                this.TrackAvailability(active.ResourceId, active.Start, active.End, active.Resource, true);
            }
        }
    }
}
