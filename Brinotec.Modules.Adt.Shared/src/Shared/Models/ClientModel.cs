/*
 * Display row for one service, holding the service, a derived name, nullable counts and a method
 * that computes the remaining count from the others.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;
    using Brinotec.Common.Models;

    public class ClientModel 
    {
        #region Properties

    
        public FacilityTreatingSpecialty Service { get; set; }

        /// <summary>
        /// When Service is null, reads return "No Data Found!". Assigned values are discarded, so
        /// the name always follows Service.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return Service == null ? "No Data Found!": Service.Name;
            }
            set
            {
                value = value;
            }
        }

        public int?  PreviousDayCount{ get; set; }
        public int? AdmittedCount{ get; set; }
        public int? TransferOutCount { get; set; }
        public int? TransferInCount { get; set; }
        public int? DeathCount { get; set; }
        public int? DischargeCount { get; set; }
        public int? RemainingCount { get; set; }

        /// <summary>
        /// Uses lifted nullable arithmetic, so any null count makes RemainingCount null. Example:
        /// 10+2-1+3-0-4 gives 10.
        /// </summary>
        public void CalculateRemainingCount()
        {
            RemainingCount = PreviousDayCount + AdmittedCount - TransferOutCount + TransferInCount - DeathCount - DischargeCount;
        }

        #endregion Properties
    }
}
