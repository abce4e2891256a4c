/*
 * Signal naming a ward and an admission by string IDs, with the action taken and the time it was
 * sent.
 */
namespace Brinotec.Modules.Adt.Shared.Signals
{
    using System;
    using Brinotec.Common;

    public class InpatientAdmissionSignal : Signal
    {
        #region Properties

        public string WardLocationId { get; set; }
        public string InatientAdmissionId { get; set; }
        public InpatientAdmissionAction Action { get; set; }
        public DateTime DateTimeSent { get; set; }

        #endregion Properties
    }
}
