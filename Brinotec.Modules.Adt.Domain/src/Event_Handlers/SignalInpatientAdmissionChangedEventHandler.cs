/*
 * Turns a SignalInpatientAdmissionChanged event into an InpatientAdmissionSignal that carries the
 * admission id, the ward location id and the action, along with a send time. It hands the signal
 * to the notifier under the hub name "InpatientAdmissionsHub".
 */
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Signal;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Shared.Signals;
using System;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class SignalInpatientAdmissionChangedEventHandler : IEventHandler<SignalInpatientAdmissionChanged>
    {
        private readonly ISignalNotifier notifier;

        public SignalInpatientAdmissionChangedEventHandler(ISignalNotifier notifier)
        {
            this.notifier = notifier;
        }

        public void Handle(SignalInpatientAdmissionChanged args)
        {
            // DateTime.Now is the server's local time, taken when the event is handled rather than
            // when it was raised.
            var signal = new InpatientAdmissionSignal
            {
                InatientAdmissionId = args.InpatientAdmissionId,
                WardLocationId = args.WardLocationId,
                Action = args.Action,
                DateTimeSent = DateTime.Now
            };

            notifier.Notfiy("InpatientAdmissionsHub", signal);
        }
    }
}
