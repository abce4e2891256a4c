/*
 * Signal carrying only a ward location's string ID.
 */
namespace Brinotec.Modules.Adt.Shared.Signals
{
    using Brinotec.Common;

    public class WardConfigurationSignal : Signal
    {
        #region Properties

        public string WardLocationId { get; set; }

        #endregion Properties
    }
}
