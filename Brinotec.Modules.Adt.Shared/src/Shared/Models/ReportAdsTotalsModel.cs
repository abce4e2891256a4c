/*
 * Report totals row for one service category, with non-nullable counts and a method that derives
 * the remaining count.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    public class ReportAdsTotalsModel
    {
        #region Properties

        public string ServiceCategory { get; set; } 

        public int PreviousDayCount { get; set; } 
        public int AdmittedCount { get; set; } 
        public int TransferOutCount { get; set; } 
        public int TransferInCount { get; set; } 
        public int DeathCount { get; set; } 
        public int DischargeCount { get; set; } 
        public int RemainingCount { get; set; } 

        #endregion Properties

        #region Methods

        /// <summary>
        /// Call this after setting the counts, because RemainingCount is not updated otherwise.
        /// Example: 10+2-1+3-0-4 gives 10. Unlike ClientModel, no count is null, and the result can
        /// go negative.
        /// </summary>
        public void CalculateRemainingCount()
        {
            this.RemainingCount = this.PreviousDayCount + this.AdmittedCount - this.TransferOutCount + this.TransferInCount
                - this.DeathCount - this.DischargeCount;
        }

        #endregion Methods
    }
}
